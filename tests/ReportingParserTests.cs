/*
 * Checks that ReportingParser turns query strings, built with TestDatabase.Request, into report
 * parameters, both for home-page widget links and for a full custom report request.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace PSWebReports.Tests
{
    public class ReportingParserTests
    {
        [Fact]
        public void HomePageWidgetsReachTheirReportTypes()
        {
            // ShowReport.aspx and Export.aspx switch on these values.
            Assert.Equal((int)ReportParameters.ParameterReportType.topPowerSavers,
                ReportingParser.GetDefaultReportParameters(TestDatabase.Request("CRT=3&HP=1&WN=4")).ReportType);
            Assert.Equal((int)ReportParameters.ParameterReportType.bottomPowerSavers,
                ReportingParser.GetDefaultReportParameters(TestDatabase.Request("CRT=4&HP=1&WN=5")).ReportType);
            // The two names are the same value, so either can be used for the consumption profile
            // report.
            Assert.Equal(PSCustomReportType.customConsumptionProfile, PSCustomReportType.customECP);
        }

        [Fact]
        public void CustomReportRequestIsParsed()
        {
            // ID's four digits switch the detailed report, workstation name, IP address and MAC
            // address on or off, in that order, as the last assertion shows. WD has one digit per
            // day: "0111110" has 1 at positions 1 to 5, giving "12345". DR is read month first, so
            // "12/1/2025" is 1 December.
            HttpRequest request = TestDatabase.Request("RT=1&CRT=2&ID=1010&WD=0111110"
                + "&DR=" + HttpUtility.UrlEncode("12/1/2025 12:0:0 AM;12/5/2025 11:59:59 PM")
                + "&TR=" + HttpUtility.UrlEncode("9:00 AM;5:30 PM"));

            // The response writes to TextWriter.Null, so anything the parser writes to it is
            // discarded.
            ReportParameters parameters = ReportingParser.GetReportParameters(request, new HttpResponse(TextWriter.Null));

            Assert.Equal("Audit only reports", parameters.Name);
            Assert.Equal(2, parameters.ReportType);
            Assert.Equal(new DateTime(2025, 12, 1), parameters.FromDate);
            Assert.Equal(new DateTime(2025, 12, 5, 23, 59, 59), parameters.ToDate);
            Assert.Equal(new TimeSpan(9, 0, 0), parameters.StartTime);
            Assert.Equal(new TimeSpan(17, 30, 0), parameters.EndTime);
            Assert.True(parameters.ReportOnEventsBetween);
            Assert.Equal("12345", parameters.ReportWeekDays);
            Assert.Equal("9:00 AM to 5:30 PM ( Mo, Tu, We, Th, Fr)", parameters.ReportTimespanAndWeekdays);
            Assert.Equal(new[] { true, false, true, false }, new[] { parameters.IncludeDetailedReport,
                parameters.IncludeWksName, parameters.IncludeWksIpAddress, parameters.IncludeWksMACAddress });
        }
    }
}
