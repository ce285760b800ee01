/*
 * Writes a stored report as a downloadable file. Page_Load first puts a ReportParameters object in
 * session: default parameters when the HP query value is present, otherwise ones parsed from the
 * request. ExportReport then reads that object back. It maps the parameters onto report generator
 * arguments, or reuses arguments and report data already cached in session. It picks the output
 * format from the requested file extension and streams the generated content as an attachment. Any
 * failure during generation is traced and the user is redirected to Oops.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
using System.Collections.Generic;

namespace PSWebReports
{
    public partial class Export : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // ExportReport reads the parameters from session, so they must be stored before it is
            // called.
            if (!string.IsNullOrEmpty(Request.QueryString.Get("HP")))
                Session["ReportParameters"] = ReportingParser.GetDefaultReportParameters(Request);
            else
                Session["ReportParameters"] = ReportingParser.GetReportParameters(Request, Response);

            ExportReport();
        }

        /// <summary>
        /// ExportReports the powersave report generated so far.
        /// </summary>
        private void ExportReport()
        {
            // Starts from an empty text/html response. If the session holds no parameters, or no
            // file name is given below, that empty response is what the client receives.
            Response.ClearContent();
            Response.ContentType = "text/html";
            if (Session["ReportParameters"] != null)
            {
                ReportParameters reportParams = Session["ReportParameters"] as ReportParameters;
                // Only the exact name "Full operation reports", after trimming, selects full
                // operation. Any other name gives the power-restricted report.
                PSReportType reportType = reportParams.Name.Trim().Equals("Full operation reports") ?
                    PSReportType.fullOperation : PSReportType.powerRestricted;
                // Keeps consumption profile when the numeric report type matches none of the four
                // cases.
                PSCustomReportType customReportType = PSCustomReportType.customConsumptionProfile;
                switch (reportParams.ReportType)
                {
                    case (int)ReportParameters.ParameterReportType.customConsumptionProfile:
                        customReportType = PSCustomReportType.customConsumptionProfile;
                        break;
                    case (int)ReportParameters.ParameterReportType.customPowerPlan:
                        customReportType = PSCustomReportType.customPowerPlan;
                        break;
                    case (int)ReportParameters.ParameterReportType.topPowerSavers:
                        customReportType = PSCustomReportType.customTopPowerSavers;
                        break;
                    case (int)ReportParameters.ParameterReportType.bottomPowerSavers:
                        customReportType = PSCustomReportType.customBottomPowerSavers;
                        break;
                }
                try
                {
                    ReportGenerationArgs args = new ReportGenerationArgs();
                    // The arguments are rebuilt from the parameters only when neither cached
                    // arguments nor cached report data are in session. Otherwise the cached
                    // arguments are reused unchanged.
                    if (Session["ReportGenerationArgs"] == null && Session["ReportData"] == null)
                    {
                        args.FromDate = reportParams.FromDate;
                        args.ToDate = reportParams.ToDate;
                        args.ReportType = reportType;
                        args.PSCustomReportType = customReportType;
                        args.IncludeDetailedReport = reportParams.IncludeDetailedReport;
                        args.IncludeWksIpAddress = reportParams.IncludeWksIpAddress;
                        args.IncludeWksMACAddress = reportParams.IncludeWksMACAddress;
                        args.IncludeWksName = reportParams.IncludeWksName;
                        args.FromHomePage = false;
                        // Exports always use a workstation count of 25 and are never treated as
                        // coming from the home page.
                        args.NoOfWksReport = 25;
                        args.ReportOnEventsBetween = reportParams.ReportOnEventsBetween;
                        args.ReportTimespanAndWeekdays = reportParams.ReportTimespanAndWeekdays;
                        args.ReportWeekDays = reportParams.ReportWeekDays;
                        args.StartTime = reportParams.StartTime;
                        args.EndTime = reportParams.EndTime;
                        args.ReportName = ReportingParser.GetReportName(args.ReportType);
                    }
                    else
                    {
                        args = Session["ReportGenerationArgs"] as ReportGenerationArgs;
                    }
                    PowerSaveReportGenerator reportGenerator = new PowerSaveReportGenerator(args);

                    if (!string.IsNullOrEmpty(reportParams.ExportedFileName))
                    {
                        //Determine the file type of the extension
                        ExportedFileType exportFile = ExportedFileType.Html;
                        string exportedFile = reportParams.ExportedFileName;
                        Response.ClearContent();
                        // Appends the extension only when the name does not already contain it.
                        // For example, "report" with ".csv" becomes "report.csv", while
                        // "report.csv" is left as is.
                        if (!exportedFile.Contains(reportParams.ExportedFileType))
                        {
                            exportedFile += reportParams.ExportedFileType;
                        }
                        // Any extension other than the four listed keeps the Html format set
                        // above.
                        switch (reportParams.ExportedFileType)
                        {
                            case ".html":
                                exportFile = ExportedFileType.Html;
                                break;
                            case ".xml":
                                exportFile = ExportedFileType.Xml;
                                break;
                            case ".csv":
                                exportFile = ExportedFileType.Csv;
                                break;
                            case ".txt":
                                exportFile = ExportedFileType.Text;
                                break;
                        }
                        string content;
                        // Uses the same test as above: with nothing cached the generator produces
                        // fresh data, otherwise it formats the report list stored in session.
                        if (Session["ReportGenerationArgs"] == null && Session["ReportData"] == null)
                            content = reportGenerator.GetExportedReport(exportFile);
                        else
                        {
                            List<ReportData> reports = Session["ReportData"] as List<ReportData>;
                            content = reportGenerator.GetExportedReport(exportFile, reports);
                        }

                        // The custom content type together with the attachment disposition makes
                        // the browser download the content under the chosen file name instead of
                        // showing it.
                        Response.ContentType = "application/psreport";
                        Response.AddHeader("Content-Disposition", "attachment; filename=\"" + exportedFile + "\"");
                    
                       
                        Response.Write(content);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.Write("ExportReport got an exception :" + ex.Message);
                    // The redirect replaces any partial output, so the user sees the error page
                    // rather than a truncated file.
                    Response.Redirect("Oops.aspx");
                }
            }
        }
    }
}
