/*
 * Renders a small area chart of the savings recorded in the last 24 hours as a page fragment with
 * caching turned off. Page_Load first calls GetReportData, which chooses a report type from the
 * widget cookie, fetches hourly figures grouped by date and flattens them into one time-ordered
 * map. It then passes that map to GetHourlyPowerCostChart, which reads the currency symbol from
 * the reporting database for the Y-axis title, plots one point per hour and styles the chart. The
 * finished chart control is added to the page's controls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.DataVisualization.Charting;
using System.Diagnostics;
using System.Drawing;

namespace PSWebReports.AjaxPages
{
    public class HourlyPowerCost : System.Web.UI.Page
    {
        /// <summary>
        /// The data must be built before the chart, because the chart method only reads the map it
        /// is given and does not fetch anything itself.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // NoCache makes the browser request the page again on each refresh instead of showing
            // an older chart.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            SortedDictionary<DateTime, string> AxisValues = GetReportData();
            Chart PSAdoptionChart = GetHourlyPowerCostChart(AxisValues);
            this.Controls.Add(PSAdoptionChart);
        }


        private SortedDictionary<DateTime, string> GetReportData()
        {
            SortedDictionary<DateTime, string> AxisValues = new SortedDictionary<DateTime, string>();
            ReportGenerationArgs ReportArgs = new ReportGenerationArgs();
            // The start is one day back and then cut to midnight, so it falls at the start of
            // yesterday. For example, a request at 14:30 gives yesterday 00:00 to now 14:30.
            ReportArgs.FromDate = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0));
            ReportArgs.FromDate = ReportArgs.FromDate.Date;
            ReportArgs.ToDate = DateTime.Now;
            PSReportType ReportType = PSReportType.fullOperation;
            int plan;
            int plantype;
            // When the cookie yields settings, a plan of 0 selects powerPlanPower and any other
            // value selects displayPower. Without settings, fullOperation is used.
            if (CookieParser.GetWidgetSettings(Request, "Hourly Power Savings Settings", out plan, out plantype))
            {
                ReportArgs.ReportType = plan == 0 ? PSReportType.powerPlanPower : PSReportType.displayPower;
            }
            else
            {
                ReportArgs.ReportType = ReportType;
            }
            // The report name is derived from the type that was just chosen, so it must be set
            // after the branch above.
            ReportArgs.ReportName = ReportingParser.GetReportName(ReportArgs.ReportType);
            PowerSaveReportGenerator PSReports = new PowerSaveReportGenerator(ReportArgs);
            Dictionary<DateTime, Dictionary<int, double>> hourlySavings = PSReports.GetLast24HoursSavings();
            foreach (DateTime onDate in hourlySavings.Keys)
            {
                foreach (int hour in hourlySavings[onDate].Keys)
                {
                    // Each outer key is a date and each inner key is an hour offset from it. For
                    // example, a date of yesterday with hour 15 becomes yesterday 15:00.
                    DateTime time = onDate + new TimeSpan(hour, 0, 0);
                    // The sorted map keeps points in time order. Add throws if the same combined
                    // time appears twice. Invariant culture writes the number with a '.' decimal
                    // point whatever the server culture is.
                    AxisValues.Add(time, hourlySavings[onDate][hour].ToString(CultureInfo.InvariantCulture));
                }
            }
            return AxisValues;
        }
        
        private Chart GetHourlyPowerCostChart(SortedDictionary<DateTime, string> axisValues)
        {
            // The currency symbol shown as the Y-axis title comes from the database named by the
            // "connectionstring" entry in configuration.
            ReportingDatabaseHandler DatabaseHandler = new ReportingDatabaseHandler((ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString));
            string currency;
            currency = DatabaseHandler.GetCurrencySymbol();
           
               System.Diagnostics.Trace.Write("#### GetHourlyPowerCostChart Currency Symbol : " + currency);
            
            Chart PSAdoptionChart = new Chart();
            Series hourlySavings = new Series("hourlySavings");
            PSAdoptionChart.Series.Add(hourlySavings);
            ChartArea chartArea = new ChartArea("chartArea");
            PSAdoptionChart.ChartAreas.Add(chartArea);
            // Keys come out of the sorted map in ascending order, so the area is drawn left to
            // right in time.
            foreach (DateTime key in axisValues.Keys)
            { 
               // The series and chart area are looked up by the names given when they were
               // created, so those strings must stay the same in every lookup.
               PSAdoptionChart.Series["hourlySavings"].Points.AddXY(key, axisValues[key]);
                
            }
            PSAdoptionChart.Series["hourlySavings"].ChartType = SeriesChartType.Area;
            PSAdoptionChart.Series["hourlySavings"].IsValueShownAsLabel = false;
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.IsMarginVisible = false;
            // The '%' lets the single custom specifier h stand alone, giving the 12-hour hour with
            // AM/PM, so 15:00 shows as "3 PM".
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.LabelStyle.Format = "%h tt";
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.MinorGrid.LineColor = ColorTranslator.FromHtml("#ebebeb"); /* Light Grey */
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.MajorGrid.LineColor = ColorTranslator.FromHtml("#B0B0B0"); /* Slightly Darker shade of Grey */
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.MinorGrid.LineColor = ColorTranslator.FromHtml("#ebebeb");
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.MajorGrid.LineColor = ColorTranslator.FromHtml("#B0B0B0"); ;
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.MinorGrid.Enabled = true;
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.MinorGrid.Enabled = true;
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.Title = currency;
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.TitleFont = new Font("Arial", 12, FontStyle.Bold);
            PSAdoptionChart.ChartAreas["chartArea"].AxisY.TextOrientation = TextOrientation.Horizontal;
            PSAdoptionChart.Series["hourlySavings"]["ShowMarkerLines"] = "True";
            PSAdoptionChart.Series["hourlySavings"].BorderColor = ColorTranslator.FromHtml("#66CC00"); /* Changing Border Color to the Green Band */
            PSAdoptionChart.Series["hourlySavings"].BorderWidth = 2;
            PSAdoptionChart.Series["hourlySavings"].Color = System.Drawing.Color.LightGray;
            PSAdoptionChart.Series["hourlySavings"].BackGradientStyle = GradientStyle.TopBottom;
            PSAdoptionChart.ChartAreas["chartArea"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.WordWrap;
            
            // These pixel sizes set the rendered image, while the inline style below stretches it
            // to the width of its container in the browser.
            PSAdoptionChart.Width = 400;
            PSAdoptionChart.Height = 150;

            PSAdoptionChart.AlternateText = "Obvilix Dashboard";
            PSAdoptionChart.Attributes.Add("style", "width: 100%;");
            // If the image fails to load, the browser calls the client-side OnError function with
            // this page's path.
            PSAdoptionChart.Attributes.Add("onerror", "OnError(\"AjaxPages/HourlyPowerCost.aspx\")");

            return PSAdoptionChart;
        }
    }
}
