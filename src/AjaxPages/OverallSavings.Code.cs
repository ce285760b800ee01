/*
 * Serves an HTML fragment summing up overall savings and their environmental equivalents.
 * Page_Load turns off caching and writes the result of GetOverAllSavings to the response.
 * GetOverAllSavings builds a composite format template and sets the report range and type from
 * this widget's cookie settings. It then runs PowerSaveReportGenerator for the consumption profile
 * report and fills the template from the first row of the reportSummary table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Diagnostics;

namespace PSWebReports.AjaxPages
{
    public class OverallSavings : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Write(GetOverAllSavings());
        }

        #region methods

        /// <summary>
        /// Gets the formated overall savings block.
        /// </summary>
        /// <returns>An html formated overall savings block</returns>
        private String GetOverAllSavings()
        {
            String returnVal = "";
            try
            {
                // htmlString is a String.Format template. Placeholders {0} to {4} take total
                // savings, trees, cars, oil barrels and CO2, in the order of the arguments at the
                // end of the method; any literal brace added here would have to be doubled.
                String htmlString = "<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\"><tr><td  align=\"left\" valign = \"top\" rowspan=\"4\"><img src=\"images/thermometer.png\" alt=\"thermometer\" /></td><td class=\"widget-content-headings_b\">Savings</td></tr>";
                htmlString += "<tr><td class=\"widget-content-currency\"><span>{0}</span></td></tr>";
                htmlString += "<tr><td class=\"widget-content-headings_b\">Equivalent to:</td></tr>";
                htmlString += "<tr><td style=\"padding-left: 5px;\" align=\"right\"><table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" ><tr><td align=\"left\"><img src=\"images/Icon-Tree.gif\" alt=\"tree\" align = \"middle\"/><span class=\"widget-content-digits\">{1}</span>";
                htmlString += "<label class=\"widget-content-text\">acres of trees planted</label></td></tr><tr>";
                htmlString += "<td align=\"left\"><img src=\"images/Icon-Cars.gif\" alt=\"cars\" align = \"middle\"/><span class=\"widget-content-digits\">{2}</span>";
                htmlString += "<label class=\"widget-content-text\">cars taken off the road</label></td></tr>";
                htmlString += "<tr><td align=\"left\"><img src=\"images/Icon-Oil.gif\" alt=\"oil\" align = \"middle\" /><span class=\"widget-content-digits\">{3}</span>";
                htmlString += "<label class=\"widget-content-text\">barels of oils conserved</label></td></tr><tr>";
                htmlString += "<td align=\"left\"><img src=\"images/Icon-CO2.gif\" alt=\"co2\" align = \"middle\" /><span class=\"widget-content-digits\">{4}</span>";
                htmlString += "<label class=\"widget-content-text\">tons of CO2 removed</label></td></tr></table> </td></tr></table>";

                PSReportType reportType = PSReportType.fullOperation;
                PSCustomReportType customReportType = PSCustomReportType.customConsumptionProfile;

                ReportGenerationArgs args = new ReportGenerationArgs();
                SavingsCalculator sc = new SavingsCalculator();
                int isComparison, days;
                // Settings come from the cookie entry named for this widget. isComparison 0 means
                // fullOperation and any other value means comparisonOperation; without settings
                // the range defaults to the 30 days before now.
                if (CookieParser.GetWidgetSettings(Request, "Overall Savings Settings", out isComparison, out days))
                {
                   args.FromDate = sc.GetFromDate(days);
                   args.ToDate = DateTime.Now;
                   args.ReportType = isComparison == 0 ? PSReportType.fullOperation : PSReportType.comparisonOperation;
                }
                else
                {
                    args.FromDate = DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0));
                    args.ToDate = DateTime.Now;
                    args.ReportType = reportType; 
                }
                // Dropping the time of day starts the range at midnight. For example, a request at
                // 09:15 with the 30-day default begins at 00:00 thirty days earlier.
                args.FromDate = args.FromDate.Date; 
                args.PSCustomReportType = customReportType;
                args.IncludeDetailedReport = true;
                args.IncludeWksIpAddress = true;
                args.IncludeWksMACAddress = true;
                args.NoOfWksReport = 5;
                args.FromHomePage = true;
                args.ReportName = ReportingParser.GetReportName(args.ReportType);
                var psrg = new PowerSaveReportGenerator(args);
                // Uses GetReportAsDataSet rather than GetTopBottomReportAsDataSet, since only the
                // reportSummary table is read.
                DataSet ds = psrg.GetReportAsDataSet();

                // Only the first summary row is used, and each value goes in through ToString, so
                // the formatting comes from the data set. If the table or row is absent this line
                // throws, and returnVal stays empty because it is assigned only here.
                returnVal = String.Format(htmlString, ds.Tables["reportSummary"].Rows[0]["TotalSavings"].ToString(), ds.Tables["reportSummary"].Rows[0]["PlantingEquivalentOfEnergySaved"].ToString(), ds.Tables["reportSummary"].Rows[0]["CarsOffTheRoadEquivalentOfEnergySaved"].ToString(), ds.Tables["reportSummary"].Rows[0]["OilOfBarrelsEquivalentOfEnergySaved"].ToString(), ds.Tables["reportSummary"].Rows[0]["CO2EquivalentOfEnergySaved"].ToString());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write("GetOverAllSavings got an exception : " + ex.Message);
            }
            return returnVal;
        }

        #endregion
    }
}
