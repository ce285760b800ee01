/*
 * Runs PowerSaveReportGenerator against the sample database and against altered copies of it. It
 * covers report data sets, home-page top and bottom tables, exports, dashboard chart series,
 * workstations still off at the end of the window, and zero-length consumption rows. Args builds a
 * 30-day full-operation request that single tests adjust before building a generator. OffSince
 * makes a copy whose only savings come from each workstation's last event. TestDatabase.With runs
 * a delegate against such a copy, and the generator is created inside that delegate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace PSWebReports.Tests
{
    public class PowerSaveReportGeneratorTests
    {
        /// <summary>
        /// Builds a generator from Args' defaults, so each call starts from a fresh 30-day request.
        /// </summary>
        private static PowerSaveReportGenerator Generator(PSCustomReportType customReportType, bool fromHomePage = false)
        {
            return new PowerSaveReportGenerator(Args(customReportType, fromHomePage));
        }

        private static ReportGenerationArgs Args(PSCustomReportType customReportType, bool fromHomePage = false)
        {
            // The generator reads the configured connection string; this points it at the sample database.
            string sampleDatabase = TestDatabase.ConnectionString;
            // FromDate is midnight 30 days back and ToDate is the current moment, so today's
            // partial data is included; tests that need another window set these fields after this
            // call.
            return new ReportGenerationArgs
            {
                FromDate = DateTime.Today.AddDays(-30),
                ToDate = DateTime.Now,
                ReportType = PSReportType.fullOperation,
                ReportName = ReportingParser.GetReportName(PSReportType.fullOperation),
                PSCustomReportType = customReportType,
                IncludeDetailedReport = true,
                IncludeWksName = true,
                FromHomePage = fromHomePage,
                NoOfWksReport = 5,
            };
        }

        /// <summary>A sample database with no summary rows, where every workstation has been off since the given time of a day.</summary>
        private static string OffSince(string time, int daysAgo)
        {
            // Both summary tables are emptied, so any saving the generator finds comes only from
            // the open interval since LastEventTime. strftime builds the day daysAgo days back in
            // local time with the given clock time: ("12:00:00.000", 4) gives noon four days
            // before today.
            return TestDatabase.Create("DELETE FROM tbl_PSE_PartialDaySavingsSummaries; DELETE FROM tbl_PSE_PartialDayConsumptionSummaries;"
                + " UPDATE tbl_PSE_Workstations SET LastEvent = 1016,"
                + " LastEventTime = strftime('%Y-%m-%d " + time + "', 'now', 'localtime', '-" + daysAgo + " days');");
        }

        private static double Money(object value)
        {
            // Drops the first character, which here is a one-character currency symbol, and parses
            // the rest in the current culture: "£12.50" gives 12.5.
            return double.Parse(value.ToString().Substring(1), CultureInfo.CurrentCulture);
        }

        [Fact]
        public void PolicyReportCountsTheInstalledWorkstations()
        {
            // The counts come back as strings, so they are compared with "11" rather than 11.
            DataSet report = Generator(PSCustomReportType.customPowerPlan).GetReportAsDataSet();

            // The uninstalled workstation is left out.
            Assert.Equal("11", report.Tables["reportSummary"].Rows[0]["NumberOfWorkstations"]);
            DataTable policies = report.Tables["customPowerPlans"];
            // The last row of the policy table is the Total row, so Rows[2] holds the overall
            // workstation count.
            Assert.Equal(new[] { "Flat Rate", "Time Of Use", "Total" }, policies.Rows.Cast<DataRow>().Select(row => row["Name"]));
            Assert.Equal("11", policies.Rows[2]["WorkstationCount"]);
            Assert.Equal(11, report.Tables["IncludeDetailedReport"].Select("wksName LIKE 'WKS-%'").Length);
        }

        [Fact]
        public void HomePageSummaryShowsTheTopBottomAndEquivalents()
        {
            DataSet home = Generator(PSCustomReportType.customTopPowerSavers, true).GetTopBottomReportAsDataSet();

            // Both tables are parsed the same way so their order can be checked as numbers rather
            // than as currency text.
            double[] top = home.Tables["Top5Savings"].Rows.Cast<DataRow>().Select(row => Money(row["PotentialSavings"])).ToArray();
            double[] bottom = home.Tables["Bottom5Savings"].Rows.Cast<DataRow>().Select(row => Money(row["PotentialSavings"])).ToArray();
            Assert.Equal(5, top.Length);
            Assert.Equal(top.OrderByDescending(savings => savings), top);
            Assert.Equal(bottom.OrderBy(savings => savings), bottom);
            // top is descending and bottom ascending, so top[4] is the smallest of the top five
            // and bottom[4] the largest of the bottom five; the check also needs the bottom table
            // to have at least five rows.
            Assert.True(top[4] >= bottom[4]);

            DataRow summary = home.Tables["reportSummary"].Rows[0];
            Assert.True(double.Parse(summary["CO2EquivalentOfEnergySaved"].ToString(), CultureInfo.CurrentCulture) > 0);
            Assert.True(double.Parse(summary["CarsOffTheRoadEquivalentOfEnergySaved"].ToString(), CultureInfo.CurrentCulture) > 0);
        }

        [Fact]
        public void ExportsCarryTheReportFigures()
        {
            string xml = Generator(PSCustomReportType.customConsumptionProfile).GetExportedReport(ExportedFileType.Xml);
            Assert.Contains("<numberOfWorkstations>11</numberOfWorkstations>", xml);
            Assert.Contains("<EnergyConsumptionProfiles>", xml);

            string[] csv = Generator(PSCustomReportType.customConsumptionProfile).GetExportedReport(ExportedFileType.Csv).Split('\n');
            Assert.Equal(11, csv.Count(line => line.StartsWith("WKS-", StringComparison.Ordinal)));
            // A detail line starts with the workstation name, its ECP name and its server, in that
            // order.
            Assert.StartsWith("WKS-LON-01,Office Desktop,SRV-LONDON,", csv.First(line => line.StartsWith("WKS-LON-01", StringComparison.Ordinal)));

            string text = Generator(PSCustomReportType.customBottomPowerSavers).GetExportedReport(ExportedFileType.Text);
            Assert.Contains("WKS-LEE-04\t", text);

            // Amounts over a thousand lose their thousands separator, not their decimal point.
            ReportGenerationArgs allDays = Args(PSCustomReportType.customConsumptionProfile);
            // Starting at the earliest date takes in every summary, so the total is large enough
            // to need a thousands separator.
            allDays.FromDate = Constants.MinSQLDate;
            string total = new PowerSaveReportGenerator(allDays).GetExportedReport(ExportedFileType.Csv).Split('\n').Single(line => line.StartsWith(",,,,Total,", StringComparison.Ordinal));
            // The fourth field is a currency symbol (\D) followed by at least four digits with no
            // separator, then a point and two decimals.
            Assert.Matches(@"^,,,,Total,\d+\.\d\d,\d+\.\d\d,\D\d{4,}\.\d\d,", total);
        }

        [Fact]
        public void DashboardChartsCountAnOpenIntervalByDayAndHour()
        {
            // Here an open interval is priced at the UI culture's default rate, which the invariant culture lacks.
            CultureInfo uiCulture = CultureInfo.CurrentUICulture;
            // The old culture is saved first and restored in finally, so the tests that follow
            // keep their own.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
            try
            {
                // Savings trend: off since noon four days ago gives half a day, then whole days.
                Dictionary<DateTime, double> days = TestDatabase.With(OffSince("12:00:00.000", 4),
                    () => Generator(PSCustomReportType.customConsumptionProfile).GetLast30DaysSavings());
                double half = days[DateTime.Today.AddDays(-4)];
                Assert.True(half > 0);
                // Noon to midnight four days ago is 12 hours, while three days ago is a full 24,
                // so the whole days are twice the first; precision 6 allows for rounding in double
                // sums.
                Assert.Equal(2 * half, days[DateTime.Today.AddDays(-3)], 6);
                Assert.Equal(2 * half, days[DateTime.Today.AddDays(-1)], 6);

                // Hourly savings: off since 23:59 yesterday, within the last day, counts on yesterday's hours.
                ReportGenerationArgs lastDay = Args(PSCustomReportType.customConsumptionProfile);
                // Moving FromDate to yesterday gives GetLast24HoursSavings a window that includes
                // yesterday's hours.
                lastDay.FromDate = DateTime.Today.AddDays(-1);
                Dictionary<DateTime, Dictionary<int, double>> hours = TestDatabase.With(OffSince("23:59:00.000", 1),
                    () => new PowerSaveReportGenerator(lastDay).GetLast24HoursSavings());
                // Every hour entry for yesterday must be above zero, not just their sum.
                Assert.All(hours[DateTime.Today.AddDays(-1)].Values, savings => Assert.True(savings > 0));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void ReportStopsAnOpenIntervalAtTheWindowEnd()
        {
            // WKS-LEE-01's policy changes its cost during the day. Off since noon five days ago, it
            // saves for 12 hours up to midnight four days ago and 36 hours up to midnight three days ago.
            string database = OffSince("12:00:00.000", 5);
            // Each call reopens the same copy with ToDate at midnight daysAgo days back. The value
            // compared is energy in kWh rather than cost, so the policy's cost change does not
            // alter the 12-to-36-hour ratio of 3.
            Func<int, double> savedUpTo = daysAgo => TestDatabase.With(database, () =>
            {
                ReportGenerationArgs args = Args(PSCustomReportType.customPowerPlan);
                args.ToDate = DateTime.Today.AddDays(-daysAgo);
                var generator = new PowerSaveReportGenerator(args);
                // The returned data set is dropped; GetReportData is read from the same generator
                // after this call.
                generator.GetReportAsDataSet();
                return generator.GetReportData().Single(report => report.wksName == "WKS-LEE-01").energySavedInKWHUnits;
            });
            Assert.Equal(3 * savedUpTo(4), savedUpTo(3), 6);
        }

        [Fact]
        public void ZeroLengthConsumptionRowsInATimeSlotKeepTheTotals()
        {
            // Setting EndMinutes to StartMinutes gives every consumption row a length of zero.
            string database = TestDatabase.Create("UPDATE tbl_PSE_PartialDayConsumptionSummaries SET EndMinutes = StartMinutes;");
            ReportGenerationArgs between = Args(PSCustomReportType.customPowerPlan);
            between.ReportOnEventsBetween = true;
            // With all seven day digits and a 9:00 to 17:00 slot, the slot logic is applied on
            // every day.
            between.ReportWeekDays = "0123456";
            between.StartTime = new TimeSpan(9, 0, 0);
            between.EndTime = new TimeSpan(17, 0, 0);
            List<ReportData> reports = TestDatabase.With(database, () =>
            {
                var generator = new PowerSaveReportGenerator(between);
                generator.GetReportAsDataSet();
                return generator.GetReportData();
            });
            Assert.Equal(11, reports.Count);
            // Each of the 11 workstations must still have a numeric consumption total once the
            // zero-length rows are included.
            Assert.All(reports, report => Assert.False(double.IsNaN(report.energyConsumedInKWHUnits)));
        }
    }
}
