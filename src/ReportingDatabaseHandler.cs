/*
 * Reads power-saving and power-consumption summaries, workstation details, energy profiles, power
 * costs and policy cost events from a SQL Server reporting database and turns the rows into report
 * objects. The constructor reads the schema version once, and the workstation and energy-profile
 * lookups use it to pick their query shape. The summary methods build a query from
 * ReportGenerationArgs and a set of workstation ids, parse each row with a Parse method whose
 * column indexes follow that query's SELECT order, and hand each record to a caller-supplied
 * callback. The last-30-days and last-24-hours methods instead add into dictionaries the caller
 * has already keyed. Each query method opens and disposes its own connection, so the only state
 * shared between calls is the connection string and the schema version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;

namespace PSWebReports
{
    /// <summary>
    /// Holds only a connection string and a schema version, so one instance can serve many report
    /// calls in sequence; no connection or reader outlives a single method call.
    /// </summary>
    public class ReportingDatabaseHandler
    {
        private string m_RDBConnectionString;
        /// <summary>
        /// Stays 0 when the version cannot be read. A value of 1 selects the V1 workstation query;
        /// any other value, including 0, selects the V2 query. Only values above 1 add the ServerId
        /// filter in GetECPPowerData.
        /// </summary>
        private int _DataBaseSchemaVersion;
        /// <summary>
        /// The connection string is stored first because GetDataBaseSchemaVersion reads it through
        /// the property. If the lookup fails or finds no row, the version stays 0. If it succeeds,
        /// the text goes through Int32.Parse, so a SchemaVersion value that is not an integer
        /// throws from this constructor.
        /// </summary>
        public ReportingDatabaseHandler(string rdbConnectionString)
        {
            this.RDBConnectionString = rdbConnectionString;
            _DataBaseSchemaVersion = 0;
            string temp;
            if (GetDataBaseSchemaVersion(out temp))
            {
                _DataBaseSchemaVersion = Int32.Parse(temp);
            }
        }

        #region Properties

        public string RDBConnectionString
        {
            get { return m_RDBConnectionString; }
            private set { m_RDBConnectionString = value; }
        } 

        /// <summary>
        /// The setter is public, so a caller can change which query shapes
        /// GetInfoForAllWorkstations and GetECPPowerData use after construction.
        /// </summary>
        public int DataBaseSchemaVersion
        {
            get { return _DataBaseSchemaVersion; }
            set { _DataBaseSchemaVersion = value; }
        }

        #endregion Properties

        #region Private Common Methods

        /// <summary>
        /// Turns a value into SQL literal text for the string-built queries below. Null becomes the
        /// bare keyword NULL. Every other value is wrapped in single quotes, including integers (7
        /// becomes '7'), and SQL Server converts the quoted text to the column's type.
        /// </summary>
        private string AddSingleQuotesIfRequired(object obj)
        {
            string result = "NULL";
            if (obj != null)
            {
                if (obj is bool)
                {
                    // Bit columns are written as '1' or '0' rather than the True/False text that
                    // bool.ToString would give.
                    result = string.Format("'{0}'", (bool)obj ? "1" : "0");
                }
                else if (obj is DateTime)
                {
                    // A fixed invariant format keeps the literal independent of the server's
                    // culture; milliseconds are kept to three digits.
                    result = string.Format("'{0}'", ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                }
                else if (obj is float)
                {
                    // Invariant formatting keeps a dot as the decimal separator: 0.5f gives '0.5'
                    // even where the current culture would write 0,5.
                    result = string.Format("'{0}'", ((float)obj).ToString(CultureInfo.InvariantCulture.NumberFormat));
                }
                else if (obj is double)
                {
                    result = string.Format("'{0}'", ((double)obj).ToString(CultureInfo.InvariantCulture.NumberFormat));
                }
                else
                {
                    // All other types, int ids among them, use their own ToString, so their text
                    // depends on that type's formatting.
                    result = string.Format("'{0}'", obj.ToString());
                }
            }
            return result;
        }

        #endregion Private Common Methods

        #region Reporting Methods
        /// <summary>
        /// Returns how many rows were read and handed to SavingsRecordProcessor. With
        /// ReportOnEventsBetween set it reads raw partial-day rows, one record per stored summary.
        /// Otherwise it reads per-workstation totals joined to their power cost. The parser chosen
        /// for each row must match the query built in the same branch, because both parsers read
        /// columns by position.
        /// </summary>
        internal int ProcessSavingsSummaries(Dictionary<int, PowerSaveWorkstationInfo> workstationInfo, ReportGenerationArgs reportGenArgs, System.Action<PowerSavingsSummary> SavingsRecordProcessor)
        {
            int recordsRead = 0;

            // Only fullOperation reports read rows with PowerSaveModeId 1; every other report type
            // reads mode 0.
            int requiredPowerSaveMode = (reportGenArgs.ReportType == PSReportType.fullOperation) ? 1 : 0;
            string query = string.Empty;
            // Raw rows keep the power cost id and the time window of each summary, so the caller
            // can price and place them itself.
            if (reportGenArgs.ReportOnEventsBetween)
            {
                query += " SELECT [WorkstationId]";
                query += "      ,[PowerSaveModeId]";
                query += "      ,[PowerCostId]";
                query += "      ,[SummaryDate]";
                query += "      ,[StartMinutes]";
                query += "      ,[EndMinutes]";
                query += "      ,[MonitorStandbyTimeMinutes]";
                query += "      ,[MonitorStandbyTimeSeconds]";
                query += "      ,[ComputerStandbyTimeMinutes]";
                query += "      ,[ComputerStandbyTimeSeconds]";
                query += "      ,[ComputerOffTimeMinutes]";
                query += "      ,[ComputerOffTimeSeconds]";
                query += "      ,[PowerSavedKwH]";
                query += " FROM tbl_PSE_PartialDaySavingsSummaries";

                // With mode 1 this appends "PowerSaveModeId = '1'".
                query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

                // Both bounds are cut to midnight, and BETWEEN includes both ends, so the range
                // runs from midnight of FromDate to midnight of ToDate.
                query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                // Builds the id list from the dictionary values, not its keys. For ids 7 and 12
                // the text becomes "IN ('7','12')" once the trailing comma is removed.
                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                // Drops the comma after the last workstation id before the list is closed. With no
                // workstations the list holds only NULL, which matches no row.
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ") ";
            }
            else
            {
                // Totals are summed per workstation and per cost value. Minutes and seconds are
                // summed separately, so the seconds total can exceed 59 and is normalised only
                // when the parser builds the TimeSpan.
                query += " SELECT WorkstationId";
                query += "      ,SUM(MonitorStandbyTimeMinutes) AS TotalMonitorStandbyTimeMinutes";
                query += "      ,SUM(MonitorStandbyTimeSeconds) AS TotalMonitorStandbyTimeSeconds";
                query += "      ,SUM(ComputerStandbyTimeMinutes) AS TotalComputerStandbyTimeMinutes";
                query += "      ,SUM(ComputerStandbyTimeSeconds) AS TotalComputerStandbyTimeSeconds";
                query += "      ,SUM(ComputerOffTimeMinutes) AS TotalComputerOffTimeMinutes";
                query += "      ,SUM(ComputerOffTimeSeconds) AS TotalComputerOffTimeSeconds";
                query += "      ,SUM(PowerSavedKwH) AS TotalPowerSavedKwH";
                query += "      ,CostPerKwHValue";
                query += " FROM tbl_PSE_PartialDaySavingsSummaries";
                query += " INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDaySavingsSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

                query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

                query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                // Same trailing-comma removal, or NULL for an empty set, as in the raw branch.
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ")";

                // PowerSaveModeId is already fixed by the WHERE clause, so in effect a workstation
                // gets one row per distinct CostPerKwHValue it saved under.
                query += " GROUP BY WorkstationId, PowerSaveModeId, CostPerKwHValue";
            }


            // The using block closes the connection even if a parser cast or the callback throws
            // part way through the rows.
            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The same flag that chose the query chooses the parser, keeping column
                    // positions and types in step.
                    PowerSavingsSummary record = (reportGenArgs.ReportOnEventsBetween)
                        ? ParsePowerSavingsRecord(reader)
                        : ParseTotalPowerSavingsRecord(reader);

                    // Records are handed over one at a time as they are read, so the callback runs
                    // while the connection is still open.
                    SavingsRecordProcessor(record);
                    recordsRead++;
                }
                reader.Close();
            }
            return recordsRead;
        }

        /// <summary>
        /// Adds each day's saved cost (kWh times cost per kWh) into daySavings and returns that
        /// same dictionary. Only dates the caller has already put in the dictionary are updated;
        /// rows for other dates are dropped.
        /// </summary>
        internal Dictionary<DateTime, double> ProcessLast30DaysSavingsSummaries(Dictionary<DateTime, double> daySavings, ReportGenerationArgs reportGenArgs)
        {
            // Same mode choice as the other savings queries: 1 for fullOperation, otherwise 0.
            int requiredPowerSaveMode = (reportGenArgs.ReportType == PSReportType.fullOperation) ? 1 : 0;

            string query = "";
            query += " SELECT SummaryDate";
            query += " ,SUM(PowerSavedKwH * CostPerKwHValue) AS TotalPowerSavedKwH";
            query += " FROM tbl_PSE_PartialDaySavingsSummaries INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDaySavingsSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

            query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

            // Unlike the other methods, the bounds keep their time of day, so the window is
            // exactly FromDate to ToDate.
            query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate);

            // Grouping also by cost means a day priced at two rates returns two rows; the loop
            // below adds both into that day's entry.
            query += " GROUP BY SummaryDate, CostPerKwHValue order by SummaryDate";

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The key must equal a SummaryDate value exactly, time part included, for
                    // ContainsKey to match.
                    DateTime sD = (DateTime)reader[0];
                    // The sum of a real column times a real column comes back from SQL Server as
                    // float, which maps to double here.
                    double pS = (double)reader[1];
                    if (daySavings.ContainsKey(sD))
                    {
                        daySavings[sD] += pS;
                    }
                }
                reader.Close();
            }
            return daySavings;
        }

        /// <summary>
        /// Spreads each partial-day saving from the last 24 hours across clock hours and adds it
        /// into hourlySavings. The outer key is the calendar date and the inner key an hour number.
        /// Only dates and hours the caller has pre-filled receive values; nothing new is added to
        /// either level.
        /// </summary>
        internal void ProcessLast24HoursSavingsSummaries(ReportGenerationArgs reportGenArgs, Dictionary<DateTime, Dictionary<int, double>> hourlySavings)
        {
            // A null or empty dictionary has no slots to fill, so the method returns before
            // opening a connection.
            if (hourlySavings == null || hourlySavings.Count == 0) return;
            int requiredPowerSaveMode = (reportGenArgs.ReportType == PSReportType.fullOperation) ? 1 : 0;

            // Local machine time sets the window, so it is compared with SummaryDate values as
            // stored.
            DateTime currentDate = DateTime.Now;

            string query = "";
            query += " SELECT SummaryDate, StartMinutes, EndMinutes";
            query += " ,PowerSavedKwH, CostPerKwHValue";
            query += " FROM tbl_PSE_PartialDaySavingsSummaries INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDaySavingsSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

            query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

            // The window runs from exactly one day before now up to now, time of day included.
            query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(currentDate.Subtract(new TimeSpan(1, 0, 0, 0))) + " AND " + AddSingleQuotesIfRequired(currentDate);

            query += " ORDER BY SummaryDate";

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    DateTime summaryDate = (DateTime)reader[0];
                    // Each row is split into per-hour amounts before the date lookup, so rows for
                    // dates with no slot are still parsed.
                    Dictionary<int, double> savingsHourWise = GetHourlySavings(reader);
                    // The time part is dropped here so every row from the same day reaches the
                    // same inner dictionary.
                    if (hourlySavings.ContainsKey(summaryDate.Date))
                    {
                        Dictionary<int, double> summaryDictionary = hourlySavings[summaryDate.Date];
                        foreach (int hour in savingsHourWise.Keys)
                        {
                            // Hour keys from GetHourlySavings that are not already in the caller's
                            // dictionary are skipped.
                            if (summaryDictionary.ContainsKey(hour))
                            {
                                summaryDictionary[hour] += savingsHourWise[hour];
                            }
                        }
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Splits one row's PowerSavedKwH evenly over the hours its StartMinutes to EndMinutes span
        /// covers. Example: start 90 and end 200 give startHour floor(1.5) = 1 and endHour
        /// ceil(3.33) = 4, so numHours is 3. Keys 2, 3 and 4 each get a third of the saving,
        /// because keys are startHour + i with i counting from 1.
        /// </summary>
        private Dictionary<int, double> GetHourlySavings(SqlDataReader reader)
        {
            Dictionary<int, double> hourWiseSavings = new Dictionary<int, double>();
            DateTime sumDate = (DateTime)reader[0];
            // The minute columns are read as short (smallint), then widened to int for the hour
            // arithmetic.
            int sMinutes = (short)reader[1];
            int eMinutes = (short)reader[2];
            // PowerSavedKwH arrives as float (real) and is widened to double so the per-hour
            // division is done in double.
            double savings = (float)reader[3];
            float costPKwH = (float)reader[4];
            int startHour = (int)Math.Floor(sMinutes / 60.0);
            int endHour = (int)Math.Ceiling(eMinutes / 60.0);
            // When start and end round to the same hour, for example both 60, numHours is 0 and
            // the loop below adds nothing, so the dictionary comes back empty.
            int numHours = endHour - startHour;
            double savingsPerHour = savings / numHours;
            for (int i = 1; i <= numHours; i++)
            {
                hourWiseSavings.Add(startHour + i, savingsPerHour);
            }
            return hourWiseSavings;
        }

        /// <summary>
        /// Like ProcessSavingsSummaries but reads fewer columns, returning the row count. Raw mode
        /// reads only PowerSavedKwH per row, so those records carry no workstation or cost. Totals
        /// mode reads workstation id, summed kWh and cost value for each workstation and cost pair.
        /// </summary>
        internal int ProcessTopBottomSavingsSummaries(Dictionary<int, PowerSaveWorkstationInfo> workstationInfo, ReportGenerationArgs reportGenArgs, System.Action<PowerSavingsSummary> SavingsRecordProcessor)
        {
            int recordsRead = 0;

            // Mode 1 for fullOperation, otherwise 0, as in the other savings queries.
            int requiredPowerSaveMode = (reportGenArgs.ReportType == PSReportType.fullOperation) ? 1 : 0;
            string query = string.Empty;
            if (reportGenArgs.ReportOnEventsBetween)
            {
                // One column only, so ParseTopBottomPowerSavingsRecord reads index 0.
                query += " SELECT [PowerSavedKwH]";
                query += " FROM tbl_PSE_PartialDaySavingsSummaries";

                query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

                query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                // Drops the last comma, or adds NULL when there are no workstations so the IN list
                // is never empty.
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ") ";
            }
            else
            {
                query += " SELECT WorkstationId";
                query += "      ,SUM(PowerSavedKwH) AS TotalPowerSavedKwH";
                query += "      ,CostPerKwHValue";
                query += " FROM tbl_PSE_PartialDaySavingsSummaries";
                query += " INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDaySavingsSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

                query += " WHERE PowerSaveModeId = " + AddSingleQuotesIfRequired(requiredPowerSaveMode);

                query += " AND SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ")";

                // Columns are workstation id, summed kWh and cost, in the order
                // ParseTotalTopBottomPowerSavingsRecord reads them.
                query += " GROUP BY WorkstationId, PowerSaveModeId, CostPerKwHValue";
            }

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Chooses the parser whose column count matches the query from the same
                    // branch.
                    PowerSavingsSummary record = (reportGenArgs.ReportOnEventsBetween)
                        ? ParseTopBottomPowerSavingsRecord(reader)
                        : ParseTotalTopBottomPowerSavingsRecord(reader);

                    SavingsRecordProcessor(record);
                    recordsRead++;
                }
                reader.Close();
            }
            return recordsRead;
        }

        /// <summary>
        /// Reads consumption summaries and returns how many rows were given to
        /// ConsumptionRecordProcessor. Unlike the savings methods it has no power-save-mode filter,
        /// and its raw rows carry no PowerSaveModeId, so every column after PowerCostId sits one
        /// position earlier than in the savings layout.
        /// </summary>
        internal int ProcessConsumptionSummaries(Dictionary<int, PowerSaveWorkstationInfo> workstationInfo, ReportGenerationArgs reportGenArgs, System.Action<PowerConsumptionSummary> ConsumptionRecordProcessor)
        {
            int recordsRead = 0;

            string query = string.Empty;
            if (reportGenArgs.ReportOnEventsBetween)
            {
                query += " SELECT [WorkstationId]";
                query += "      ,[PowerCostId]";
                query += "      ,[SummaryDate]";
                query += "      ,[StartMinutes]";
                query += "      ,[EndMinutes]";
                query += "      ,[MonitorStandbyTimeMinutes]";
                query += "      ,[MonitorStandbyTimeSeconds]";
                query += "      ,[ComputerStandbyTimeMinutes]";
                query += "      ,[ComputerStandbyTimeSeconds]";
                query += "      ,[ComputerOffTimeMinutes]";
                query += "      ,[ComputerOffTimeSeconds]";
                query += "      ,[PowerConsumedKwH]";
                query += " FROM tbl_PSE_PartialDayConsumptionSummaries";

                // With no mode filter, the date range is the first condition in the WHERE clause.
                query += " WHERE SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                // Removes the trailing comma, or writes NULL for an empty set, which matches no
                // row.
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ") ";
            }
            else
            {
                query += " SELECT WorkstationId";
                query += "     ,SUM(PowerConsumedKwH) AS TotalPowerConsumedKwH";
                query += "     ,CostPerKwHValue";
                query += " FROM tbl_PSE_PartialDayConsumptionSummaries";
                query += " INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDayConsumptionSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

                query += " WHERE SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ")";

                // Totals group only by workstation and cost, giving one row per workstation for
                // each distinct cost value.
                query += " GROUP BY WorkstationId, CostPerKwHValue";
            }


            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The raw and total parsers expect the two different column layouts built
                    // above.
                    PowerConsumptionSummary record = (reportGenArgs.ReportOnEventsBetween)
                        ? ParsePowerConsumptionRecord(reader)
                        : ParseTotalPowerConsumptionRecord(reader);

                    ConsumptionRecordProcessor(record);
                    recordsRead++;
                }
                reader.Close();
            }
            return recordsRead;
        }

        /// <summary>
        /// Consumption counterpart of ProcessTopBottomSavingsSummaries, returning the row count.
        /// Raw mode reads only PowerConsumedKwH; totals mode reads workstation id, summed kWh and
        /// cost per kWh for each workstation and cost pair.
        /// </summary>
        internal int ProcessTopBottomConsumptionSummaries(Dictionary<int, PowerSaveWorkstationInfo> workstationInfo, ReportGenerationArgs reportGenArgs, System.Action<PowerConsumptionSummary> ConsumptionRecordProcessor)
        {
            int recordsRead = 0;

            string query = string.Empty;
            if (reportGenArgs.ReportOnEventsBetween)
            {
                query += " SELECT [PowerConsumedKwH]";
                query += " FROM tbl_PSE_PartialDayConsumptionSummaries";

                query += " WHERE SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                // Same trailing-comma removal, or NULL for an empty set, as in the other id lists.
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ") ";
            }
            else
            {
                query += " SELECT WorkstationId";
                query += "     ,SUM(PowerConsumedKwH) AS TotalPowerConsumedKwH";
                query += "     ,CostPerKwHValue";
                query += " FROM tbl_PSE_PartialDayConsumptionSummaries";
                query += " INNER JOIN tbl_PSE_PowerCosts ON tbl_PSE_PartialDayConsumptionSummaries.PowerCostId = tbl_PSE_PowerCosts.PowerCostId";

                query += " WHERE SummaryDate Between " + AddSingleQuotesIfRequired(reportGenArgs.FromDate.Date) + " AND " + AddSingleQuotesIfRequired(reportGenArgs.ToDate.Date);

                query += " AND WorkstationId IN (";
                foreach (PowerSaveWorkstationInfo info in workstationInfo.Values)
                {
                    query += AddSingleQuotesIfRequired(info.WorkstationId);
                    query += ",";
                }
                query = workstationInfo.Count > 0 ? query.Remove(query.Length - 1, 1) : query + "NULL";
                query += ")";

                // Column order here matches the indexes read by
                // ParseTotalTopBottomPowerConsumptionRecord.
                query += " GROUP BY WorkstationId, CostPerKwHValue";
            }


            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The raw parser reads one column and the total parser reads three, in line
                    // with the two queries above.
                    PowerConsumptionSummary record = (reportGenArgs.ReportOnEventsBetween)
                        ? ParseTopBottomPowerConsumptionRecord(reader)
                        : ParseTotalTopBottomPowerConsumptionRecord(reader);

                    ConsumptionRecordProcessor(record);
                    recordsRead++;
                }
                reader.Close();
            }
            return recordsRead;
        }

        /// <summary>
        /// Reads the grouped savings row. SUM over smallint and tinyint columns comes back from SQL
        /// Server as int, and SUM over real comes back as float. That is why these casts use int
        /// and double, while the raw parser uses Int16, Byte and float.
        /// </summary>
        private PowerSavingsSummary ParseTotalPowerSavingsRecord(SqlDataReader reader)
        {
            PowerSavingsSummary newRecord = new PowerSavingsSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            // TimeSpan normalises large seconds totals: 10 minutes and 125 seconds become 12
            // minutes 5 seconds.
            newRecord.MonitorStandby = new TimeSpan(0, (int)reader[1], (int)reader[2]);
            newRecord.ComputerStandby = new TimeSpan(0, (int)reader[3], (int)reader[4]);
            newRecord.ComputerOff = new TimeSpan(0, (int)reader[5], (int)reader[6]);
            newRecord.PowerSaved = (double)reader[7];
            newRecord.CostPerKwHValue = (float)reader[8];

            return newRecord;
        }

        /// <summary>
        /// Reads the raw savings row by position: id, mode, cost id, date, the window minutes, then
        /// minute and second pairs and the kWh value. Each cast must match the column's SQL type
        /// exactly or the unboxing throws.
        /// </summary>
        private PowerSavingsSummary ParsePowerSavingsRecord(SqlDataReader reader)
        {
            PowerSavingsSummary newRecord = new PowerSavingsSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            // The mode id is a tinyint, so it unboxes as Byte and is mapped to a mode by the
            // record itself.
            newRecord.SetPowerSaveModeFromId((Byte)reader[1]);
            newRecord.PowerCostId = (int)reader[2];
            newRecord.SummaryDate = (DateTime)reader[3];
            newRecord.StartMinutes = (Int16)reader[4];
            newRecord.EndMinutes = (Int16)reader[5];
            newRecord.MonitorStandby = new TimeSpan(0, (Int16)reader[6], (Byte)reader[7]);
            newRecord.ComputerStandby = new TimeSpan(0, (Int16)reader[8], (Byte)reader[9]);
            newRecord.ComputerOff = new TimeSpan(0, (Int16)reader[10], (Byte)reader[11]);
            // Raw rows carry only a cost id, not a cost value, so CostPerKwHValue is left unset
            // here.
            newRecord.PowerSaved = (float)reader[12];
            
            return newRecord;
        }

        /// <summary>
        /// Reads workstation id, summed kWh (double, from SUM over real) and cost value from the
        /// totals top/bottom query.
        /// </summary>
        private PowerSavingsSummary ParseTotalTopBottomPowerSavingsRecord(SqlDataReader reader)
        {
            PowerSavingsSummary newRecord = new PowerSavingsSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            newRecord.PowerSaved = (double)reader[1];
            newRecord.CostPerKwHValue = (float)reader[2];

            return newRecord;
        }

        /// <summary>
        /// Fills only PowerSaved; the raw top/bottom query selects nothing else.
        /// </summary>
        private PowerSavingsSummary ParseTopBottomPowerSavingsRecord(SqlDataReader reader)
        {
            PowerSavingsSummary newRecord = new PowerSavingsSummary();

            newRecord.PowerSaved = (float)reader[0];

            return newRecord;
        }

        /// <summary>
        /// Same shape as the totals savings parser but for consumption: id, summed kWh as double,
        /// cost as float.
        /// </summary>
        private PowerConsumptionSummary ParseTotalPowerConsumptionRecord(SqlDataReader reader)
        {
            PowerConsumptionSummary newRecord = new PowerConsumptionSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            newRecord.PowerConsumed = (double)reader[1];
            newRecord.CostPerKwHValue = (float)reader[2];

            return newRecord;
        }

        /// <summary>
        /// Layout matches the raw consumption query, which has no mode column, so every index is
        /// one lower than in ParsePowerSavingsRecord from the cost id onward.
        /// </summary>
        private PowerConsumptionSummary ParsePowerConsumptionRecord(SqlDataReader reader)
        {
            PowerConsumptionSummary newRecord = new PowerConsumptionSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            newRecord.PowerCostId = (int)reader[1];
            newRecord.SummaryDate = (DateTime)reader[2];
            newRecord.StartMinutes = (Int16)reader[3];
            newRecord.EndMinutes = (Int16)reader[4];
            newRecord.MonitorStandby = new TimeSpan(0, (Int16)reader[5], (Byte)reader[6]);
            newRecord.ComputerStandby = new TimeSpan(0, (Int16)reader[7], (Byte)reader[8]);
            newRecord.ComputerOff = new TimeSpan(0, (Int16)reader[9], (Byte)reader[10]);
            newRecord.PowerConsumed = (float)reader[11];

            return newRecord;
        }

        /// <summary>
        /// Reads the same three totals columns as ParseTotalPowerConsumptionRecord.
        /// </summary>
        private PowerConsumptionSummary ParseTotalTopBottomPowerConsumptionRecord(SqlDataReader reader)
        {
            PowerConsumptionSummary newRecord = new PowerConsumptionSummary();

            newRecord.WorkstationIdCode = (int)reader[0];
            newRecord.PowerConsumed = (double)reader[1];
            newRecord.CostPerKwHValue = (float)reader[2];

            return newRecord;
        }

        /// <summary>
        /// Fills only PowerConsumed, from the single column the raw top/bottom query returns.
        /// </summary>
        private PowerConsumptionSummary ParseTopBottomPowerConsumptionRecord(SqlDataReader reader)
        {
            PowerConsumptionSummary newRecord = new PowerConsumptionSummary();

            newRecord.PowerConsumed = (float)reader[0];

            return newRecord;
        }

        /// <summary>
        /// Looks up a cost per kWh for a workstation by name, through its power provider. Returns
        /// the first row's cost, or 0 when no row matches. With no ORDER BY, which of several costs
        /// for one provider comes first is up to the server.
        /// </summary>
        internal float GetElectrictyPriceMoneyUnitsPerKWh(string wksName)
        {
            float costPerKwHValue = 0.0f;
            string query = "";
            query += " select PC.CostPerKwHValue";
            query += " from tbl_PSE_PowerCosts PC";
            query += " inner join tbl_PSE_Workstations PSW";
            query += " on PC.PowerProviderId = PSW.PowerProviderId";
            query += " inner join tbl_Workstations W";
            query += " on PSW.WorkstationId = W.WorkstationId";

            query += " WHERE W.WorkstationName = @WorkstationName";

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                // A null name is sent as DBNull, and "= NULL" matches no row in SQL, so the result
                // is 0.
                command.Parameters.AddWithValue("@WorkstationName", (object)wksName ?? DBNull.Value);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    costPerKwHValue = (float)reader[0];
                }
                reader.Close();
            }
            return costPerKwHValue;
        }

        /// <summary>
        /// Chooses the workstation query by schema version: exactly 1 uses the V1 joins, and any
        /// other value, 0 included, uses V2.
        /// </summary>
        internal Dictionary<int, PowerSaveWorkstationInfo> GetInfoForAllWorkstations()
        {
            Dictionary<int, PowerSaveWorkstationInfo> workstationInfo = null;

            int schemaVersion = this.DataBaseSchemaVersion;
            if (schemaVersion == 1)
            {
                workstationInfo = GetInfoForAllWorkstations_V1();
            }
            else
            {
                workstationInfo = GetInfoForAllWorkstations_V2();
            }
            return workstationInfo;
        }

        #region Version_1
        /// <summary>
        /// Builds a map from workstation id to its details using the V1 schema. Inner joins drop
        /// any workstation missing a MAC, IP adapter, server, profile, power plan or cost row.
        /// </summary>
        internal Dictionary<int, PowerSaveWorkstationInfo> GetInfoForAllWorkstations_V1()
        {
            Dictionary<int, PowerSaveWorkstationInfo> workstationInfo = null;

            string query = "";
            query += " select W.WorkstationId,";
            query += "        W.WorkstationName,";
            query += "        W.WorkstationGuid,";
            query += "        I.IpAddress,";
            query += "        M.MacAddress,";
            query += "        ECP.ECPName,";
            query += "        PP.PowerPlanName,";
            query += "        CS.ServerName,";
            query += "        CS.ServerId,";
            query += "        PSW.FirstEventTime,";
            query += "        PSW.LastEvent,";
            query += "        PSW.LastEventTime,";
            query += "        PC.CostPerKwHValue";

            query += " from tbl_Workstations W";
            query += " inner join tbl_MacAddresses M";
            query += " on W.WorkstationId = M.WorkstationId";
            query += " inner join tbl_IpAdapters I";
            query += " on M.MacAddressId = I.MacAddressId";
            query += " inner join tbl_CoreServers CS";
            query += " on W.ServerId = CS.ServerId";
            query += " inner join tbl_PSE_Workstations PSW";
            query += " on W.WorkstationId = PSW.WorkstationId";
            query += " inner join tbl_PSE_EnergyConsumptionProfiles ECP";
            query += " on PSW.ECPId = ECP.ECPId";
            query += " inner join tbl_PSE_PowerPlans PP";
            query += " on PSW.PowerPlanId = PP.PowerPlanId";
            query += " inner join tbl_PSE_PowerCosts PC";
            // Joining costs by provider can give several rows per workstation, as can several MAC
            // or IP rows.
            query += " on PSW.PowerProviderId = PC.PowerProviderId";

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                // The dictionary is created only after the query runs, so a failure before this
                // point throws rather than returning an empty map.
                workstationInfo = new Dictionary<int, PowerSaveWorkstationInfo>();
                while (reader.Read())
                {
                    PowerSaveWorkstationInfo record = ParsePowerSaveWorkstationInfo(reader);
                    // The indexer overwrites rather than adds, so duplicate rows for one
                    // workstation do not throw; the last row read is the one kept.
                    workstationInfo[record.WorkstationId] = record;
                }
                reader.Close();
            }
            return workstationInfo;
        }

        /// <summary>
        /// Index 2, the workstation GUID, is selected but not copied onto the record.
        /// </summary>
        private PowerSaveWorkstationInfo ParsePowerSaveWorkstationInfo(SqlDataReader reader)
        {
            PowerSaveWorkstationInfo newRecord = new PowerSaveWorkstationInfo();

            newRecord.WorkstationId = (int)reader[0];
            newRecord.WorkstationName = (string)reader[1];
            newRecord.IpAddress = (string)reader[3];
            newRecord.MacAddress = (string)reader[4];
            newRecord.EcpName = (string)reader[5];
            newRecord.PowerPlanName = (string)reader[6];
            newRecord.Servername = (string)reader[7];
            // ServerId goes through ToString, so any column type works and the record holds it as
            // text.
            newRecord.ServerId = reader[8].ToString();
            newRecord.FirstEventTime = (DateTime)reader[9];
            newRecord.LastEvent = (Int16)reader[10];
            newRecord.LastEventTime = (DateTime)reader[11];
            // Comes from PC.CostPerKwHValue, a real column, so it unboxes as float.
            newRecord.CurrentPowerCost = (float)reader[12];

            return newRecord;
        }


        /// <summary>
        /// Returns the monitor and computer wattages for an energy profile. A name-only match is
        /// used for schema 1 or 0; above 1, profiles are also matched on the server. If several
        /// rows match, the last one read wins. If none match, the returned PowerData keeps its
        /// default values.
        /// </summary>
        public PowerData GetECPPowerData(string ecpName, string serverId)
        {
            PowerData data = new PowerData();

            string query = "";
            query += " select MonitorOnWatts,";
            query += "        MonitorStandbyWatts,";
            query += "        ComputerOnWatts,";
            query += "        ComputerStandbyWatts";

            query += " from tbl_PSE_EnergyConsumptionProfiles";
            query += " Where ECPName = @EcpName";
            // The SQL clause and the parameter below are added under the same condition, so the
            // query never names a parameter that was not supplied.
            if (this.DataBaseSchemaVersion > 1)
            {
                query += " and ServerId = @ServerId";
            }
            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                command.Parameters.AddWithValue("@EcpName", (object)ecpName ?? DBNull.Value);
                if (this.DataBaseSchemaVersion > 1)
                {
                    command.Parameters.AddWithValue("@ServerId", (object)serverId ?? DBNull.Value);
                }
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                // Each row overwrites all four fields, so no mix of values from different rows is
                // possible.
                while (reader.Read())
                {
                    data.MonitorOnPowerW = (int)reader[0];
                    data.MonitorStandbyPowerW = (int)reader[1];
                    data.ComputerOnPowerW = (int)reader[2];
                    data.ComputerStandbyPowerW = (int)reader[3];
                }
                reader.Close();
            }
            return data;
        }

        /// <summary>
        /// Maps each PowerCostId to its CostPerKwHValue. Only the first two selected columns are
        /// read.
        /// </summary>
        public Dictionary<int, float> GetPowerCostInfo()
        {
            Dictionary<int, float> costPerKWHAndCostIdMapping = null;
            string query = "";
            query += " select PC.PowerCostId,";
            query += "        PC.CostPerKwHValue,";
            query += "        PP.ISO4217CurrencyCode";
            query += " from tbl_PSE_PowerCosts PC";
            query += " inner join tbl_PSE_PowerProviders PP";
            query += " on PC.PowerProviderId = PP.PowerProviderId";
            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                costPerKWHAndCostIdMapping = new Dictionary<int, float>();
                while (reader.Read())
                {
                    int powerCostId = (int)reader[0];
                    float costPerKwHValue = (float)reader[1];
                    // Assignment by indexer keeps the last value if an id repeats, for example
                    // from joining several providers.
                    costPerKWHAndCostIdMapping[powerCostId] = costPerKwHValue;
                }
                reader.Close();
            }
            return costPerKWHAndCostIdMapping;
        } 
        #endregion Version_1

        #region Version_2

        /// <summary>
        /// Reads SchemaVersion for this product's row into the out parameter and reports whether a
        /// row was found. Connection and query errors are written to the trace and reported as
        /// false, never thrown, so the constructor can fall back to version 0.
        /// </summary>
        internal bool GetDataBaseSchemaVersion(out string dataBaseSchemaVersion)
        {
            bool getSchemaVersionSucceeded = false;
            // Set before the try so the out value is "0" on every failure path.
            dataBaseSchemaVersion = "0";
            try
            {
                using (SqlConnection rdbConnection = new SqlConnection(RDBConnectionString))
                {
                    rdbConnection.Open();
                    using (SqlCommand queryCommand = new SqlCommand())
                    {
                        queryCommand.Connection = rdbConnection;
                        string selectQuery = "SELECT SchemaVersion FROM tbl_Products WHERE ProductGuid = @ProductGuid";
                        // Constants.ProductIdGuid picks this product's row out of tbl_Products.
                        queryCommand.Parameters.Add(new SqlParameter("@ProductGuid", Constants.ProductIdGuid));
                        queryCommand.CommandText = selectQuery;
                        using (SqlDataReader reader = queryCommand.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // Read by column name and turned to text; the constructor parses
                                // it back to an int.
                                dataBaseSchemaVersion = reader["SchemaVersion"].ToString();
                                getSchemaVersionSucceeded = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; the false return is the only signal to
                // the caller.
                Trace.Write("In ReportingDatabaseHandler::GetDataBaseSchemaVersion - Got Exception : " + e);
            }
            return getSchemaVersionSucceeded;
        }
        /// <summary>
        /// V2 counterpart of GetInfoForAllWorkstations_V1. Policies take the place of power plans,
        /// profiles are joined on their Id column, and no cost is selected, so records from this
        /// path carry no current power cost.
        /// </summary>
        internal Dictionary<int, PowerSaveWorkstationInfo> GetInfoForAllWorkstations_V2()
        {
            Dictionary<int, PowerSaveWorkstationInfo> workstationInfo = null;

            string query = "";
            query += " select W.WorkstationId,";
            query += "        W.WorkstationName,";
            query += "        W.WorkstationGuid,";
            query += "        I.IpAddress,";
            query += "        M.MacAddress,";
            query += "        ECP.ECPName,";
            query += "        P.Name,";
            query += "        CS.ServerName,";
            query += "        CS.ServerId,";
            query += "        PSW.FirstEventTime,";
            query += "        PSW.LastEvent,";
            query += "        PSW.LastEventTime";

            query += " from tbl_Workstations W";
            query += " inner join tbl_MacAddresses M";
            query += " on W.WorkstationId = M.WorkstationId";
            query += " inner join tbl_IpAdapters I";
            query += " on M.MacAddressId = I.MacAddressId";
            query += " inner join tbl_CoreServers CS";
            query += " on W.ServerId = CS.ServerId";
            query += " inner join tbl_PSE_Workstations PSW";
            query += " on W.WorkstationId = PSW.WorkstationId";
            query += " inner join tbl_PSE_EnergyConsumptionProfiles ECP";
            query += " on PSW.ECPId = ECP.Id";
            query += " inner join tbl_PSE_Policy P";
            // Inner joins drop workstations with no policy or profile row. Several MAC or IP rows
            // still collapse to one entry, the last read.
            query += " on PSW.PolicyId = P.Id";

            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                SqlCommand command = new SqlCommand(query, conn);
                conn.Open();
                SqlDataReader reader = command.ExecuteReader();
                workstationInfo = new Dictionary<int, PowerSaveWorkstationInfo>();
                while (reader.Read())
                {
                    PowerSaveWorkstationInfo record = ParsePowerSaveWorkstationInfo_V2(reader);
                    workstationInfo[record.WorkstationId] = record;
                }
                reader.Close();
            }
            return workstationInfo;
        }

        /// <summary>
        /// Same column positions as the V1 parser except that index 6 holds the policy name, and
        /// there is no index 12 cost.
        /// </summary>
        private PowerSaveWorkstationInfo ParsePowerSaveWorkstationInfo_V2(SqlDataReader reader)
        {
            PowerSaveWorkstationInfo newRecord = new PowerSaveWorkstationInfo();

            newRecord.WorkstationId = (int)reader[0];
            newRecord.WorkstationName = (string)reader[1];
            newRecord.IpAddress = (string)reader[3];
            newRecord.MacAddress = (string)reader[4];
            newRecord.EcpName = (string)reader[5];
            newRecord.PolicyName = (string)reader[6];
            newRecord.Servername = (string)reader[7];
            newRecord.ServerId = reader[8].ToString();
            newRecord.FirstEventTime = (DateTime)reader[9];
            newRecord.LastEvent = (Int16)reader[10];
            newRecord.LastEventTime = (DateTime)reader[11];

            return newRecord;
        }

        /// <summary>
        /// Looks up a policy id by name and server. Returns 0 when no row matches or when the query
        /// throws, so 0 means not found to the caller. If several rows match, the last one read
        /// wins.
        /// </summary>
        internal int GetPolicyIdFromName(string policyName, string serverId)
        {
            int id = 0;

            try
            {
                using (SqlConnection rdbConnection = new SqlConnection(RDBConnectionString))
                {
                    rdbConnection.Open();
                    string selectQuery = "SELECT Id FROM tbl_PSE_Policy WHERE Name = @Name AND ServerId = @ServerId;";
                    using (SqlCommand queryCommand = new SqlCommand(selectQuery, rdbConnection))
                    {
                        queryCommand.Parameters.AddWithValue("@Name", policyName);
                        queryCommand.Parameters.AddWithValue("@ServerId", serverId);
                        using (SqlDataReader reader = queryCommand.ExecuteReader())
                        {  //Should return 1 record
                            // The loop keeps overwriting id, so the last matching row decides the
                            // result.
                            while (reader.Read())
                            {
                                id = (int)reader["Id"];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.Write("In ReportingDatabaseHandler::GetPolicyIdFromName(): Got Exception : " + e);
            }
            return id;
        }

        /// <summary>
        /// Loads a policy's energy cost events, one event for each distinct start minute and cost
        /// id, with the days they recur on. Returns an empty list when the query fails.
        /// </summary>
        internal List<EnergyCostEvent> GetEnergyCostEvents(int policyId)
        {
            List<EnergyCostEvent> costEventsList = new List<EnergyCostEvent>();

            try
            {
                using (SqlConnection rdbSqlConn = new SqlConnection(RDBConnectionString))
                {
                    rdbSqlConn.Open();
                    using (SqlCommand sqlComm = new SqlCommand())
                    {
                        sqlComm.Connection = rdbSqlConn;
                        string query = @"SELECT W.StartTimeInMinutes, W.DayOfTheWeekId, C.CostPerKwHValue, C.PowerCostId FROM tbl_PSE_Policy_EnergyCostEvents PE
                                               JOIN tbl_PSE_PowerCosts C ON PE.PowerCostId = C.PowerCostId
                                               JOIN tbl_PSE_WeeklyRecurrencePatterns W ON PE.RecurrencePatternId = W.WeeklyRecurrencePatternId
                                               WHERE PE.PolicyId = @PolicyId";
                        sqlComm.CommandText = query;
                        sqlComm.Parameters.AddWithValue("@PolicyId", policyId);
                        using (SqlDataReader reader = sqlComm.ExecuteReader())
                        {
                            // Parsing runs inside the reader's using block, because the reader is
                            // closed once that block ends.
                            costEventsList = ParseEnergyCostEventDetails(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Write("Got Exception in GetEnergyCostEvents : " + ex);
            }
            return costEventsList;
        }

        /// <summary>
        /// Folds rows that share a start time and cost id into one event, collecting their days
        /// into the Weekdays bitmask. Event order in the returned list follows the dictionary and
        /// is not sorted.
        /// </summary>
        private List<EnergyCostEvent> ParseEnergyCostEventDetails(SqlDataReader reader)
        {
            Dictionary<Tuple<int, int>, EnergyCostEvent> energyCostEvents = new Dictionary<Tuple<int, int>, EnergyCostEvent>();
            while (reader.Read())
            {
                int startTime = (short)reader["StartTimeInMinutes"];
                // DayOfTheWeekId is a tinyint; day 1 maps to bit 0, day 2 to bit 1, and so on.
                byte dayOfWeek = (byte)reader["DayOfTheWeekId"];
                float cost = (float)reader["CostPerKwHValue"];
                int powerCostId = (int)reader["PowerCostId"];

                // Rows with the same start minute and cost id are treated as the same event.
                Tuple<int, int> id = Tuple.Create(startTime, powerCostId);
                if (energyCostEvents.ContainsKey(id))
                {
                    // Example: days 2 and 4 for the same start and cost give (1 << 1) | (1 << 3) =
                    // 2 | 8 = 10.
                    energyCostEvents[id].Weekdays |= (1 << (dayOfWeek - 1));
                }
                else // New Energy Cost Event 
                {
                    EnergyCostEvent energyCostEvent = new EnergyCostEvent();
                    energyCostEvent.Cost = cost;
                    energyCostEvent.PowerCostId = powerCostId;
                    // Every event gets ProviderId 1 here, whatever provider its cost row belongs
                    // to.
                    energyCostEvent.ProviderId = 1;
                    energyCostEvent.StartTime = startTime;
                    energyCostEvent.Weekdays = (1 << (dayOfWeek - 1));
                    energyCostEvents.Add(id, energyCostEvent);
                }
            }
            // Only the collected events are returned; the start-time and cost-id keys are
            // discarded.
            return energyCostEvents.Values.ToList<EnergyCostEvent>();
        }

        /// <summary>
        /// Returns the currency text stored for power providers, defaulting to "$" when the table
        /// has no rows. When there are several providers, the last row read is used. The stored "¢"
        /// is shown as "$", and a backslash as "¥".
        /// </summary>
        internal string GetCurrencySymbol()
        {
            string currencySymbol = "$";
            string query = "select ISO4217CurrencyCode from tbl_PSE_PowerProviders";
            using (SqlConnection conn = new SqlConnection(RDBConnectionString))
            {
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Each row overwrites the symbol, so the last provider read decides the
                        // result.
                        while (reader.Read())
                        {
                            currencySymbol = (string)reader[0];
                        }
                    }
                }
            }
            Trace.Write("#### Currency Symbol : " + currencySymbol);
            // Comparisons use the trimmed value, so padding in the stored text does not stop a
            // match.
            if (currencySymbol.Trim().Equals("¢"))
            {
                currencySymbol = "$";
            }
            else if (currencySymbol.Trim().Equals("\\"))
            {
                currencySymbol = "¥";
            }
            Trace.Write("#### Currency Symbol : " + currencySymbol);
            // Trimmed again on return because the unmapped branch keeps any stored padding.
            return currencySymbol.Trim();
        }
        #endregion Version_2
        #endregion Reporting Methods
    }
}
