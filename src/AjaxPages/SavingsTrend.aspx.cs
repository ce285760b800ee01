/*
 * Builds an area chart of daily savings for the thirty days before today and adds it as the only
 * control this page creates. Page_Load calls GetReportData first. GetReportData picks the report
 * type from a widget cookie and asks PowerSaveReportGenerator for per-day savings. It then fills
 * every day of the window, using zero for days with no data. GetSavingsTrendChart turns that
 * label-to-value map into a styled chart and titles the Y axis with the currency symbol read from
 * the database.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

using System.Web.UI.DataVisualization.Charting;
using System.Drawing;

namespace PSWebReports.AjaxPages
{
    public partial class SavingsTrend : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Turns off response caching so every request redraws the chart from current savings
            // instead of reusing an earlier image.
            Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            Dictionary<string, string> axisValues = GetReportData();
            // GetReportData must run first because the chart is built entirely from its
            // day-label-to-value map.
            Chart control = GetSavingsTrendChart(axisValues);

            Controls.Add(control);
        }

        private Dictionary<string, string> GetReportData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            ReportGenerationArgs args = new ReportGenerationArgs();
            // Starts at midnight thirty days ago. For example, on 31 Jan at any hour FromDate
            // becomes 1 Jan 00:00.
            args.FromDate = DateTime.Now.Date.Subtract(new TimeSpan(30, 0, 0, 0));
            args.FromDate = args.FromDate.Date;
            args.ToDate = DateTime.Now;

            PSReportType reportType = PSReportType.fullOperation;

            int RT = 0, SDF = 0;
            // CookieParser returns false when the cookie is missing or cannot be parsed. In that
            // case RT stays 0 and the default report type is used.
            if(CookieParser.GetWidgetSettings(Request, "Savings Trend Settings", out RT, out SDF))
            {
                // Only an RT of exactly 0 selects full operation. Any other parsed number selects
                // the power-restricted report.
                reportType = RT == 0 ? PSReportType.fullOperation : PSReportType.powerRestricted;
            }
            else
            {
                reportType = PSReportType.fullOperation; //Default
            }

            args.ReportType = reportType;
            args.ReportName =  ReportingParser.GetReportName(args.ReportType);

            PowerSaveReportGenerator reportGenerator = new PowerSaveReportGenerator(args);

            Dictionary<DateTime, double> savings = reportGenerator.GetLast30DaysSavings();

            DateTime date = args.FromDate;

            // Covers days FromDate through FromDate plus 29, so today is not included. With
            // FromDate 1 Jan the labels run from 01 Jan to 30 Jan.
            for (int i = 0; i < 30; i++)
            {
                DateTime thisDate = date.AddDays(i);
                // Savings are keyed by date at midnight, so the loop date's Date part is used for
                // the lookup.
                if (savings.ContainsKey(thisDate.Date))
                {
                    // The label format has no year, but thirty consecutive days never repeat a
                    // day-and-month pair, so Add never meets a duplicate key. Values are written
                    // with the invariant culture so the decimal separator does not depend on the
                    // server locale.
                    data.Add(thisDate.Date.ToString("dd MMM"), savings[thisDate.Date].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    // Days with no entry still get a point, so the X axis always shows all thirty
                    // days.
                    data.Add(thisDate.Date.ToString("dd MMM"), "0");
                }
            }

            return data;
        }

        private Chart GetSavingsTrendChart(Dictionary<string, string> axisValues)
        {
            //Get currency symbol
            ReportingDatabaseHandler db = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);
            // The currency symbol becomes the Y axis title further down.
            string currencyUnits = db.GetCurrencySymbol();

            Chart chart = new Chart();
            Series serie = new Series("savingsTrend");
            chart.Series.Add(serie);
            ChartArea area = new ChartArea("chartArea");
            chart.ChartAreas.Add(area);

            // Each label-value pair becomes one X/Y point, added in the order the dictionary
            // enumerates them.
            foreach (string date in axisValues.Keys)
            {
                chart.Series["savingsTrend"].Points.AddXY(date, axisValues[date]);
            }

            chart.Series["savingsTrend"].ChartType = SeriesChartType.Area;
            chart.Series["savingsTrend"].IsValueShownAsLabel = false;
            chart.ChartAreas["chartArea"].AxisX.IsMarginVisible = false;
            chart.ChartAreas["chartArea"].AxisX.LabelStyle.Format = "dd MMM";
            chart.ChartAreas["chartArea"].AxisX.MinorGrid.LineColor = ColorTranslator.FromHtml("#ebebeb");
            chart.ChartAreas["chartArea"].AxisX.MajorGrid.LineColor = ColorTranslator.FromHtml("#B0B0B0");
            chart.ChartAreas["chartArea"].AxisY.MinorGrid.LineColor = ColorTranslator.FromHtml("#ebebeb");
            chart.ChartAreas["chartArea"].AxisY.MajorGrid.LineColor = ColorTranslator.FromHtml("#B0B0B0");
            chart.ChartAreas["chartArea"].AxisX.MinorGrid.Enabled = true;
            chart.ChartAreas["chartArea"].AxisY.MinorGrid.Enabled = true;
            chart.ChartAreas["chartArea"].AxisY.Title = currencyUnits;
            chart.ChartAreas["chartArea"].AxisY.TitleFont = new Font("Arial", 12, FontStyle.Bold);
            chart.ChartAreas["chartArea"].AxisY.TextOrientation = TextOrientation.Horizontal;

            // ShowMarkerLines is a custom series attribute, set by name through the indexer rather
            // than through a typed property.
            chart.Series["savingsTrend"]["ShowMarkerLines"] = "True";

            chart.Series["savingsTrend"].BorderColor = ColorTranslator.FromHtml("#66CC00");
            chart.Series["savingsTrend"].BorderWidth = 2;
            chart.Series["savingsTrend"].Color = Color.LightGray;
            chart.Series["savingsTrend"].BackGradientStyle = GradientStyle.TopBottom;

            chart.ChartAreas["chartArea"].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.WordWrap;

            // These set the rendered image size in pixels. The inline style added below stretches
            // the displayed image to its container's width.
            chart.Width = 400;
            chart.Height = 150;

            chart.AlternateText = "Obvilix Dashboard";
            chart.Attributes.Add("style", "width: 100%;");
            // If the chart image fails to load, the browser calls a script function OnError and
            // passes this page's relative path.
            chart.Attributes.Add("onerror", "OnError(\"AjaxPages/SavingsTrend.aspx\")");

            return chart;
        }
    }
}
