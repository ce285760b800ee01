/*
 * Checks ReportingDatabaseHandler against the sample database, comparing its totals with SUM and
 * COUNT queries run directly through TestDatabase.Execute. Changes are made only on copies from
 * TestDatabase.Create, opened with a "Data Source=" prefix, so the shared handler always sees the
 * unchanged sample. The copies cover currency codes, schema version 1 and extra cost events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PSWebReports.Tests
{
    public class ReportingDatabaseHandlerTests
    {
        /// <summary>
        /// Created once per test instance on the unchanged sample; no test writes through it.
        /// </summary>
        private readonly ReportingDatabaseHandler handler = new ReportingDatabaseHandler(TestDatabase.ConnectionString);

        private static ReportGenerationArgs LastDays(int days, PSReportType reportType)
        {
            // FromDate is 1 - days from today, so the window spans days calendar days including
            // today: 30 gives today minus 29, the same start as the "-29 days" filter the tests
            // use in SQL.
            return new ReportGenerationArgs { FromDate = DateTime.Today.AddDays(1 - days), ToDate = DateTime.Now, ReportType = reportType };
        }

        private double Sum(string sql)
        {
            // Runs a single-value query and converts the result to double for comparison with the
            // handler's sums.
            return Convert.ToDouble(TestDatabase.Execute(TestDatabase.ConnectionString, sql));
        }

        [Fact]
        public void SchemaVersionAndCurrencySymbolComeFromTheDatabase()
        {
            Assert.Equal(2, handler.DataBaseSchemaVersion);
            Assert.Equal("£", handler.GetCurrencySymbol());

            // The currency code is padded with spaces; the assertion below shows this copy's
            // symbol comes back as "$".
            string cents = TestDatabase.Create("UPDATE tbl_PSE_PowerProviders SET ISO4217CurrencyCode = ' ¢ ';");
            Assert.Equal("$", new ReportingDatabaseHandler("Data Source=" + cents).GetCurrencySymbol());
        }

        [Fact]
        public void WorkstationInfoFollowsTheSchemaVersion()
        {
            Dictionary<int, PowerSaveWorkstationInfo> policies = handler.GetInfoForAllWorkstations();
            // The dictionary is keyed by workstation id, with one entry for each of the 12
            // workstations.
            Assert.Equal(12, policies.Count);
            Assert.Equal("WKS-LEE-02", policies[9].WorkstationName);
            Assert.Equal("10.0.2.19", policies[9].IpAddress);
            Assert.Equal("Time Of Use", policies[9].PolicyName);
            Assert.Equal("Reception PC", policies[9].EcpName);
            Assert.Equal("2", policies[9].ServerId);
            Assert.Equal(1022, policies[12].LastEvent);

            // On schema version 1 the handler reads power plans instead of policies, so PolicyName
            // stays null and PowerPlanName and CurrentPowerCost are filled.
            string version1 = TestDatabase.Create("UPDATE tbl_Products SET SchemaVersion = 1;");
            var planHandler = new ReportingDatabaseHandler("Data Source=" + version1);
            Dictionary<int, PowerSaveWorkstationInfo> plans = planHandler.GetInfoForAllWorkstations();
            Assert.Equal(1, planHandler.DataBaseSchemaVersion);
            Assert.Equal("Always Save", plans[9].PowerPlanName);
            Assert.Null(plans[9].PolicyName);
            Assert.Equal(0.12f, plans[1].CurrentPowerCost);
            Assert.Equal(110, planHandler.GetECPPowerData("Office Desktop", null).ComputerOnPowerW);
        }

        [Fact]
        public void SavingsAndConsumptionSummariesAddUpTheRows()
        {
            Dictionary<int, PowerSaveWorkstationInfo> workstations = handler.GetInfoForAllWorkstations();
            string range = " WHERE SummaryDate >= strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', '-29 days')";

            var full = new List<PowerSavingsSummary>();
            handler.ProcessSavingsSummaries(workstations, LastDays(30, PSReportType.fullOperation), full.Add);
            // Float sums are compared to 2 decimal places, since the handler's float totals and
            // SQLite's double SUM can differ in the last digits.
            Assert.Equal(Sum("SELECT SUM(PowerSavedKwH) FROM tbl_PSE_PartialDaySavingsSummaries" + range + " AND PowerSaveModeId = 1"),
                full.Sum(record => record.PowerSaved), 2);
            // Off time is minutes times 60 plus seconds: 3 minutes and 15 seconds count as 195
            // seconds.
            Assert.Equal(Sum("SELECT SUM(ComputerOffTimeMinutes) * 60 + SUM(ComputerOffTimeSeconds) FROM tbl_PSE_PartialDaySavingsSummaries"
                + range + " AND PowerSaveModeId = 1"), full.Sum(record => record.ComputerOff.TotalSeconds));

            var audit = new List<PowerSavingsSummary>();
            ReportGenerationArgs between = LastDays(30, PSReportType.auditOnly);
            between.ReportOnEventsBetween = true;
            handler.ProcessSavingsSummaries(workstations, between, audit.Add);
            // The count must equal the number of audit rows (mode 0) in the window, so each of
            // them reaches the callback exactly once.
            Assert.Equal(Sum("SELECT COUNT(*) FROM tbl_PSE_PartialDaySavingsSummaries" + range + " AND PowerSaveModeId = 0"), audit.Count);
            Assert.All(audit, record => Assert.Equal(EPowerSaveMode.audit, record.PowerSaveMode));

            var consumed = new List<PowerConsumptionSummary>();
            handler.ProcessConsumptionSummaries(workstations, LastDays(30, PSReportType.fullOperation), consumed.Add);
            Assert.Equal(Sum("SELECT SUM(PowerConsumedKwH) FROM tbl_PSE_PartialDayConsumptionSummaries" + range),
                consumed.Sum(record => record.PowerConsumed), 2);
        }

        [Fact]
        public void Last30DaysAndLast24HoursSumsMatchTheRows()
        {
            ReportGenerationArgs args = LastDays(30, PSReportType.fullOperation);
            // One key per day from FromDate, starting at 0; the handler adds into these keys, so
            // the 30 entries must exist before the call.
            var days = Enumerable.Range(0, 30).ToDictionary(day => args.FromDate.AddDays(day), day => 0.0);
            handler.ProcessLast30DaysSavingsSummaries(days, args);
            // Yesterday's entry is compared with kWh times cost per kWh, so these daily figures
            // are amounts of money, not energy.
            Assert.Equal(Sum("SELECT SUM(PowerSavedKwH * CostPerKwHValue) FROM tbl_PSE_PartialDaySavingsSummaries S"
                + " JOIN tbl_PSE_PowerCosts C ON S.PowerCostId = C.PowerCostId WHERE PowerSaveModeId = 1"
                + " AND SummaryDate = strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime', '-1 days')"), days[DateTime.Today.AddDays(-1)], 2);

            // Only today is present, with hours 1 to 24; the total across the hours must equal
            // today's saved kWh.
            var hours = new Dictionary<DateTime, Dictionary<int, double>>
            {
                { DateTime.Today, Enumerable.Range(1, 24).ToDictionary(hour => hour, hour => 0.0) }
            };
            handler.ProcessLast24HoursSavingsSummaries(args, hours);
            Assert.Equal(Sum("SELECT SUM(PowerSavedKwH) FROM tbl_PSE_PartialDaySavingsSummaries WHERE PowerSaveModeId = 1"
                + " AND SummaryDate = strftime('%Y-%m-%d 00:00:00.000', 'now', 'localtime')"), hours[DateTime.Today].Values.Sum(), 2);
        }

        [Fact]
        public void PolicyCostEventsKeepEachStartTimeAndCost()
        {
            Assert.Equal(2, handler.GetPolicyIdFromName("Time Of Use", "2"));
            // Policy names are resolved per server: the same name on server "1" gives 0.
            Assert.Equal(0, handler.GetPolicyIdFromName("Time Of Use", "1"));

            Assert.Equal(127, handler.GetEnergyCostEvents(1).Single().Weekdays);

            // Weekdays off-peak from 00:00 and the weekend rate from 00:00 are two events.
            List<EnergyCostEvent> events = handler.GetEnergyCostEvents(2);
            Assert.Equal(4, events.Count);
            EnergyCostEvent weekend = events.Single(e => e.StartTime == 0 && e.PowerCostId == 4);
            Assert.Equal((int)(DaysOfTheWeek.Sunday | DaysOfTheWeek.Saturday), weekend.Weekdays);
            Assert.Equal(0.05f, weekend.Cost);
            Assert.Equal(62, events.Single(e => e.StartTime == 0 && e.PowerCostId == 3).Weekdays);

            // Sunday, where the week's slots start, keeps its own weekend rate from 00:00 when it also
            // has a peak from 07:00 and Saturday ends off-peak.
            string peaks = TestDatabase.Create("INSERT INTO tbl_PSE_WeeklyRecurrencePatterns VALUES (11, 1, 420), (27, 7, 1140);"
                + " INSERT INTO tbl_PSE_Policy_EnergyCostEvents VALUES (2, 2, 11), (2, 3, 27);");
            WeekdaysCostTimeSlots slots = ExtractCostTimeSlotsInfo.ExtractCostTimeSlotsInfoFromCostEvents(
                new ReportingDatabaseHandler("Data Source=" + peaks).GetEnergyCostEvents(2));
            // Sunday's slots must come out in time order with their costs, 0.05 first and 0.15
            // second.
            Assert.Equal(new[] { 0.05f, 0.15f }, slots.Data[DaysOfTheWeek.Sunday].CostTimeSlots.Select(slot => slot.PowerCost));
        }
    }
}
