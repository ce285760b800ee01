/*
 * Serves an HTML fragment listing the workstations with the lowest savings. Page_Load turns off
 * caching and writes the string from GetBottomEnergySavers straight to the response.
 * GetBottomEnergySavers reads this widget's cookie settings to pick the date range and report
 * type, and fills ReportGenerationArgs. It then asks PowerSaveReportGenerator for the top/bottom
 * data set and renders the Bottom5Savings table as rows of name and savings.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Diagnostics;

namespace PSWebReports.AjaxPages
{
    public class BottomEnergySaver : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // NoCache makes each request rebuild the list from current data instead of reusing a
            // cached copy.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Write(GetBottomEnergySavers());
        }

        #region methods

        /// <summary>
        /// Builds the html table of the bottom power savers.
        /// </summary>
        private String GetBottomEnergySavers()
        {
            String returnVal = "";

            try
            {
                PSReportType reportType = PSReportType.fullOperation;
                PSCustomReportType customReportType = PSCustomReportType.customBottomPowerSavers;

                ReportGenerationArgs args = new ReportGenerationArgs();
                SavingsCalculator sc = new SavingsCalculator();
                int isComparison, days;
                // When the cookie settings are found, days sets the start through
                // SavingsCalculator, and isComparison 0 selects fullOperation while any other
                // value selects comparisonOperation. Without settings the default is the last 30
                // days of fullOperation.
                if (CookieParser.GetWidgetSettings(Request, "Bottom Energy Savers Settings", out isComparison, out days))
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
                // Truncates the start to midnight. Run at 14:30, the 30-day default starting at
                // 14:30 becomes 00:00 that day, so the whole first day is included; ToDate stays
                // at the current time.
                args.FromDate = args.FromDate.Date; 
                args.PSCustomReportType = customReportType;
                args.IncludeDetailedReport = true;
                args.IncludeWksIpAddress = true;
                args.IncludeWksMACAddress = true;
                args.NoOfWksReport = 5;
                args.FromHomePage = true;
                // ReportName is looked up only after ReportType is final, so it matches whichever
                // branch ran above.
                args.ReportName = ReportingParser.GetReportName(args.ReportType);
                var psrg = new PowerSaveReportGenerator(args);
                DataSet ds = psrg.GetTopBottomReportAsDataSet();
                DataTable top5Savings = ds.Tables["Bottom5Savings"];
                // A missing Bottom5Savings table yields an empty string rather than an empty
                // table.
                if (top5Savings != null)
                {
                    returnVal += "<table class=\"widget-content-headings\" width=\"100%\" align=\"center\" style=\"table-layout: fixed\"><tr><th>&nbsp;</th><th align=\"left\" width=\"60%\">Computer</th><th class=\"widget-GridView-CellPadding\" align=\"right\" width=\"25%\">Savings</th></tr>";
                    foreach (DataRow dr in top5Savings.Rows)
                    {
                        // The workstation name is HTML-encoded once and used for both the tooltip
                        // and the wrapped cell text; PotentialSavings is written as the row
                        // supplies it.
                        returnVal += String.Format("<tr><td><img src=\"images/pc.png\" alt=\"pcimage\" /></td><td align=\"left\" title=\"{0}\" style=\"word-wrap: break-word\">{0}</td><td class=\"widget-GridView-CellPadding widget-digits\" align=\"right\">{1}</td></tr>", HttpUtility.HtmlEncode(Convert.ToString(dr["wksName"])), dr["PotentialSavings"]);
                    }
                    returnVal += "</table>";
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced. The caller gets whatever was appended before the
                // failure, which is an empty string if nothing was appended.
                System.Diagnostics.Trace.Write("bindDataGridView2 got an exception :" + ex.Message); 
            }
            return returnVal;
        }

        #endregion

    }
}
