/*
 * Builds power-save reports for workstations from the reporting database, either as export strings
 * (HTML, XML, CSV, text) or as DataSets, and also builds hourly and daily savings series. Each
 * report entry point fetches all workstations and lets a WorkstationReportGenerator collect totals
 * from stored summaries through callbacks. It then extends each kept workstation's figures from
 * its last recorded event up to the window end with UpdateWksPowerValuesAsPerLastEvent, splitting
 * by cost time slots when the policy has several costs. The resulting ReportData list goes to a
 * Finish method that ranks top or bottom savers, groups by ECP and by plan or policy, and writes
 * XML or DataSet tables. The schema version read in the constructor picks the version 1 or version
 * 2 path, and several steps change the shared LastEventTime of each workstation, so the order of
 * calls matters.
 */
namespace PSWebReports
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Diagnostics;
    using System.Data;
    using System.Xml.Xsl;
    using System.Collections.Generic;
    using System.Threading;
    using System.Security;
    using System.Web;
    using System.Globalization;
    using System.Configuration;
    using System.Text.RegularExpressions;

    /// <summary>
    /// An instance keeps one set of report arguments and one database handler for its whole life.
    /// GetReportAsDataSet and GetTopBottomReportAsDataSet also keep their result list in
    /// allReportData, which GetReportData then hands out.
    /// </summary>
    public class PowerSaveReportGenerator
    {
        #region private variable

        /// <summary>
        /// Shared by every entry point. FinishReport writes the XSLT path back into this same
        /// object when it formats HTML, so the arguments change during export.
        /// </summary>
        private ReportGenerationArgs _ReportGenerationArgs;
        /// <summary>
        /// Created once in the constructor. It is the only source here for workstation info, ECP
        /// power data, cost events, policy ids and the schema version.
        /// </summary>
        private ReportingDatabaseHandler _RDBHandler;
        /// <summary>
        /// Stays null until GetReportAsDataSet or GetTopBottomReportAsDataSet runs. The Finish
        /// methods clear and refill the list they are given for top and bottom reports, so after
        /// such a run this list holds only the ranked and trimmed entries.
        /// </summary>
        private List<ReportData> allReportData;

        /// <summary>
        /// Schema version cached at construction. A value of 1 selects power plan names, the
        /// CurrentPowerCost price and the V1 writers, and any other value selects policies and the
        /// V2 writers. GetOverallReportInfo reads the handler's version again instead of this
        /// cache.
        /// </summary>
        private int _CurrentVersion;
        #endregion

        #region constructor
        /// <summary>
        /// Needs a connection string named "connectionstring" in the application configuration. The
        /// ConnectionStrings indexer returns null when the entry is absent, and reading
        /// ConnectionString from it then throws.
        /// </summary>
        public PowerSaveReportGenerator(ReportGenerationArgs reportGenerationArgs)
        {
            
            _ReportGenerationArgs = reportGenerationArgs;

            _RDBHandler = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);

            // Read once here. Later switches on CurrentVersion all see this value, even if the
            // database changes while the instance lives.
            _CurrentVersion = _RDBHandler.DataBaseSchemaVersion;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes the list changes the
        /// generator's state. It is null before either DataSet method has run.
        /// </summary>
        public List<ReportData> GetReportData()
        {
            return allReportData;
        }

        public int CurrentVersion
        {
            get
            {
                return _CurrentVersion;
            }
        }

        /// <summary>
        /// Produces one export string for all workstations in the window. Stored summaries are
        /// added first through the generator's callbacks, then each kept workstation is extended
        /// from its last event, and the list is handed to FinishReport in the requested format.
        /// </summary>
        public string GetExportedReport(ExportedFileType fileType)
        {
            // ToDate serves as a placeholder first-event time. Each kept report gets the
            // workstation's real first event a few steps later, before GetOverallReportInfo reads
            // it.
            DateTime firstEventTime = _ReportGenerationArgs.ToDate;

            // A local list, so unlike the DataSet methods this path leaves allReportData as it
            // was.
            List<ReportData> listReportData = new List<ReportData>();

            // Fetch all workstations
            WorkstationReportGenerator workstationReportGenerator = new WorkstationReportGenerator();
            // The generator gets the same arguments that the summary processing below receives
            // with the generator's callbacks.
            workstationReportGenerator.ReportGenerationArguments = _ReportGenerationArgs;

            Dictionary<int, float> cmcPowerCostMoneyUnitsPerKWh;
            // Cost Control Monitor: Change reporting for energy costs over time - even in non installed wks.
            if (_ReportGenerationArgs.ReportOnEventsBetween)
            {
                // The cost table is only loaded and handed to the generator when reporting is
                // limited to time windows; otherwise the generator is not given one here.
                cmcPowerCostMoneyUnitsPerKWh = _RDBHandler.GetPowerCostInfo();
                workstationReportGenerator.SetPowerCostInfo(cmcPowerCostMoneyUnitsPerKWh);
            }

            // Keyed by an integer id that is also the key of WorkstationTotals. The values are
            // changed later in this method, because LastEventTime is clamped and advanced.
            Dictionary<int, PowerSaveWorkstationInfo> allWorkstations = _RDBHandler.GetInfoForAllWorkstations();

            // Set before the two Process calls below, which pass database records to the
            // generator's callbacks.
            workstationReportGenerator.SetWorkstationInfo(allWorkstations);

            // Summarize savings informations of all workstations
            _RDBHandler.ProcessSavingsSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessSavingsRecord);

            // Summarize consumption informations of all workstations
            _RDBHandler.ProcessConsumptionSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessConsumptionRecord);

            // Read after both summary passes. Each value is the accumulator that
            // UpdateWksPowerValuesAsPerLastEvent adds its time, energy and money to.
            Dictionary<int, WorkstationPowerValues> workstationTotals = workstationReportGenerator.WorkstationTotals;

            // Every workstation gets a ReportData, but only those passing the install test below
            // are added to the list.
            foreach (var item in allWorkstations)
            {
                ReportData report = new ReportData();
                report.timeWindowStart = _ReportGenerationArgs.FromDate;

                report.timeWindowEnd = _ReportGenerationArgs.ToDate;
                report.firstEventDateTime = firstEventTime;

                // workstation 
                report.wksIpAddress = item.Value.IpAddress;
                report.wksMacAddress = item.Value.MacAddress;
                report.wksName = item.Value.WorkstationName;
                // ServerId is used by GetOverallReportInfo to keep ECPs and plans with the same
                // name on different servers apart.
                report.ServerId = item.Value.ServerId;

                // POWER SAVE INSTALLED OR NOT

                report.bPowerSaveInstalled = true;

                // A workstation is left out when its first event comes on or after the window end.
                // It is also left out when its last event is Uninstalled and that event happened on
                // or before the window start. Such a report is never added to the list, so setting
                // bPowerSaveInstalled to false has no effect on the output.
                if (item.Value.FirstEventTime >= _ReportGenerationArgs.ToDate || 
                    (item.Value.LastEvent == (int)EPowerSaveEvent.Uninstalled && _ReportGenerationArgs.FromDate >= item.Value.LastEventTime))
                {
                    report.bPowerSaveInstalled = false;
                }
                else
                {
                    // Added before its remaining fields are set. The list holds the reference, so
                    // the assignments below still show up in the list.
                    listReportData.Add(report);
                    // ECP
                    report.ECPName = item.Value.EcpName;

                    // get power data
                    PowerData powerData = _RDBHandler.GetECPPowerData(report.ECPName, item.Value.ServerId);
                    
                    // Only one of the two names is filled: V2 writers and groupings read
                    // PolicyName and V1 ones read PowerPlanName.
                    if (CurrentVersion > 1)
                    {
                        report.PolicyName = item.Value.PolicyName;
                    }
                    else
                    {
                        report.PowerPlanName = item.Value.PowerPlanName;
                    }
					

					// Replaces the ToDate placeholder with the workstation's real first event.
					report.firstEventDateTime = item.Value.FirstEventTime;
                    WorkstationPowerValues data;
                    // A workstation with no summary records starts from fresh zero totals. That
                    // new object is not stored back into workstationTotals, so only this report
                    // sees it.
                    if (!workstationTotals.TryGetValue(item.Key, out data))
                        data = new WorkstationPowerValues();
                    // Version 1 extends once from the last event to the window end. The price
                    // comes from the workstation's CurrentPowerCost, which
                    // UpdateWksPowerValuesAsPerLastEvent sets itself.
                    if (CurrentVersion == 1)
                    {
                        UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                    }
                    else
                    {
                        // Policy id is looked up by name and server, since names are only unique
                        // per server.
                        int policyId = _RDBHandler.GetPolicyIdFromName(item.Value.PolicyName, item.Value.ServerId);

                        // More than one cost event means the price changes over the day. One event
                        // means a flat price, and none keeps the price from the ECP power data.
                        List<EnergyCostEvent> energyCostEvent = _RDBHandler.GetEnergyCostEvents(policyId);

                        if (energyCostEvent != null && energyCostEvent.Count > 1)
                        {
                            // Turns the cost events into a per-weekday table of time slots, each
                            // slot with its own price, for SplitCostEventTime.
                            WeekdaysCostTimeSlots weekdaysCostTimeSlots = ExtractCostTimeSlotsInfo.ExtractCostTimeSlotsInfoFromCostEvents(energyCostEvent);

                            List<DateTime> currEventTimeParts;

                            // The split runs up to DateTime.Now, or to the window end when that
                            // comes first.
                            SplitCurrentEventIntoPerDayEvents(item.Value.LastEventTime, report.timeWindowEnd < DateTime.Now ? report.timeWindowEnd : DateTime.Now, out currEventTimeParts);

                            // Example: last event Monday 18:00 and end Wednesday 10:00 give parts
                            // Tuesday 00:00, Wednesday 00:00 and Wednesday 10:00. Each part is cut
                            // further by price slot and counted from the current LastEventTime.
                            for (int i = 0; i < currEventTimeParts.Count; i++)
                            {
                                DateTime currEventTime = currEventTimeParts[i];

                                // The slots used are those of LastEventTime's weekday. Since
                                // LastEventTime moves forward after each piece, every day part is
                                // priced by its own day.
                                List<CostTimeSplit> costTimeSplit = SplitCostEventTime(currEventTime, item.Value.LastEventTime, weekdaysCostTimeSlots);

                                foreach (CostTimeSplit cost in costTimeSplit)
                                {
                                    // Changes the shared powerData object, so each piece is priced
                                    // at its own slot's cost.
                                    powerData.ElectrictyPriceMoneyUnitsPerKWh = cost.PowerCost;

                                    currEventTime = cost.EventTime;

                                    // Counts the time from LastEventTime to this piece's end at
                                    // the slot's price. Pieces ending before the window start add
                                    // nothing, because the call moves LastEventTime to the window
                                    // start and then finds it after the piece end.
                                    UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, currEventTime);

                                    // Moving LastEventTime to the piece end makes the next piece
                                    // start where this one stopped, so no time is counted twice.
                                    item.Value.LastEventTime = currEventTime;
                                }
                            }
                        }
                        else
                        {
                            // Policy doesn't have a cost change. It has a constant cost.
                            if (energyCostEvent != null && energyCostEvent.Count == 1)
                            {
                                // A single cost event is a flat price that replaces the ECP's
                                // price for the whole extension.
                                powerData.ElectrictyPriceMoneyUnitsPerKWh = energyCostEvent[0].Cost;
                            }

                            // Without cost changes, one extension covers LastEventTime up to the
                            // window end.
                            UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                        }
                    }

                    // UpdateWksPowerValuesAsPerLastEvent left only the last segment's values on
                    // the report. These lines replace them with the workstation's accumulated
                    // totals.
                    report.MonitorStandbyAndOff = data.MonitorStandbyTime;

                    report.PcStandby = data.ComputerStandbyTime;

                    report.PcOffAndHibernate = data.ComputerOff;

                    report.energySavedInKWHUnits = data.AccumulatedPowerSaved;

                    report.savingsInMoneyUnits = data.AccumulatedSavings;

                    report.energyConsumedInKWHUnits = data.AccumulatedPowerConsumed;

                    report.consumptionInMoneyUnits = data.AccumulatedConsumptions;

                    report.wksReportingServerName = item.Value.Servername;
                }

            }

            // Ranking, grouping and formatting all happen in FinishReport, which may reorder or
            // trim listReportData.
            return FinishReport(fileType, this._ReportGenerationArgs, listReportData);
        }


        /// <summary>
        /// Formats a caller-supplied list without touching the database. For top and bottom report
        /// types, FinishReport clears and refills the caller's list in place.
        /// </summary>
        public string GetExportedReport(ExportedFileType fileType, List<ReportData> allReportData)
        {
            return FinishReport(fileType, _ReportGenerationArgs, allReportData);
        }


        /// <summary>
        /// Returns savings per hour for the last 24 hours, keyed first by date at midnight and then
        /// by hour number. Stored summaries fill the table first, then each kept workstation adds
        /// its rate since its last event to every hour of the matching date.
        /// </summary>
        public Dictionary<DateTime, Dictionary<int, double>> GetLast24HoursSavings()
        {
            Dictionary<DateTime, Dictionary<int, double>> allDaySavings = new Dictionary<DateTime, Dictionary<int, double>>();
            // The window is taken from the clock, not from the report arguments. The arguments are
            // still used below for the install test and the extension period.
            DateTime toDate = DateTime.Now;
            DateTime fromDate = toDate.Subtract(new TimeSpan(1, 0, 0, 0));

            Dictionary<int, double> previousDaySavings = new Dictionary<int, double>();
            // At 14:30 the previous day gets keys 14 through 24, eleven in all. Hour 0 is never a
            // key.
            for (int i = fromDate.Hour; i <= 24; i++ )
                previousDaySavings.Add(i, 0);
            // Date strips the time, so the key is that day's midnight, which is the same form as
            // the dates GetHourlyWksSavingsSinceLastEvent returns.
            allDaySavings.Add(fromDate.Date, previousDaySavings);

            if (!allDaySavings.ContainsKey(toDate.Date))
            {
                Dictionary<int, double> currDaySavings = new Dictionary<int, double>();
                // At 14:30 the current day gets keys 14 down to 1, fourteen in all.
                for (int i = toDate.Hour; i > 0; i--)
                    currDaySavings.Add(i, 0);
                allDaySavings.Add(toDate.Date, currDaySavings);
            }

            // Fetch all workstations
            WorkstationReportGenerator workstationReportGenerator = new WorkstationReportGenerator();
            workstationReportGenerator.ReportGenerationArguments = _ReportGenerationArgs;

            // Only the workstation records are used below. The savings already stored in the
            // database are added by ProcessLast24HoursSavingsSummaries straight into
            // allDaySavings.
            Dictionary<int, PowerSaveWorkstationInfo> allWorkstations = _RDBHandler.GetInfoForAllWorkstations();

            workstationReportGenerator.SetWorkstationInfo(allWorkstations);

            //Summarize savings informations of all workstations
            _RDBHandler.ProcessLast24HoursSavingsSummaries(_ReportGenerationArgs, allDaySavings);

            Dictionary<int, WorkstationPowerValues> workstationTotals = workstationReportGenerator.WorkstationTotals;

            foreach (var item in allWorkstations)
            {
                // Power Save installed
                if (item.Value.FirstEventTime < _ReportGenerationArgs.ToDate &&
                    !(item.Value.LastEvent == (int)EPowerSaveEvent.Uninstalled && _ReportGenerationArgs.FromDate >= item.Value.LastEventTime))
                {
                    // Returns a per-hour savings rate per date. GetHourlyWksSavingsSinceLastEvent
                    // also moves this workstation's LastEventTime up to the window start when it
                    // was earlier.
                    Dictionary<DateTime, double> allHourSavings = GetHourlyWksSavingsSinceLastEvent(item.Value, _ReportGenerationArgs);

                    foreach (var hourSavings in allHourSavings)
                    {
                        // Dates outside the two seeded days are dropped.
                        if (allDaySavings.ContainsKey(hourSavings.Key))
                        {
                            // The keys are copied because setting a Dictionary value while
                            // enumerating its Keys makes the enumerator throw
                            // InvalidOperationException.
                            List<int> listKeys = new List<int>(allDaySavings[hourSavings.Key].Keys);

                            foreach (int key in listKeys)
                            {
                                // The same rate goes into every hour of that date. For example 0.5
                                // per hour on today's date raises each of today's hour keys by
                                // 0.5.
                                allDaySavings[hourSavings.Key][key] = allDaySavings[hourSavings.Key][key] + hourSavings.Value;
                            }
                        }
                    }
                }
            }
            return allDaySavings;
        }




        /// <summary>
        /// Returns savings per day for 30 days from FromDate. The table is seeded with zeros,
        /// stored summaries are added, then each kept workstation adds its per-day savings since
        /// its last event on dates already seeded.
        /// </summary>
        public Dictionary<DateTime, double> GetLast30DaysSavings()
        {
            // Fetch all workstations
            WorkstationReportGenerator workstationReportGenerator = new WorkstationReportGenerator();
            workstationReportGenerator.ReportGenerationArguments = _ReportGenerationArgs;

            Dictionary<int, PowerSaveWorkstationInfo> allWorkstations = _RDBHandler.GetInfoForAllWorkstations();

            workstationReportGenerator.SetWorkstationInfo(allWorkstations);

            Dictionary<DateTime, double> allDaySavings;
            // Keys are FromDate plus 0 to 29 days and keep FromDate's time of day.
            InitDaysSavingsToZero(out allDaySavings);

            // The handler adds stored daily savings into the seeded table before the
            // per-workstation extensions are added.
            _RDBHandler.ProcessLast30DaysSavingsSummaries(allDaySavings, _ReportGenerationArgs);

            Dictionary<int, WorkstationPowerValues> workstationTotals = workstationReportGenerator.WorkstationTotals;

            foreach (var item in allWorkstations)
            {
                // Power Save installed
                if (item.Value.FirstEventTime < _ReportGenerationArgs.ToDate &&
                    !(item.Value.LastEvent == (int)EPowerSaveEvent.Uninstalled && _ReportGenerationArgs.FromDate >= item.Value.LastEventTime))
                {
                    // The keys returned are the dates from GetTimeSpansPerDay, at midnight like
                    // the 30 seeded keys when FromDate is a midnight.
                    Dictionary<DateTime, double> allDaySavingsForAWorkstation = GetDailyWksSavingsSinceLastEvent(item.Value, _ReportGenerationArgs);

                    foreach (var daySavings in allDaySavingsForAWorkstation)
                    {
                        // Days the seed does not contain are skipped. When FromDate is not a
                        // midnight, the midnight keys from the extension never match.
                        if (allDaySavings.ContainsKey(daySavings.Key))
                        {
                            allDaySavings[daySavings.Key] = allDaySavings[daySavings.Key] + daySavings.Value;
                        }
                    }
                }
            }
            return allDaySavings;
        }

        /// <summary>
        /// Initialize savings to zero, for last 30 days
        /// </summary>
        /// <param name="daySavings"></param>
        private void InitDaysSavingsToZero(out Dictionary<DateTime, double> daySavings)
        {
            // Example: FromDate at midnight on the 1st gives keys for the 1st through the 30th,
            // all at midnight.
            DateTime StartDate = _ReportGenerationArgs.FromDate;
            daySavings = new Dictionary<DateTime, double>();
            for (int i = 0; i < 30; i++)
            {
                DateTime newDate = StartDate.AddDays(i);
                daySavings.Add(newDate, 0);
            }
        }

        /// <summary>
        /// Get savings from last event to start of day (for Last 30 days savings)
        /// </summary>
        /// <param name="powerSaveWorkstationInfo"></param>
        /// <param name="reportGenArgs"></param>
        /// <returns></returns>
        private Dictionary<DateTime, double> GetDailyWksSavingsSinceLastEvent(PowerSaveWorkstationInfo powerSaveWorkstationInfo, ReportGenerationArgs reportGenArgs)
        {
            // For every day get savings information
            Dictionary<DateTime, double> daySavings = new Dictionary<DateTime, double>();
            // Holds a money value, the savings, and starts at zero for the entry added at the
            // clamped start.
            double Consumption = 0;
            // A scratch report that exists only to feed time spans and power data to
            // SavingsCalculator; it is never added to any list.
            ReportData report = new ReportData();
            report.timeWindowStart = _ReportGenerationArgs.FromDate;
            report.timeWindowEnd = _ReportGenerationArgs.ToDate;
            report.ECPName = powerSaveWorkstationInfo.EcpName;
            // Wattages and price come from the workstation's ECP on its own server.
            PowerData powerData = _RDBHandler.GetECPPowerData(report.ECPName, powerSaveWorkstationInfo.ServerId);
            // When LastEventTime is clamped to the window start, a zero entry is added first at
            // that time. The first day's savings are added onto that key when it is a midnight.
            if (powerSaveWorkstationInfo.LastEventTime < report.timeWindowStart)
            {
                // Changes the caller's PowerSaveWorkstationInfo, the same object held in the
                // workstation dictionary, so later uses see the clamped time.
                powerSaveWorkstationInfo.LastEventTime = report.timeWindowStart;
                daySavings.Add(powerSaveWorkstationInfo.LastEventTime, Consumption);
            }

            // When the last event lies after the window end, only the entries added so far are
            // returned, possibly none.
            if (powerSaveWorkstationInfo.LastEventTime <= report.timeWindowEnd)
            {
                MonitorPowerMode previousState_Monitor = MonitorPowerMode.notPowerSaving;
                WorkstationPowerMode previousState_Pc = WorkstationPowerMode.notPowerSaving;
                // For RequestingHDPowerDown, and for any code not listed in the state mappings, both
                // states stay notPowerSaving, so no time is counted.
                if (powerSaveWorkstationInfo.LastEvent != (int)EPowerSaveEvent.RequestingHDPowerDown)
                {
                    // The state left by the last event is taken to last through every day slice,
                    // because no later event is known.
                    previousState_Monitor = GetMonitorStateFromAction(powerSaveWorkstationInfo.LastEvent);
                    previousState_Pc = GetPcStateFromAction(powerSaveWorkstationInfo.LastEvent);
                }

                TimeSpan timeSincePreviousLastEvent = TimeSpan.Zero;
                TimeSpan monitorTime = TimeSpan.Zero;
                TimeSpan pcStandbyTime = TimeSpan.Zero;
                TimeSpan pcOffHibernateTime = TimeSpan.Zero;

                Dictionary<DateTime, TimeSpan> daysProportionalSavedHours = null;
                // Day slices begin at LastEventTime and are cut at each midnight, keyed by date.
                // Example: from 10:00 on the 1st to 15:00 on the 3rd gives 14 h, 24 h and 5 h.
                if (GetTimeSpansPerDay(report.timeWindowEnd, powerSaveWorkstationInfo.LastEventTime, ref daysProportionalSavedHours))
                {
                    foreach (DateTime currDate in daysProportionalSavedHours.Keys)
                    {
                        // The Add helpers add onto their ref arguments, so these are reset for
                        // each day to keep each day's value separate.
                        monitorTime = TimeSpan.Zero;
                        pcStandbyTime = TimeSpan.Zero;
                        pcOffHibernateTime = TimeSpan.Zero;

                        timeSincePreviousLastEvent = daysProportionalSavedHours[currDate];
                        // In a full operation report only full monitor states add time, and in any
                        // other report type only audit states do.
                        AddMonitorTimeIfApplicable(previousState_Monitor, timeSincePreviousLastEvent, reportGenArgs.ReportType, ref monitorTime);

                        AddPcTimeIfApplicable(previousState_Pc, timeSincePreviousLastEvent, reportGenArgs.ReportType, ref pcStandbyTime, ref pcOffHibernateTime);

                        report.MonitorStandbyAndOff = monitorTime;
                        report.PcStandby = pcStandbyTime;
                        report.PcOffAndHibernate = pcOffHibernateTime;

                        // The ref consumption outputs are discarded; only the money savings are
                        // used.
                        SavingsCalculator savingsCalulator = new SavingsCalculator();
                        double monitorPowerConsumption = 0;
                        double pcPowerStandbyConsumption = 0;
                        double pcPowerOffConsumption = 0;
                        // Monitor savings are asked for in the standbyAndOff mode, matching the
                        // single monitor bucket filled above.
                        double monitorSavings = savingsCalulator.GetMonitorSavings(report, MonitorPowerMode.standbyAndOff, powerData, ref monitorPowerConsumption);
                        double pcSavingsStandby = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.standby, powerData, ref pcPowerStandbyConsumption);
                        double pcSavingsOff = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.off, powerData, ref pcPowerOffConsumption);


                        // Only "off" and "standby" options appear in the "Workstation / Pc" section
                        //  and for standby AND off mode the saving are different
                        double pcSavingsTotal = (pcSavingsStandby + pcSavingsOff);

                        // Total savings for this day slice: monitor savings plus PC standby and PC
                        // off savings.
                        report.savingsInMoneyUnits = monitorSavings + pcSavingsTotal;

                        Consumption = report.savingsInMoneyUnits;
                        if (daySavings.ContainsKey(currDate))
                        {
                            // The key already exists only when the clamped start at midnight was
                            // added above, so the first day's savings land on it.
                            daySavings[currDate] = daySavings[currDate] + Consumption;
                        }
                        else
                            daySavings.Add(currDate, Consumption);
                    }
                }
            }
            // Keys are the midnight dates of each slice, plus the clamped start when that was not
            // a midnight.
            return daySavings;
        }


        /// <summary>
        /// Gets wks savings per hour, from last event to start of hour
        /// </summary>
        /// <param name="powerSaveWorkstationInfo"></param>
        /// <param name="reportGenArgs"></param>
        /// <returns></returns>
        private Dictionary<DateTime, double> GetHourlyWksSavingsSinceLastEvent(PowerSaveWorkstationInfo powerSaveWorkstationInfo, ReportGenerationArgs reportGenArgs)
        {
            // For every day get savings information
            Dictionary<DateTime, double> hrSavings = new Dictionary<DateTime, double>();
            // Holds the slice's savings, which are turned into a per-hour rate below.
            double Consumption = 0;
            ReportData report = new ReportData();
            report.timeWindowStart = _ReportGenerationArgs.FromDate;
            report.timeWindowEnd = _ReportGenerationArgs.ToDate;
            report.ECPName = powerSaveWorkstationInfo.EcpName;
            PowerData powerData = _RDBHandler.GetECPPowerData(report.ECPName, powerSaveWorkstationInfo.ServerId);
            // Changes the shared workstation info in the same way as the daily variant.
            if (powerSaveWorkstationInfo.LastEventTime < report.timeWindowStart)
            {
                powerSaveWorkstationInfo.LastEventTime = report.timeWindowStart;
                // Unlike the daily variant, the zero entry is keyed by the date alone, matching
                // the date keys used below.
                hrSavings.Add(powerSaveWorkstationInfo.LastEventTime.Date, Consumption);
            }

            // When the last event lies after the window end, the returned dictionary holds at most
            // the zero entry.
            if (powerSaveWorkstationInfo.LastEventTime <= report.timeWindowEnd)
            {
                MonitorPowerMode previousState_Monitor = MonitorPowerMode.notPowerSaving;
                WorkstationPowerMode previousState_Pc = WorkstationPowerMode.notPowerSaving;
                if (powerSaveWorkstationInfo.LastEvent != (int)EPowerSaveEvent.RequestingHDPowerDown)
                {
                    previousState_Monitor = GetMonitorStateFromAction(powerSaveWorkstationInfo.LastEvent);
                    previousState_Pc = GetPcStateFromAction(powerSaveWorkstationInfo.LastEvent);
                }

                TimeSpan timeSincePreviousLastEvent = TimeSpan.Zero;
                TimeSpan monitorTime = TimeSpan.Zero;
                TimeSpan pcStandbyTime = TimeSpan.Zero;
                TimeSpan pcOffHibernateTime = TimeSpan.Zero;

                Dictionary<DateTime, TimeSpan> daysProportionalSavedHours = null;
                // Produces one slice, or two slices split at midnight, covering at most the 24
                // hours before the window end.
                if (GetTimeSpansHourly(report.timeWindowEnd, powerSaveWorkstationInfo.LastEventTime, ref daysProportionalSavedHours))
                {
                    foreach (DateTime currDate in daysProportionalSavedHours.Keys)
                    {
                        monitorTime = TimeSpan.Zero;
                        pcStandbyTime = TimeSpan.Zero;
                        pcOffHibernateTime = TimeSpan.Zero;

                        // Slice length is the time the state held in that part of the last 24
                        // hours.
                        timeSincePreviousLastEvent = daysProportionalSavedHours[currDate];
                        AddMonitorTimeIfApplicable(previousState_Monitor, timeSincePreviousLastEvent, reportGenArgs.ReportType, ref monitorTime);

                        AddPcTimeIfApplicable(previousState_Pc, timeSincePreviousLastEvent, reportGenArgs.ReportType, ref pcStandbyTime, ref pcOffHibernateTime);

                        report.MonitorStandbyAndOff = monitorTime;
                        report.PcStandby = pcStandbyTime;
                        report.PcOffAndHibernate = pcOffHibernateTime;

                        SavingsCalculator savingsCalulator = new SavingsCalculator();
                        double monitorPowerConsumption = 0;
                        double pcPowerStandbyConsumption = 0;
                        double pcPowerOffConsumption = 0;
                        double monitorSavings = savingsCalulator.GetMonitorSavings(report, MonitorPowerMode.standbyAndOff, powerData, ref monitorPowerConsumption);
                        double pcSavingsStandby = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.standby, powerData, ref pcPowerStandbyConsumption);
                        double pcSavingsOff = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.off, powerData, ref pcPowerOffConsumption);


                        // Only "off" and "standby" options appear in the "Workstation / Pc" section
                        //  and for standby AND off mode the saving are different
                        double pcSavingsTotal = (pcSavingsStandby + pcSavingsOff);

                        report.savingsInMoneyUnits = monitorSavings + pcSavingsTotal;

                        // Example: 3 money units of savings over a 6 h slice give a rate of 0.5
                        // per hour.
                        Consumption = report.savingsInMoneyUnits;

                        //To Add the hours without summing so that we can get the hourwise values in UI instead of day totals
                        Consumption /= daysProportionalSavedHours[currDate].TotalHours;
                        // Both slices are keyed by date, so when they fall on the same date their
                        // rates add up on one key.
                        if (hrSavings.ContainsKey(currDate.Date))
                        {
                            hrSavings[currDate.Date] = hrSavings[currDate.Date] + Consumption;
                        }
                        else
                            hrSavings.Add(currDate.Date, Consumption);
                    }
                }
            }
            // Keys are dates at midnight, matching the day keys in GetLast24HoursSavings.
            return hrSavings;
        }




        /// <summary>
        /// Builds the same per-workstation data as GetExportedReport but returns a DataSet. The
        /// list is kept in allReportData for GetReportData.
        /// </summary>
        public System.Data.DataSet GetReportAsDataSet()
        {
            DateTime firstEventTime = _ReportGenerationArgs.ToDate;

            // Replaced on every call, so GetReportData returns the latest run's list.
            allReportData = new List<ReportData>();

            // Fetch all workstations
            WorkstationReportGenerator workstationReportGenerator = new WorkstationReportGenerator();
            workstationReportGenerator.ReportGenerationArguments = _ReportGenerationArgs;

            Dictionary<int, float> cmcPowerCostMoneyUnitsPerKWh;
            // Cost Control Monitor: Change reporting for energy costs over time - even in non installed wks.
            if (_ReportGenerationArgs.ReportOnEventsBetween)
            {
                cmcPowerCostMoneyUnitsPerKWh = _RDBHandler.GetPowerCostInfo();
                workstationReportGenerator.SetPowerCostInfo(cmcPowerCostMoneyUnitsPerKWh);
            }
            
            Dictionary<int, PowerSaveWorkstationInfo> allWorkstations = _RDBHandler.GetInfoForAllWorkstations();

            workstationReportGenerator.SetWorkstationInfo(allWorkstations);

            // Summarize savings informations of all workstations
            _RDBHandler.ProcessSavingsSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessSavingsRecord);

            // Summarize consumption informations of all workstations
            _RDBHandler.ProcessConsumptionSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessConsumptionRecord);

            Dictionary<int, WorkstationPowerValues> workstationTotals = workstationReportGenerator.WorkstationTotals;

            foreach (var item in allWorkstations)
            {
                ReportData report = new ReportData();
                report.timeWindowStart = _ReportGenerationArgs.FromDate;
                report.timeWindowEnd = _ReportGenerationArgs.ToDate;
                report.firstEventDateTime = firstEventTime;

                // workstation 
                report.wksIpAddress = item.Value.IpAddress;
                report.wksMacAddress = item.Value.MacAddress;
                report.wksName = item.Value.WorkstationName;
                report.ServerId = item.Value.ServerId;

                // POWER SAVE INSTALLED OR NOT

                report.bPowerSaveInstalled = true;

                if (item.Value.FirstEventTime >= _ReportGenerationArgs.ToDate ||
                    (item.Value.LastEvent == (int)EPowerSaveEvent.Uninstalled && _ReportGenerationArgs.FromDate >= item.Value.LastEventTime))
                {
                    report.bPowerSaveInstalled = false;
                }
                else
                {
                    // Kept in allReportData. For top and bottom types FinishReportDataSet trims
                    // this same list, so GetReportData then returns the trimmed ranking.
                    allReportData.Add(report);
                    // ECP
                    report.ECPName = item.Value.EcpName;

                    // get power data
                    PowerData powerData = _RDBHandler.GetECPPowerData(report.ECPName, item.Value.ServerId);

                    // Same choice of plan or policy name as in GetExportedReport.
                    if (CurrentVersion > 1)
                    {
                        report.PolicyName = item.Value.PolicyName;
                    }
                    else
                    {
                        report.PowerPlanName = item.Value.PowerPlanName;
                    }                    

                    report.firstEventDateTime = item.Value.FirstEventTime;
                    WorkstationPowerValues data;
                    if (!workstationTotals.TryGetValue(item.Key, out data))
                        data = new WorkstationPowerValues();

                    // Same version 1, cost-slot and flat-price extension as in GetExportedReport,
                    // with the same changes to LastEventTime.
                    if (CurrentVersion == 1)
                    {
                        UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                    }
                    else
                    {
                        int policyId = _RDBHandler.GetPolicyIdFromName(item.Value.PolicyName, item.Value.ServerId);

                        List<EnergyCostEvent> energyCostEvent = _RDBHandler.GetEnergyCostEvents(policyId);

                        if (energyCostEvent != null && energyCostEvent.Count > 1)
                        {
                            WeekdaysCostTimeSlots weekdaysCostTimeSlots = ExtractCostTimeSlotsInfo.ExtractCostTimeSlotsInfoFromCostEvents(energyCostEvent);

                            List<DateTime> currEventTimeParts;

                            // The split runs up to DateTime.Now, or to the window end when that
                            // comes first.
                            SplitCurrentEventIntoPerDayEvents(item.Value.LastEventTime, report.timeWindowEnd < DateTime.Now ? report.timeWindowEnd : DateTime.Now, out currEventTimeParts);

                            for (int i = 0; i < currEventTimeParts.Count; i++)
                            {
                                DateTime currEventTime = currEventTimeParts[i];

                                List<CostTimeSplit> costTimeSplit = SplitCostEventTime(currEventTime, item.Value.LastEventTime, weekdaysCostTimeSlots);

                                foreach (CostTimeSplit cost in costTimeSplit)
                                {
                                    powerData.ElectrictyPriceMoneyUnitsPerKWh = cost.PowerCost;

                                    currEventTime = cost.EventTime;

                                    UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, currEventTime);

                                    item.Value.LastEventTime = currEventTime;
                                }
                            }
                        }
                        else
                        {
                            // Policy doesn't have a cost change. It has a constant cost.
                            if (energyCostEvent != null && energyCostEvent.Count == 1)
                            {
                                powerData.ElectrictyPriceMoneyUnitsPerKWh = energyCostEvent[0].Cost;
                            }

                            UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                        }
                    }

                    // Accumulated totals replace the last segment's values left on the report.
                    report.MonitorStandbyAndOff = data.MonitorStandbyTime;

                    report.PcStandby = data.ComputerStandbyTime;

                    report.PcOffAndHibernate = data.ComputerOff;

                    report.energySavedInKWHUnits = data.AccumulatedPowerSaved;

                    report.savingsInMoneyUnits = data.AccumulatedSavings;

                    report.energyConsumedInKWHUnits = data.AccumulatedPowerConsumed;

                    report.consumptionInMoneyUnits = data.AccumulatedConsumptions;

                    report.wksReportingServerName = item.Value.Servername;
                }

            }


            // The home page gets its own DataSet with summary figures and top and bottom lists,
            // whatever the custom report type.
            if (_ReportGenerationArgs.FromHomePage)
            {
                return FinishHomePageReportDataSet(this._ReportGenerationArgs, allReportData);
            }

            // All other callers get the full DataSet built by the V1 or V2 writer.
            return FinishReportDataSet(this._ReportGenerationArgs, allReportData);
        }




        /// <summary>
        /// Differs from GetReportAsDataSet only in the summary processing it asks the handler for
        /// and in the finish step, which builds just the summary table.
        /// </summary>
        public System.Data.DataSet GetTopBottomReportAsDataSet()
        {
            DateTime firstEventTime = _ReportGenerationArgs.ToDate;

            // Also stored in allReportData, so GetReportData returns this run's list afterwards.
            allReportData = new List<ReportData>();

            // Fetch all workstations
            WorkstationReportGenerator workstationReportGenerator = new WorkstationReportGenerator();
            workstationReportGenerator.ReportGenerationArguments = _ReportGenerationArgs;

            Dictionary<int, float> cmcPowerCostMoneyUnitsPerKWh;
            // Cost Control Monitor: Change reporting for energy costs over time - even in non installed wks.
            if (_ReportGenerationArgs.ReportOnEventsBetween)
            {
                cmcPowerCostMoneyUnitsPerKWh = _RDBHandler.GetPowerCostInfo();
                workstationReportGenerator.SetPowerCostInfo(cmcPowerCostMoneyUnitsPerKWh);
            }

            Dictionary<int, PowerSaveWorkstationInfo> allWorkstations = _RDBHandler.GetInfoForAllWorkstations();

            // The top/bottom variants of the summary processing and callbacks are used here
            // instead of the regular ones.
            workstationReportGenerator.SetWorkstationInfo(allWorkstations);

            // Summarize savings informations of all workstations
            _RDBHandler.ProcessTopBottomSavingsSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessTopBottomSavingsRecord);

            // Summarize consumption informations of all workstations
            _RDBHandler.ProcessTopBottomConsumptionSummaries(allWorkstations, _ReportGenerationArgs, workstationReportGenerator.ProcessTopBottomConsumptionRecord);

            // Totals collected by the top/bottom callbacks; the per-workstation extension below
            // adds to these.
            Dictionary<int, WorkstationPowerValues> workstationTotals = workstationReportGenerator.WorkstationTotals;

            foreach (var item in allWorkstations)
            {
                ReportData report = new ReportData();
                report.timeWindowStart = _ReportGenerationArgs.FromDate;
                report.timeWindowEnd = _ReportGenerationArgs.ToDate;
                report.firstEventDateTime = firstEventTime;

                // workstation 
                report.wksIpAddress = item.Value.IpAddress;
                report.wksMacAddress = item.Value.MacAddress;
                report.wksName = item.Value.WorkstationName;
                report.ServerId = item.Value.ServerId;

                // POWER SAVE INSTALLED OR NOT

                report.bPowerSaveInstalled = true;

                if (item.Value.FirstEventTime >= _ReportGenerationArgs.ToDate ||
                    (item.Value.LastEvent == (int)EPowerSaveEvent.Uninstalled && _ReportGenerationArgs.FromDate >= item.Value.LastEventTime))
                {
                    report.bPowerSaveInstalled = false;
                }
                else
                {
                    // Same inclusion rule as in the other report builders.
                    allReportData.Add(report);
                    // ECP
                    report.ECPName = item.Value.EcpName;

                    // get power data
                    PowerData powerData = _RDBHandler.GetECPPowerData(report.ECPName, item.Value.ServerId);

                    if (CurrentVersion > 1)
                    {
                        report.PolicyName = item.Value.PolicyName;
                    }
                    else
                    {
                        report.PowerPlanName = item.Value.PowerPlanName;
                    }

                    report.firstEventDateTime = item.Value.FirstEventTime;
                    WorkstationPowerValues data;
                    if (!workstationTotals.TryGetValue(item.Key, out data))
                        data = new WorkstationPowerValues();

                    // Extension follows the same version and cost-slot rules as in
                    // GetExportedReport.
                    if (CurrentVersion == 1)
                    {
                        UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                    }
                    else
                    {
                        int policyId = _RDBHandler.GetPolicyIdFromName(item.Value.PolicyName, item.Value.ServerId);

                        List<EnergyCostEvent> energyCostEvent = _RDBHandler.GetEnergyCostEvents(policyId);

                        if (energyCostEvent != null && energyCostEvent.Count > 1)
                        {
                            WeekdaysCostTimeSlots weekdaysCostTimeSlots = ExtractCostTimeSlotsInfo.ExtractCostTimeSlotsInfoFromCostEvents(energyCostEvent);

                            List<DateTime> currEventTimeParts;

                            // The split runs up to DateTime.Now, or to the window end when that
                            // comes first.
                            SplitCurrentEventIntoPerDayEvents(item.Value.LastEventTime, report.timeWindowEnd < DateTime.Now ? report.timeWindowEnd : DateTime.Now, out currEventTimeParts);

                            for (int i = 0; i < currEventTimeParts.Count; i++)
                            {
                                DateTime currEventTime = currEventTimeParts[i];

                                List<CostTimeSplit> costTimeSplit = SplitCostEventTime(currEventTime, item.Value.LastEventTime, weekdaysCostTimeSlots);

                                foreach (CostTimeSplit cost in costTimeSplit)
                                {
                                    powerData.ElectrictyPriceMoneyUnitsPerKWh = cost.PowerCost;

                                    currEventTime = cost.EventTime;

                                    UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, currEventTime);

                                    item.Value.LastEventTime = currEventTime;
                                }
                            }
                        }
                        else
                        {
                            // Policy doesn't have a cost change. It has a constant cost.
                            if (energyCostEvent != null && energyCostEvent.Count == 1)
                            {
                                powerData.ElectrictyPriceMoneyUnitsPerKWh = energyCostEvent[0].Cost;
                            }

                            UpdateWksPowerValuesAsPerLastEvent(item.Value, report, _ReportGenerationArgs, powerData, data, report.timeWindowEnd);
                        }
                    }

                    // Accumulated totals replace the last segment's values left on the report.
                    report.MonitorStandbyAndOff = data.MonitorStandbyTime;

                    report.PcStandby = data.ComputerStandbyTime;

                    report.PcOffAndHibernate = data.ComputerOff;

                    report.energySavedInKWHUnits = data.AccumulatedPowerSaved;

                    report.savingsInMoneyUnits = data.AccumulatedSavings;

                    report.energyConsumedInKWHUnits = data.AccumulatedPowerConsumed;

                    report.consumptionInMoneyUnits = data.AccumulatedConsumptions;

                    report.wksReportingServerName = item.Value.Servername;
                }
            }

            // The home page result does not depend on which summary processing ran.
            if (_ReportGenerationArgs.FromHomePage)
            {
                return FinishHomePageReportDataSet(this._ReportGenerationArgs, allReportData);
            }

            // Ranking is done again in the finish step, this time capped by NoOfWksReport.
            return FinishTopBottomReportDataSet(this._ReportGenerationArgs, allReportData);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Adds the time from the workstation's LastEventTime to endTime, counted in the state its
        /// last event left, to both the report and the accumulator data. Callers may call it
        /// several times for adjacent intervals, each time with a new endTime and price, after
        /// moving LastEventTime forward themselves.
        /// </summary>
        private void UpdateWksPowerValuesAsPerLastEvent(PowerSaveWorkstationInfo powerSaveWorkstationInfo, ReportData report, ReportGenerationArgs reportGenArgs, PowerData powerDataToUse, WorkstationPowerValues data, DateTime endTime)
        {
            // Time before the window is never counted. The clamp is written back to the shared
            // workstation info, so callers' later comparisons use the clamped value.
            if (powerSaveWorkstationInfo.LastEventTime < report.timeWindowStart)
            {
                powerSaveWorkstationInfo.LastEventTime = report.timeWindowStart;
            }

            // An interval that ends before LastEventTime adds nothing and leaves report and data
            // unchanged.
            if (powerSaveWorkstationInfo.LastEventTime <= endTime)
            {
                // Version 1 always prices at the workstation's CurrentPowerCost, overwriting
                // whatever the caller put into the shared powerDataToUse.
                if (CurrentVersion == 1)
                {
                    powerDataToUse.ElectrictyPriceMoneyUnitsPerKWh = powerSaveWorkstationInfo.CurrentPowerCost;
                }

                // Default states when the last event does not map to any power-saving state.
                MonitorPowerMode previousState_Monitor = MonitorPowerMode.notPowerSaving;
                WorkstationPowerMode previousState_Pc = WorkstationPowerMode.notPowerSaving;
                // RequestingHDPowerDown and any unmapped code leave both states at notPowerSaving, and
                // only the "full on" bucket can then grow.
                if (powerSaveWorkstationInfo.LastEvent != (int)EPowerSaveEvent.RequestingHDPowerDown)
                {
                    previousState_Monitor = GetMonitorStateFromAction(powerSaveWorkstationInfo.LastEvent);
                    previousState_Pc = GetPcStateFromAction(powerSaveWorkstationInfo.LastEvent);
                }

                TimeSpan timeSincePreviousLastEvent = TimeSpan.Zero;
                TimeSpan monitorTime = TimeSpan.Zero;
                TimeSpan pcStandbyTime = TimeSpan.Zero;
                TimeSpan pcOffHibernateTime = TimeSpan.Zero;
                TimeSpan pcFullOn = TimeSpan.Zero;
                TimeSpan pcPartialOnWithMonitorOff = TimeSpan.Zero;
                TimeSpan pcPartialOnWithPcStandby = TimeSpan.Zero;
                TimeSpan pcPartialOnWithPcHibernateOrOff = TimeSpan.Zero;
                // Only the Uninstalled event counts as uninstalled. For that state no on-time bucket is
                // filled in AddPcOnTimeIfApplicable.
                PowerSaveState psState = (powerSaveWorkstationInfo.LastEvent.Equals((int)EPowerSaveEvent.Uninstalled)) ?
                            PowerSaveState.uninstalled : PowerSaveState.installed;

                // Without a time filter this is one span covering the whole interval. With
                // ReportOnEventsBetween it is the parts that fall inside the daily time window on
                // selected weekdays.
                List<TimeSpan> timeSpanList = new List<TimeSpan>();
                if(GetTimeSpansToAddIfApplicable(reportGenArgs, endTime, powerSaveWorkstationInfo.LastEventTime, out timeSpanList))
                {
                    // Every span is counted in the same states, because the state comes from the
                    // last event only.
                    foreach (TimeSpan timeSpan in timeSpanList)
                    {
                        timeSincePreviousLastEvent = timeSpan;
                        // Monitor time is counted by report type: full states for full operation,
                        // audit states otherwise.
                        AddMonitorTimeIfApplicable(previousState_Monitor, timeSincePreviousLastEvent, reportGenArgs.ReportType,ref monitorTime);

                        // PC standby and PC off or hibernate buckets follow the same report-type
                        // rule.
                        AddPcTimeIfApplicable(previousState_Pc, timeSincePreviousLastEvent, reportGenArgs.ReportType,ref pcStandbyTime, ref pcOffHibernateTime);

                        // Sorts the span into one of four on-time buckets, whatever the report
                        // type.
                        AddPcOnTimeIfApplicable(previousState_Pc, previousState_Monitor, psState, timeSincePreviousLastEvent, ref pcFullOn, ref pcPartialOnWithMonitorOff, ref pcPartialOnWithPcStandby, ref pcPartialOnWithPcHibernateOrOff);

                    }

                    // These hold only this call's interval. Callers overwrite them with the
                    // accumulated totals afterwards.
                    report.MonitorStandbyAndOff = monitorTime;
                    report.PcStandby = pcStandbyTime;
                    report.PcOffAndHibernate = pcOffHibernateTime;
                    report.PcFullOn = pcFullOn;
                    report.PcPartialOnWithMonitorOff = pcPartialOnWithMonitorOff;
                    report.PcPartialOnWithPcStandby = pcPartialOnWithPcStandby;
                    report.PcPartialOnWithPcHibernateOrOff = pcPartialOnWithPcHibernateOrOff;

                    // Only the three saving times accumulate in data. The on-time buckets are kept
                    // on the report alone.
                    data.MonitorStandbyTime += monitorTime;
                    data.ComputerStandbyTime += pcStandbyTime;
                    data.ComputerOff += pcOffHibernateTime;

                    // Savings are computed from the report's times for this interval and the
                    // current price in powerDataToUse.
                    SavingsCalculator savingsCalulator = new SavingsCalculator();
                    double monitorPowerConsumption = 0;
                    double pcPowerStandbyConsumption = 0;
                    double pcPowerOffConsumption = 0;
                    double pcPowerConsumption = 0;
                    // Each call returns money savings and fills its ref argument with the matching
                    // energy in kWh.
                    double monitorSavings = savingsCalulator.GetMonitorSavings(report, MonitorPowerMode.standbyAndOff, powerDataToUse, ref monitorPowerConsumption);
                    double pcSavingsStandby = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.standby, powerDataToUse, ref pcPowerStandbyConsumption);
                    double pcSavingsOff = savingsCalulator.GetPcSavings(report, WorkstationPowerMode.off, powerDataToUse, ref pcPowerOffConsumption);

                    // Returns the money cost of consumption and fills pcPowerConsumption with the
                    // consumed kWh.
                    report.consumptionInMoneyUnits = savingsCalulator.GetPcConsumption(report, powerDataToUse, ref pcPowerConsumption);

                    // Only "off" and "standby" options appear in the "Workstation / Pc" section
                    //  and for standby AND off mode the saving are different
                    double pcSavingsTotal = (pcSavingsStandby + pcSavingsOff);

                    // Energy saved is the sum of the kWh outputs of the three savings calls.
                    report.energySavedInKWHUnits = monitorPowerConsumption + pcPowerStandbyConsumption + pcPowerOffConsumption;
                    report.savingsInMoneyUnits = monitorSavings + pcSavingsTotal;
                    report.energyConsumedInKWHUnits = pcPowerConsumption;

                    // The accumulator is the object from workstationTotals, or a fresh one, so
                    // every interval's figures add up across calls.
                    data.AccumulatedPowerConsumed += report.energyConsumedInKWHUnits;
                    data.AccumulatedConsumptions += report.consumptionInMoneyUnits;
                    data.AccumulatedPowerSaved += report.energySavedInKWHUnits;
                    data.AccumulatedSavings += report.savingsInMoneyUnits;
                }
            }
        }

        /// <summary>
        /// Puts one span into at most one of four buckets, checked in order: full on, partially on
        /// with monitor off, partially on with PC standby, partially on with PC hibernate or off.
        /// Example: AboutToStandby gives a full monitor state and full_standby, which skips the
        /// first two tests and lands in the standby bucket.
        /// </summary>
        private static void AddPcOnTimeIfApplicable(WorkstationPowerMode previousState_Pc, MonitorPowerMode previousState_Monitor, PowerSaveState previousState_Ps, TimeSpan timeSincePreviousAction, ref TimeSpan timeInPcFullOn, ref TimeSpan timeInPcPartialOnWithMonitorOff, ref TimeSpan timeInPcPartialOnWithPcStandby, ref TimeSpan timeInPcPartialOnWithPcHibernateOrOff)
        {
            // An uninstalled workstation adds no on-time at all.
            if (previousState_Ps == PowerSaveState.installed)
            {
                // Audit states count as full on, since in audit mode the machine stays on.
                if ((MonitorPowerMode.notPowerSaving == previousState_Monitor) || 
                    (MonitorPowerMode.audit_standbyAndOff == previousState_Monitor))
                {
                    if ((WorkstationPowerMode.notPowerSaving == previousState_Pc) || 
                        (WorkstationPowerMode.audit_standby == previousState_Pc) ||
                        (WorkstationPowerMode.audit_hibernate == previousState_Pc) ||
                        (WorkstationPowerMode.audit_off == previousState_Pc))
                    {
                        timeInPcFullOn = timeInPcFullOn + timeSincePreviousAction;
                        return;
                    }
                }

                // Monitor off while the PC is not saving power, as after a MonitorOff event.
                if ((MonitorPowerMode.full_standbyAndOff == previousState_Monitor) ||
                    (MonitorPowerMode.native_standbyAndOff == previousState_Monitor))
                {
                    if (WorkstationPowerMode.notPowerSaving == previousState_Pc)
                    {
                        timeInPcPartialOnWithMonitorOff = timeInPcPartialOnWithMonitorOff + timeSincePreviousAction;
                        return;
                    }
                }

                // Full and native standby share a bucket.
                if ((WorkstationPowerMode.full_standby == previousState_Pc) ||
                    (WorkstationPowerMode.native_standby == previousState_Pc))
                {
                    timeInPcPartialOnWithPcStandby = timeInPcPartialOnWithPcStandby + timeSincePreviousAction;
                    return;
                }

                // Hibernate and off, full or native, share a bucket.
                if ((WorkstationPowerMode.full_hibernate == previousState_Pc) ||
                    (WorkstationPowerMode.native_hibernate == previousState_Pc) ||
                    (WorkstationPowerMode.full_off == previousState_Pc) ||
                    (WorkstationPowerMode.native_off == previousState_Pc))
                {
                    timeInPcPartialOnWithPcHibernateOrOff = timeInPcPartialOnWithPcHibernateOrOff + timeSincePreviousAction;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds a span to PC standby or to the shared off-and-hibernate bucket. Full states count
        /// only in full operation reports and audit states only in other report types; native
        /// states never count here.
        /// </summary>
        private static void AddPcTimeIfApplicable(WorkstationPowerMode previousState_Pc, TimeSpan timeSincePreviousAction, PSReportType psReportType, ref TimeSpan timeInPcStandby, ref TimeSpan timeInPcOffAndHibernate)
        {
            // Any type other than fullOperation takes the audit branch.
            if (psReportType == PSReportType.fullOperation)
            {
                switch (previousState_Pc)
                {
                    case WorkstationPowerMode.full_standby:
                        timeInPcStandby = timeInPcStandby + timeSincePreviousAction;
                        break;
                    case WorkstationPowerMode.full_hibernate:
                        timeInPcOffAndHibernate = timeInPcOffAndHibernate + timeSincePreviousAction;
                        break;
                    case WorkstationPowerMode.full_off:
                        timeInPcOffAndHibernate = timeInPcOffAndHibernate + timeSincePreviousAction;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (previousState_Pc)
                {
                    case WorkstationPowerMode.audit_standby:
                        timeInPcStandby = timeInPcStandby + timeSincePreviousAction;
                        break;
                    case WorkstationPowerMode.audit_hibernate:
                        timeInPcOffAndHibernate = timeInPcOffAndHibernate + timeSincePreviousAction;
                        break;
                    case WorkstationPowerMode.audit_off:
                        timeInPcOffAndHibernate = timeInPcOffAndHibernate + timeSincePreviousAction;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Extracts and fills daysProportionalSavedHours
        /// </summary>
        /// <param name="currActionTime"></param>
        /// <param name="prevActionTime"></param>
        /// <param name="daysProportionalSavedHours"></param>
        /// <returns></returns>
        private bool GetTimeSpansPerHour(DateTime currActionTime, DateTime prevActionTime, Dictionary<DateTime, TimeSpan> daysProportionalSavedHours)
        {
            // Each slice starts at prevActionTime and runs to the next midnight, or to
            // currActionTime on the last day. prevActionTime then moves on by a whole day keeping
            // its time of day, and each slice is keyed by its start time.
            daysProportionalSavedHours = new Dictionary<DateTime, TimeSpan>();

            while (prevActionTime < currActionTime)
            {
                TimeSpan hours = new TimeSpan();

                if (!prevActionTime.Date.Equals(currActionTime.Date))
                {
                    DateTime temp = prevActionTime.Date.AddDays(1);
                    hours = temp - prevActionTime;
                }
                else
                {
                    hours = currActionTime - prevActionTime;
                }

                daysProportionalSavedHours.Add(prevActionTime, hours);
                prevActionTime = prevActionTime.AddDays(1);
            }

            // True when at least one slice was produced, that is when prevActionTime started
            // before currActionTime.
            return daysProportionalSavedHours.Count > 0;
        }

        /// <summary>
        /// Extracts and fills perDayTimeSpan
        /// </summary>
        /// <param name="currActionTime"></param>
        /// <param name="prevActionTime"></param>
        /// <param name="perDayTimeSpan"></param>
        /// <returns></returns>
        private bool GetTimeSpansPerDay(DateTime currActionTime, DateTime prevActionTime, ref Dictionary<DateTime, TimeSpan> perDayTimeSpan)
        {
            // The ref argument is replaced with a new dictionary, so any earlier content is
            // dropped.
            perDayTimeSpan = new Dictionary<DateTime, TimeSpan>();

            // No slice is made when prevActionTime is not before currActionTime, and the method
            // then returns false.
            while (prevActionTime < currActionTime)
            {
                TimeSpan hours = new TimeSpan();

                // Days before the last one run to the next midnight, and the last day runs to
                // currActionTime.
                if (!prevActionTime.Date.Equals(currActionTime.Date))
                {
                    DateTime temp = prevActionTime.Date.AddDays(1);
                    hours = temp - prevActionTime;
                }
                else
                {
                    hours = currActionTime - prevActionTime;
                }

                // Each slice is keyed by its date at midnight, and the next slice starts at the
                // next midnight.
                perDayTimeSpan.Add(prevActionTime.Date, hours);
                // Example: start at 22:00 on day 1 and end at 03:00 on day 3. The slices are 2 h,
                // 24 h and 3 h, keyed at midnight of each day.
                prevActionTime = prevActionTime.Date.AddDays(1);
            }

            // True when at least one day slice was produced.
            return perDayTimeSpan.Count > 0;
        }


        /// <summary>
        /// Extracts and fills hourlyTimeSpan
        /// </summary>
        /// <param name="currActionTime"></param>
        /// <param name="prevActionTime"></param>
        /// <param name="hourlyTimeSpan"></param>
        /// <returns></returns>
        private bool GetTimeSpansHourly(DateTime currActionTime, DateTime prevActionTime, ref Dictionary<DateTime, TimeSpan> hourlyTimeSpan)
        {
            // Builds at most two slices covering the part of the interval inside the 24 hours
            // before currActionTime, split at midnight.
            hourlyTimeSpan = new Dictionary<DateTime, TimeSpan>();

            // The start of the 24-hour period before currActionTime.
            DateTime prvHr = currActionTime.Subtract(new TimeSpan(1, 0, 0, 0));
            // Steps prevActionTime forward in whole days while it is still before prvHr. A start
            // three and a half days earlier ends up half a day before prvHr.
            for (DateTime currDate = prevActionTime; currDate < prvHr; currDate = currDate.AddDays(1))
                prevActionTime = currDate;

            TimeSpan hours = new TimeSpan();
            hours = prvHr - prevActionTime;
            // A start before prvHr is moved later, to prvHr. A start inside the last day is kept.
            if (hours > TimeSpan.Zero)
                prevActionTime = prevActionTime.Add(hours);

            // Example: end 14:30 on the 5th and a start moved to 14:30 on the 4th give 9.5 h keyed
            // at 14:30 on the 4th and 14.5 h keyed at 14:30 on the 5th.
            if (!prevActionTime.Date.Equals(currActionTime.Date))
            {
                DateTime temp = prevActionTime.Date.AddDays(1);
                hours = temp - prevActionTime;
                // The first slice is keyed by its start time.
                hourlyTimeSpan.Add(prevActionTime, hours);
                hours = currActionTime - temp;
                // The second slice runs from midnight to the end and is keyed by the end time.
                hourlyTimeSpan.Add(currActionTime, hours);
            }
            else
            {
                // Same-day case: one slice. When start equals end, the slice has zero length.
                hours = currActionTime - prevActionTime;
                hourlyTimeSpan.Add(prevActionTime, hours);
            }


            // Both branches add a slice, so the result is true whenever this line is reached.
            return hourlyTimeSpan.Count > 0;
        }


        /// <summary>
        /// Returns the parts of [prevActionTime, currActionTime] to count. Without
        /// ReportOnEventsBetween that is the whole interval; otherwise it is, for each selected
        /// weekday, the overlap with that day's StartTime to EndTime window.
        /// </summary>
        private bool GetTimeSpansToAddIfApplicable(ReportGenerationArgs reportGenArgs, DateTime currActionTime, DateTime prevActionTime, out List<TimeSpan> timesToAdd)
        {
            timesToAdd = new List<TimeSpan>();

            // Unfiltered reports count the whole interval as one span.
            if (!reportGenArgs.ReportOnEventsBetween)
            {
                timesToAdd.Add(currActionTime - prevActionTime);
            }
            else
            {
                // Starts at midnight of the day before the interval begins, whose window may run
                // past midnight into it, and walks one day at a time up to and including
                // currActionTime's day.
                for (DateTime timeIter = new DateTime(prevActionTime.Year, prevActionTime.Month, prevActionTime.Day, 0, 0, 0).AddDays(-1);
                    timeIter <= currActionTime;
                    timeIter = timeIter.AddDays(1))
                {
                    // The weekday is checked by Contains with its number as text, Sunday being 0
                    // and Saturday 6.
                    if (reportGenArgs.ReportWeekDays.Contains(((int)timeIter.DayOfWeek).ToString()))
                    {
                        DateTime timeIterEndDate;
                        // A start later than the end, compared by hours and then minutes, is an
                        // overnight window that ends on the next day.
                        if ((reportGenArgs.StartTime.Hours > reportGenArgs.EndTime.Hours) ||
                            ((reportGenArgs.StartTime.Hours == reportGenArgs.EndTime.Hours) && (reportGenArgs.StartTime.Minutes > reportGenArgs.EndTime.Minutes)))
                        {
                            timeIterEndDate = new DateTime(timeIter.Year, timeIter.Month, timeIter.Day, reportGenArgs.EndTime.Hours, reportGenArgs.EndTime.Minutes, 0);
                            timeIterEndDate = timeIterEndDate.AddDays(1);
                            // Example: 22:00 to 06:00 on a selected Friday with Saturday not
                            // selected gives Friday 22:00 to midnight.
                            if (!reportGenArgs.ReportWeekDays.Contains(((int)timeIterEndDate.DayOfWeek).ToString()))
                            {
                                timeIterEndDate = new DateTime(timeIter.Year, timeIter.Month, timeIter.Day, 0,0,0);
                                timeIterEndDate = timeIterEndDate.AddDays(1);
                            }
                        }
                        else
                        {
                            // Same-day window. Equal start and end times give an empty window, so
                            // nothing is counted.
                            timeIterEndDate = new DateTime(timeIter.Year, timeIter.Month, timeIter.Day, reportGenArgs.EndTime.Hours, reportGenArgs.EndTime.Minutes, 0);
                        }

                        // Seconds are dropped from both window edges.
                        DateTime timeIterStartDate = new DateTime(timeIter.Year, timeIter.Month, timeIter.Day, reportGenArgs.StartTime.Hours, reportGenArgs.StartTime.Minutes, 0);

                        // The interval starts inside the window and is counted to its own end or
                        // to the window end, whichever comes first.
                        if ((prevActionTime >= timeIterStartDate) && (prevActionTime < timeIterEndDate))
                        {
                            if (currActionTime <= timeIterEndDate)
                            {
                                timesToAdd.Add(currActionTime - prevActionTime);
                            }
                            else
                            {
                                timesToAdd.Add(timeIterEndDate - prevActionTime);
                            }
                        }
                        else if (prevActionTime < timeIterStartDate)
                        {
                            // Example: window 08:00 to 18:00, interval from Monday 07:00 to
                            // Tuesday 10:00 gives 10 h on Monday and 2 h on Tuesday.
                            if ((currActionTime >= timeIterStartDate) && (currActionTime < timeIterEndDate))
                            {
                                timesToAdd.Add(currActionTime - timeIterStartDate);
                            }
                            else if (currActionTime >= timeIterEndDate)
                            {
                                // The interval covers this day's whole window.
                                timesToAdd.Add(timeIterEndDate - timeIterStartDate);
                            }
                        }
                    }
                }
            }

            // False when no part of the interval falls inside any selected window.
            return timesToAdd.Count > 0;
        }

        /// <summary>
        /// Sets the install state from an event. An unknown state always becomes installed,
        /// whatever the event. PowerSaveStarted sets installed and Uninstalled sets uninstalled.
        /// </summary>
        private void UpdatePsStateFromActionIfApplicable(int EventCode, ref PowerSaveState psSate)
        {
            // Any event on an unknown state yields installed, including Uninstalled.
            if (psSate == PowerSaveState.unknown)
            {
                psSate = PowerSaveState.installed;
                return;
            }

            // Codes other than PowerSaveStarted and Uninstalled leave an installed or uninstalled
            // state as it was.
            if (EventCode.Equals((int)EPowerSaveEvent.PowerSaveStarted))
            {
                psSate = PowerSaveState.installed;
                return;
            }

            if (EventCode.Equals((int)EPowerSaveEvent.Uninstalled))
            {
                psSate = PowerSaveState.uninstalled;
                return;
            }
        }

        /// <summary>
        /// Maps an event code to the PC power state it leaves behind. Codes not listed map to
        /// notPowerSaving. ConsoleShutdownWks matches full_off first, so its audit_off branch is never
        /// reached.
        /// </summary>
        private WorkstationPowerMode GetPcStateFromAction(int EventCode)
        {
            // Default for every code that no branch below matches, including MonitorOff.
            WorkstationPowerMode pcState = WorkstationPowerMode.notPowerSaving;

            if (EventCode == (int)EPowerSaveEvent.AboutToStandby)
            {
                pcState = WorkstationPowerMode.full_standby;
            }
            else if (EventCode == (int)EPowerSaveEvent.AboutToHibernate)
            {
                pcState = WorkstationPowerMode.full_hibernate;
            }
            else if ((EventCode == (int)EPowerSaveEvent.AboutToShutdown) || (EventCode == (int)ECoreConsoleEvent.Shutdown) || (EventCode == (int)EPowerSaveEvent.ConsoleShutdownWks))
            {
                // Three shutdown codes, two of them from the console, share full_off.
                pcState = WorkstationPowerMode.full_off;
            }
            else if (EventCode == (int)EPowerSaveEvent.Audit_Standby)
            {
                pcState = WorkstationPowerMode.audit_standby;
            }
            else if (EventCode == (int)EPowerSaveEvent.Audit_Hibernate)
            {
                pcState = WorkstationPowerMode.audit_hibernate;
            }
            else if ((EventCode == (int)EPowerSaveEvent.Audit_Shutdown) || (EventCode == (int)EPowerSaveEvent.ConsoleShutdownWks))
            {
                pcState = WorkstationPowerMode.audit_off;
            }
            else if (EventCode == (int)EPowerSaveEvent.Native_Standby)
            {
                pcState = WorkstationPowerMode.native_standby;
            }
            else if (EventCode == (int)EPowerSaveEvent.Native_Hibernate)
            {
                pcState = WorkstationPowerMode.native_hibernate;
            }
            else if ((EventCode == (int)EPowerSaveEvent.Native_Shutdown) || (EventCode == (int)ECoreConsoleEvent.SystemShutdown))
            {
                // The console's SystemShutdown maps to native_off, like Native_Shutdown.
                pcState = WorkstationPowerMode.native_off;
            }

            // Codes from EPowerSaveEvent and ECoreConsoleEvent are compared as plain ints in one
            // chain, so the first matching branch decides for any value the two enums share.
            return pcState;
        }

        /// <summary>
        /// Maps an event code to the monitor state it leaves behind. Every PC-state code also sets
        /// the matching monitor state, and codes not listed map to notPowerSaving. ConsoleShutdownWks
        /// matches full first.
        /// </summary>
        private MonitorPowerMode GetMonitorStateFromAction(int EventCode)
        {
            // Default for codes that do not affect the monitor.
            MonitorPowerMode monitorState = MonitorPowerMode.notPowerSaving;

            // Every full PC sleep or shutdown code also counts as monitor off, so monitor time
            // grows along with PC standby or off time.
            if ((EventCode == (int)EPowerSaveEvent.MonitorOff) || (EventCode == (int)EPowerSaveEvent.AboutToStandby) || (EventCode == (int)EPowerSaveEvent.AboutToHibernate) || (EventCode == (int)EPowerSaveEvent.AboutToShutdown) || (EventCode == (int)ECoreConsoleEvent.Shutdown) || (EventCode == (int)EPowerSaveEvent.ConsoleShutdownWks))
            {
                monitorState = MonitorPowerMode.full_standbyAndOff;
            }
            else if ((EventCode == (int)EPowerSaveEvent.Audit_MonitorOff) || (EventCode == (int)EPowerSaveEvent.Audit_Standby) || (EventCode == (int)EPowerSaveEvent.Audit_Hibernate) || (EventCode == (int)EPowerSaveEvent.Audit_Shutdown) || (EventCode == (int)EPowerSaveEvent.ConsoleShutdownWks))
            {
                monitorState = MonitorPowerMode.audit_standbyAndOff;
            }
            else if ((EventCode == (int)EPowerSaveEvent.Native_MonitorOff) || (EventCode == (int)EPowerSaveEvent.Native_Standby) || (EventCode == (int)EPowerSaveEvent.Native_Hibernate) || (EventCode == (int)EPowerSaveEvent.Native_Shutdown) || (EventCode == (int)ECoreConsoleEvent.SystemShutdown))
            {
                monitorState = MonitorPowerMode.native_standbyAndOff;
            }

            return monitorState;
        }
        /// <summary>
        /// Adds the span to the monitor bucket only when the monitor state matches the report type;
        /// native monitor states never add time here.
        /// </summary>
        private static void AddMonitorTimeIfApplicable(MonitorPowerMode previousState_Monitor, TimeSpan timeSincePreviousAction, PSReportType psReportType, ref TimeSpan timeInMonitorStandby)
        {
            // A full operation report counts full states, and every other type counts audit
            // states.
            if (psReportType == PSReportType.fullOperation)
            {
                if (MonitorPowerMode.full_standbyAndOff == previousState_Monitor)
                {
                    timeInMonitorStandby = timeInMonitorStandby + timeSincePreviousAction;
                }
            }
            else
            {
                if (MonitorPowerMode.audit_standbyAndOff == previousState_Monitor)
                {
                    timeInMonitorStandby = timeInMonitorStandby + timeSincePreviousAction;
                }
            }
        }
        /// <summary>
        /// SortedList is sorted by savings in ascending order
        /// </summary>
        /// <param name="listReportData"></param>
        /// <returns></returns>
        private SortedList<double, List<ReportData>> GetSortedReportDataListBysavings(List<ReportData> listReportData)
        {
            // Keys are exact double savings values in ascending order. Reports with equal savings
            // share one list in input order.
            SortedList<double, List<ReportData>> reportDataList = new SortedList<double, List<ReportData>>();
            foreach (ReportData reportData in listReportData)
            {
                // Example: savings 3.0, 5.0, 3.0 give keys 3.0 and 5.0, with the first and third
                // reports in the list for 3.0.
                if (reportDataList.ContainsKey(reportData.savingsInMoneyUnits))
                {
                    reportDataList[reportData.savingsInMoneyUnits].Add(reportData);
                }
                else
                {
                    List<ReportData> list = new List<ReportData>();
                    list.Add(reportData);

                    reportDataList.Add(reportData.savingsInMoneyUnits, list);
                }
            }

            return reportDataList;
        }

        /// <summary>
        /// Turns report XML into semicolon-separated text: a header row from the first wks element,
        /// one row per wks element, then one summary row. FinishReport later swaps the semicolons
        /// for commas or tabs.
        /// </summary>
        private string GetReportAsText(string XmlReport, PSCustomReportType ePSCustomReportType, PSReportType reportType)
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            xmldoc.XmlResolver = null;
            MemoryStream ms= new MemoryStream(); 
            // XML that fails to parse gives an empty string.
            try
            {
                xmldoc.LoadXml(XmlReport);
            }
            catch (Exception )
            {
                return ("");
            }
            
           
            StringBuilder csvReport = new StringBuilder();
            // Selects every wks element anywhere in the document.
            XmlNodeList workstations = xmldoc.SelectNodes("descendant-or-self::wks");
            int count = 0;
            // Only the first wks element is used for the header, so every row is assumed to have
            // the same child elements in the same order.
            foreach (XmlNode wks in workstations)
            {
                if (count > 0)
                {
                    break;
                }
                XmlNodeList wksNodes = wks.ChildNodes;
                foreach (XmlNode wksproperty in wksNodes)
                {
                    // Elements with more than one child are the days-and-hours elements from
                    // WriteDaysHoursTags; only their days value becomes a column. A text element
                    // has one child and an empty element has none, so both take the plain path.
                    if (wksproperty.ChildNodes.Count > 1) //For Monitor off,PC Standby and PC Off.
                    {
                        foreach (XmlNode innerWksProperty in wksproperty.ChildNodes)
                        {
                            //select only "days" tag
                            try
                            {
                                if (innerWksProperty.LocalName == ("days"))
                                {
                                    // Elements with several children other than the three named
                                    // here get an empty header field.
                                    string name = "";
                                    if (wksproperty.Name.Equals("monitorOff", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        name = "Monitor Standby(days)";
                                    }
                                    else if (wksproperty.Name.Equals("pcStandby", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        name = "Computer Standby(days)";
                                    }
                                    else if (wksproperty.Name.Equals("pcOff", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        name = "Computer Off(days)";
                                    }

                                    csvReport.Append(name + ";");
                                    
                                }
                            }
                            catch (Exception ex)
                            {
                                csvReport.Append(ex.Message);
                            }
                        }
                        continue;
                    }
                    string outerTag = wksproperty.Name;
                    // The dynamic column header names the grouping: ECP, policy or power plan by
                    // schema version, or workstation group for any other type.
                    if (outerTag.Equals("dynamicColumn", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (ePSCustomReportType == PSCustomReportType.customECP) //For ECP
                        {
                            outerTag = "Consumption Profile";
                        }
                        else if (ePSCustomReportType == PSCustomReportType.customPowerPlan) //For Power Plan
                        {
                            if (this.CurrentVersion > 1)
                            {
                                outerTag = "Policy";
                            }
                            else
                            {
                                outerTag = "Power Plan";
                            }
                        }
                        else //for Groups
                        {
                            outerTag = "Workstation Group";
                        }
                    }
                    // The name element holds the workstation name.
                    if (outerTag.Equals("name", StringComparison.CurrentCultureIgnoreCase))
                    {
                        outerTag = "Workstation Name";
                    }

                    // These tag names are replaced by readable headers; any other tag, such as
                    // index, is used as written.
                    if (outerTag.Equals("reportingServerName", StringComparison.CurrentCultureIgnoreCase))
                    {
                        csvReport.Append("Server Name;");
                    }
                    else if (outerTag.Equals("savingsInKWH", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Audit and other report types show potential savings instead of realised
                        // ones.
                        if (reportType == PSReportType.fullOperation)
                        {
                            csvReport.Append("Energy Saved(kWh);");
                        }
                        else
                        {
                            csvReport.Append("Potential Energy Savings(kWh);");
                        }
                    }
                    else if (outerTag.Equals("consumptionInKWH", StringComparison.CurrentCultureIgnoreCase))
                    {
                        csvReport.Append("Energy Consumed(kWh);");
                    }
                    else if (outerTag.Equals("Savings", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A new handler is created just to read the currency symbol for this
                        // header.
                        ReportingDatabaseHandler rdbh = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);
                        String currencySymbol = rdbh.GetCurrencySymbol();
                        string symbol = "";
                        if (reportType == PSReportType.fullOperation)
                        {
                            symbol = "Savings" + "(" + currencySymbol + ")" + ";";
                            csvReport.Append(symbol);
                        }
                        else
                        {
                            symbol = "Potential Savings" + "(" + currencySymbol + ")" + ";";
                            csvReport.Append(symbol);
                        }
                    }
                    else
                    {
                        // Tag names such as IPAddress and MACAddress pass through unchanged.
                        csvReport.Append(outerTag + ";");
                    }
                }
                // The header ends with CR LF, and the extra LF below leaves a blank line before
                // the data rows.
                csvReport.Append("\r\n");
                count++;
            }
            csvReport.Append("\n");
            // Data rows walk the same child lists as the header, so values line up with header
            // fields.
            workstations = xmldoc.SelectNodes("descendant-or-self::wks");
            foreach (XmlNode wks in workstations)
            {
                XmlNodeList wksNodes = wks.ChildNodes;
                foreach (XmlNode wksproperty in wksNodes)
                {
                    // Only the days value is written for days-and-hours elements, matching the
                    // header.
                    if (wksproperty.ChildNodes.Count > 1) //For Monitor off,PC Standby and PC Off.
                    {
                        foreach (XmlNode innerWksProperty in wksproperty.ChildNodes)
                        {
                            //select only "days" tag
                            try
                            {
                                if (innerWksProperty.LocalName == ("days"))
                                {
                                    csvReport.Append(innerWksProperty.InnerText + ";");
                                } 
                            }
                            catch (Exception ex)
                            {
                                csvReport.Append(ex.Message);
                            }
                        }
                        continue;
                    }
                    // Values are written as formatted in the XML, so currency values carry their
                    // symbol and group separators.
                    csvReport.Append(wksproperty.InnerText + ";");
                  
                }
                csvReport.Append("\r\n");
            }
            // Four empty fields open the summary row, so its label starts in the fifth column.
            csvReport.Append(";;;;");
            // Only the first summary element is used. Its label, energy saved, energy consumed and
            // savings total fill four fields.
            workstations = xmldoc.SelectNodes("descendant-or-self::summary");
            foreach (XmlNode wks in workstations)
            {
                csvReport.Append(wks["label"].InnerText + ";");
                csvReport.Append(wks["Energy"].InnerText + ";");
                csvReport.Append(wks["EnergyConsumed"].InnerText + ";");
                csvReport.Append(wks["price"].InnerText + ";");
                csvReport.Append("\r\n");
                break;
            }
           
            // The built text is written into the MemoryStream and read back below as the result.
            try
            {
                StreamWriter sw = new StreamWriter(ms);
                sw.Write(csvReport);
                sw.Flush();
            }
            catch (Exception )
            {
                return("");
            }
            string outXML="";
            // The stream is rewound after writing so ReadToEnd starts at the beginning.
            ms.Seek(0, SeekOrigin.Begin);
            using (StreamReader reader = new StreamReader(ms))
            {
                outXML = reader.ReadToEnd();
            }
            return outXML;
        }

        /// <summary>
        /// Converts a system activity report: each eventColumns element becomes a header row and
        /// each eventInfo element a data row, one field per child element's text.
        /// </summary>
        private string GetSAReportAsText(string XmlReport)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            MemoryStream ms = new MemoryStream();
            try
            {
                xmldoc.LoadXml(XmlReport);
            }
            catch (Exception)
            {
                return ("");
            }


            StringBuilder csvReport = new StringBuilder();
            // Header rows come first, then a blank line, then the data rows.
            XmlNodeList workstations = xmldoc.SelectNodes("descendant-or-self::eventColumns");

            foreach (XmlNode wks in workstations)
            {
                XmlNodeList wksNodes = wks.ChildNodes;
                foreach (XmlNode wksproperty in wksNodes)
                {
                    csvReport.Append(wksproperty.InnerText + ";");
                }
                csvReport.Append("\r\n");
            }
            csvReport.Append("\n");
            workstations = xmldoc.SelectNodes("descendant-or-self::eventInfo");
            foreach (XmlNode wks in workstations)
            {
                XmlNodeList wksNodes = wks.ChildNodes;
                foreach (XmlNode wksproperty in wksNodes)
                {
                    csvReport.Append(wksproperty.InnerText + ";");
                }
                csvReport.Append("\r\n");
            }
            // Same write-and-read-back as in GetReportAsText.
            try
            {
                StreamWriter sw = new StreamWriter(ms);
                sw.Write(csvReport);
                sw.Flush();
            }
            catch (Exception)
            {
                return ("");
            }
            string outXML = "";
            ms.Seek(0, SeekOrigin.Begin);
            using (StreamReader reader = new StreamReader(ms))
            {
                outXML = reader.ReadToEnd();
            }
            return outXML;
        }

        

        #endregion

        #region public functions
        /// <summary>
        /// Ranks top or bottom savers when asked, groups the list into ECP and plan or policy
        /// totals, writes the report XML for the schema version, then returns it as HTML, XML, CSV
        /// or text. The list passed in is changed in place for top and bottom types.
        /// </summary>
        public string FinishReport(ExportedFileType fileType, ReportGenerationArgs reportGenArgs, List<ReportData> listReportData)
        {
            //sort if the report is a custom report
            OverallReportInfo reportInfo = new OverallReportInfo();

            reportInfo.reportName = reportGenArgs.ReportName;
            reportInfo.creationDateTime = DateTime.Now;

            reportInfo.timeWindowStart = reportGenArgs.FromDate;
            reportInfo.timeWindowEnd = reportGenArgs.ToDate;

            // Top savers: keys are walked from the highest savings down, adding whole tie groups
            // until at least 25 reports are collected.
            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
            {
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                // The caller's list is emptied and refilled in ranked order.
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = keyList.Count - 1; i >= 0; i--)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    // The list is cut to exactly 25 even inside a tie group. Example: groups of
                    // 20, 3 and 4 reach 27, and the last two are removed.
                    if (workstationsCount >= 25)
                    {
                        listReportData.RemoveRange(25, (listReportData.Count - 25));
                        break;
                    }
                }
            }
            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
            {
                // Bottom savers: the same as above, walking keys from the lowest savings up. With
                // fewer than 25 reports, all are kept in order.
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = 0; i < keyList.Count; i++)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    if (workstationsCount >= 25)
                    {
                        listReportData.RemoveRange(25, (listReportData.Count - 25));
                        break;
                    }
                }
            }

            // Fills the ECP and plan or policy groups and replaces reportInfo.Reports with the
            // items of this list.
            GetOverallReportInfo(listReportData, ref reportInfo);


            // The fixed text is written into the XML document as its comment.
            reportInfo.commentToGoInXml = "comment";


            MemoryStream memoryStreamForReportXml = null;
            
            int version = CurrentVersion;
            // Version 1 writes power plan data; every other version writes policy data.
            if (version == 1)
            {
                memoryStreamForReportXml =CreateReportXml_V1(reportInfo, reportGenArgs);
            }
            else 
            {
                memoryStreamForReportXml =  CreateReportXml_V2(reportInfo, reportGenArgs);
            }


            string reportAsXmlStreamReader = "";

            // Sending empty output
            if (memoryStreamForReportXml.Length < 0)
            {
                return reportAsXmlStreamReader;
            }

            // HTML goes through XSLT. An empty stream, from a writer that failed before writing
            // anything, gives an empty string.
            if (fileType == ExportedFileType.Html)
            {
                string htmlReport = "";
                if (memoryStreamForReportXml.Length > 0)
                {
                    // The XSLT path is stored on the arguments object, which is the shared one
                    // when called from GetExportedReport.
                    reportGenArgs.XsltFile = GetReportXsltFilePathFromReportType(reportGenArgs.ReportType);
                    // GenerateReportFile reads the XML stream through a using block, which closes
                    // it.
                    htmlReport = GenerateReportFile(memoryStreamForReportXml, reportGenArgs.XsltFile);


                }
                // stream is closed after parsing .
                return htmlReport;
            }

            // The writer left the position at the end, so the stream is rewound before reading.
            memoryStreamForReportXml.Seek(0, SeekOrigin.Begin);
            
            // reading from streams
            using (StreamReader sr = new StreamReader(memoryStreamForReportXml))
            {
                reportAsXmlStreamReader = sr.ReadToEnd();
            }

            // XML export returns the document as written.
            if (fileType == ExportedFileType.Xml)
            {
                return reportAsXmlStreamReader;
            }
            // An empty document skips the conversion and falls through to the final return.
            if (fileType == ExportedFileType.Csv && !String.IsNullOrEmpty(reportAsXmlStreamReader))
            {
               string xmltoconvert;
               // System activity reports have their own layout and converter.
               if (reportGenArgs.ReportType == PSReportType.systemActivity)
               {
                   xmltoconvert = GetSAReportAsText(reportAsXmlStreamReader);
               }
               else
               {
                   xmltoconvert = GetReportAsText(reportAsXmlStreamReader,reportGenArgs.PSCustomReportType,reportGenArgs.ReportType);
                   
               }
               // Where the culture groups thousands with commas, those between digits are dropped
               // first. Other commas are turned into dots so that numbers and currency written
               // with a comma decimal do not add columns. The ';' separators then become commas.
               if (CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator == ",")
                   xmltoconvert = Regex.Replace(xmltoconvert, @"(?<=\d),(?=\d{3})", "");
               // Example: "1,234.50" becomes "1234.50" through the regex, and a comma decimal
               // "12,5" becomes "12.5". Every other comma, including one inside a name, also
               // becomes a dot.
               string Csv=xmltoconvert.Replace(',', '.');
               Csv=Csv.Replace(';',',');
                return Csv;
            }
            // Text export uses the same conversion with tabs as separators.
            if (fileType == ExportedFileType.Text && !String.IsNullOrEmpty(reportAsXmlStreamReader))
            {
                string xmltoconvert;
                if (reportGenArgs.ReportType == PSReportType.systemActivity)
                {
                    xmltoconvert = GetSAReportAsText(reportAsXmlStreamReader);
                }
                else
                {
                    xmltoconvert = GetReportAsText(reportAsXmlStreamReader, reportGenArgs.PSCustomReportType, reportGenArgs.ReportType);
                }
                string Report = xmltoconvert.Replace(';', '\t');
                return Report;
            }


            // Reached for any other file type, and for CSV or text when the XML string is empty.
            return reportAsXmlStreamReader;
        }



        /// <summary>
        /// Same ranking as FinishReport, but the cap comes from NoOfWksReport, then the V1 or V2
        /// DataSet is built. A cap of 0 empties the list, since the first group already meets it.
        /// </summary>
        public DataSet FinishReportDataSet(ReportGenerationArgs reportGenArgs, List<ReportData> listReportData)
        {
            //sort if the report is a custom report
            OverallReportInfo reportInfo = new OverallReportInfo();

            reportInfo.reportName = reportGenArgs.ReportName;
            reportInfo.creationDateTime = DateTime.Now;

            reportInfo.timeWindowStart = reportGenArgs.FromDate;
            reportInfo.timeWindowEnd = reportGenArgs.ToDate;

            // The caller's list, which is allReportData from GetReportAsDataSet, is cleared and
            // refilled here.
            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
            {
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = keyList.Count - 1; i >= 0; i--)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    // The list is cut to exactly NoOfWksReport, even inside a tie group.
                    if (workstationsCount >= reportGenArgs.NoOfWksReport)
                    {
                        listReportData.RemoveRange(reportGenArgs.NoOfWksReport, (listReportData.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            }
            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
            {
                // Bottom savers are taken from the lowest savings up.
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = 0; i < keyList.Count; i++)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    if (workstationsCount >= reportGenArgs.NoOfWksReport)
                    {
                        listReportData.RemoveRange(reportGenArgs.NoOfWksReport, (listReportData.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            }

            // Groups the trimmed list, so ECP and plan totals cover only the ranked reports.
            GetOverallReportInfo(listReportData, ref reportInfo);


            reportInfo.commentToGoInXml = "comment";


            DataSet dataSet = null;

            int version = CurrentVersion;
            // Version 1 builds plan-based tables; any other version builds policy-based ones.
            if (version == 1)
            {
                dataSet= CreateDataSet_V1(reportInfo, reportGenArgs);
            }
            else
            {
                dataSet = CreateDataSet_V2(reportInfo, reportGenArgs);
            }

            return dataSet;
        }

        /// <summary>
        /// Same ranking and grouping as FinishReportDataSet, but the DataSet holds only the summary
        /// table.
        /// </summary>
        public DataSet FinishTopBottomReportDataSet(ReportGenerationArgs reportGenArgs, List<ReportData> listReportData)
        {
            //sort if the report is a custom report
            OverallReportInfo reportInfo = new OverallReportInfo();

            reportInfo.reportName = reportGenArgs.ReportName;
            reportInfo.creationDateTime = DateTime.Now;

            reportInfo.timeWindowStart = reportGenArgs.FromDate;
            reportInfo.timeWindowEnd = reportGenArgs.ToDate;

            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
            {
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = keyList.Count - 1; i >= 0; i--)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    if (workstationsCount >= reportGenArgs.NoOfWksReport)
                    {
                        listReportData.RemoveRange(reportGenArgs.NoOfWksReport, (listReportData.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            }
            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
            {
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(listReportData);
                listReportData.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                for (int i = 0; i < keyList.Count; i++)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    listReportData.AddRange(list);
                    workstationsCount += list.Count;
                    if (workstationsCount >= reportGenArgs.NoOfWksReport)
                    {
                        listReportData.RemoveRange(reportGenArgs.NoOfWksReport, (listReportData.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            }

            GetOverallReportInfo(listReportData, ref reportInfo);


            reportInfo.commentToGoInXml = "comment";


            // Only the summary figures of the ranked list end up in the DataSet.
            DataSet dataSet = CreateTopBottomDataSet(reportInfo, reportGenArgs);

            return dataSet;
        }

        /// <summary>
        /// Builds three groupings: one for all reports, one for the highest savers and one for the
        /// lowest savers, each ranked list capped at NoOfWksReport. Copies are ranked, so the
        /// caller's list stays in its original order.
        /// </summary>
        public DataSet FinishHomePageReportDataSet(ReportGenerationArgs reportGenArgs, List<ReportData> listReportData)
        {
            //sort if the report is a custom report
            OverallReportInfo reportInfo = new OverallReportInfo();

            reportInfo.reportName = reportGenArgs.ReportName;
            reportInfo.creationDateTime = DateTime.Now;

            reportInfo.timeWindowStart = reportGenArgs.FromDate;
            reportInfo.timeWindowEnd = reportGenArgs.ToDate;


            #region Top5
            OverallReportInfo top5reportInfo = new OverallReportInfo();

            top5reportInfo.reportName = reportGenArgs.ReportName;
            top5reportInfo.creationDateTime = DateTime.Now;

            top5reportInfo.timeWindowStart = reportGenArgs.FromDate;
            top5reportInfo.timeWindowEnd = reportGenArgs.ToDate;


            // Ranks a copy, so clearing it leaves listReportData untouched.
            List<ReportData> top5repDataList = new List<ReportData>(listReportData);
            
                SortedList<double, List<ReportData>> sortedreportData = GetSortedReportDataListBysavings(top5repDataList);
                top5repDataList.Clear();
                IList<double> keyList = sortedreportData.Keys;
                int workstationsCount = 0;
                // Highest savings first, adding whole tie groups until the cap is met, then
                // cutting to the cap.
                for (int i = keyList.Count - 1; i >= 0; i--)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData.TryGetValue(keyList[i], out list);
                    top5repDataList.AddRange(list);
                    workstationsCount += list.Count;
                    if (workstationsCount >= reportGenArgs.NoOfWksReport)
                    {
                        top5repDataList.RemoveRange(reportGenArgs.NoOfWksReport, (top5repDataList.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            

            this.GetOverallReportInfo(top5repDataList, ref top5reportInfo);

            #endregion

            #region Bottom5

            OverallReportInfo bottom5reportInfo = new OverallReportInfo();

            bottom5reportInfo.reportName = reportGenArgs.ReportName;
            bottom5reportInfo.creationDateTime = DateTime.Now;

            bottom5reportInfo.timeWindowStart = reportGenArgs.FromDate;
            bottom5reportInfo.timeWindowEnd = reportGenArgs.ToDate;


            // A second independent copy for the bottom list.
            List<ReportData> bottom5repDataList = new List<ReportData>(listReportData);
           
                SortedList<double, List<ReportData>> sortedreportData2 = GetSortedReportDataListBysavings(bottom5repDataList);
                bottom5repDataList.Clear();
                IList<double> keyList2 = sortedreportData2.Keys;
                int workstationsCount2 = 0;
                // Lowest savings first, with the same cap rule.
                for (int i = 0; i < keyList2.Count; i++)
                {
                    List<ReportData> list = new List<ReportData>();
                    sortedreportData2.TryGetValue(keyList2[i], out list);
                    bottom5repDataList.AddRange(list);
                    workstationsCount2 += list.Count;
                    if (workstationsCount2 >= reportGenArgs.NoOfWksReport)
                    {
                        bottom5repDataList.RemoveRange(reportGenArgs.NoOfWksReport, (bottom5repDataList.Count - reportGenArgs.NoOfWksReport));
                        break;
                    }
                }
            

            this.GetOverallReportInfo(bottom5repDataList, ref bottom5reportInfo);

            #endregion



            // Summary figures come from all reports, not from the ranked lists.
            GetOverallReportInfo(listReportData, ref reportInfo);


            reportInfo.commentToGoInXml = "comment";


            // Each of the three infos has been grouped before the DataSet is built.
            DataSet dataSet = CreateHomePageDataSet(reportInfo, top5reportInfo, bottom5reportInfo, reportGenArgs);

            return dataSet;
        }

        /// <summary>
        /// Maps the report type to an XSLT file in the web application's xslt folder. It needs a
        /// current HTTP request, because the path is resolved through HttpContext.Current.
        /// </summary>
        public string GetReportXsltFilePathFromReportType(PSReportType reportType)
        {
            string xsltFileName = "";
            // Only auditOnly gets its own stylesheet; every other type uses the full operation
            // one.
            if (reportType == PSReportType.auditOnly)
            {
                xsltFileName = "AuditOnlyReport.xslt";
            }
            else
            {
                xsltFileName = "FullOperationReport.xslt";
            }
            return HttpContext.Current.Server.MapPath("xslt/" + xsltFileName);
        }

        #endregion
        // once generated Xml   report is processed to HTML through the XSLT.
        private string GenerateReportFile(Stream xmlReport, string reportXsltFullFilePath)
        {
            // generate a html file with the report..
            MemoryStream htmlMemoryStream = ParseXmlToHtml(xmlReport, reportXsltFullFilePath);

            // The XML stream is read to its end and the text discarded; the using block then
            // closes that stream.
            xmlReport.Seek(0, SeekOrigin.Begin);

            using (StreamReader sr = new StreamReader(xmlReport)){   sr.ReadToEnd();}

            // ParseXmlToHtml leaves the HTML stream at its end, so it is rewound before reading.
            htmlMemoryStream.Seek(0, SeekOrigin.Begin);

            // read report into the stream.
            string htmlBody;
            // The returned string is the whole transform output.
            using (StreamReader sr2 = new StreamReader(htmlMemoryStream)){htmlBody = sr2.ReadToEnd();}
            return htmlBody;
        }

        #region create craxDataSet

        /// <summary>
        /// Builds the home page DataSet: one summary row for all reports, plus the top and bottom
        /// saver lists when detailed output is wanted.
        /// </summary>
        private DataSet CreateHomePageDataSet(OverallReportInfo reportInfo, OverallReportInfo top5reportInfo, OverallReportInfo bottom5reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Sets the thread's formatting culture to the UI culture, so currency and number
            // formats below follow it. The change stays on the thread after the method returns.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

            List<ReportData> listReportData = reportInfo.Reports;

            DataSet oDataset = new DataSet("Report");
            try
            {
                // Five summary values, the total savings as currency and four equivalents with one
                // decimal.
                DataTable tableSummary = oDataset.Tables.Add("reportSummary");
                tableSummary.Columns.Add("TotalSavings");
                tableSummary.Columns.Add("CO2EquivalentOfEnergySaved");
                tableSummary.Columns.Add("PlantingEquivalentOfEnergySaved");
                tableSummary.Columns.Add("OilOfBarrelsEquivalentOfEnergySaved");
                tableSummary.Columns.Add("CarsOffTheRoadEquivalentOfEnergySaved"); 

                tableSummary.Rows.Add(new object[]
                {
                     reportInfo.GetTotalSavings.ToString("C"),
                     reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1")
                });

                // top powersavers report
                listReportData = top5reportInfo.Reports;
                // Each ranked table is added only when its list has entries and a detailed report
                // is asked for, so callers must check that the table exists.
                if (listReportData.Count > 0 && reportGenArgs.IncludeDetailedReport)
                {


                    // Despite the name, the table holds up to NoOfWksReport rows.
                    DataTable wkstable = oDataset.Tables.Add("Top5Savings");
                    wkstable.Columns.Add("wksName");
                    wkstable.Columns.Add("PotentialSavings");

                    for (int iterator = 0; iterator < listReportData.Count; iterator++)
                    {
                        ReportData data = listReportData[iterator];

                        wkstable.Rows.Add(new object[]
                            {
                                data.wksName,
                                data.savingsInMoneyUnits.ToString("C"),
                            });
                    }



                }



                // Bottom 5 report.
                listReportData = bottom5reportInfo.Reports;
                if (listReportData.Count > 0 && reportGenArgs.IncludeDetailedReport)
                {
                    DataTable bwkstable = oDataset.Tables.Add("Bottom5Savings");
                    bwkstable.Columns.Add("wksName");
                    bwkstable.Columns.Add("PotentialSavings");

                    for (int iterator = 0; iterator < listReportData.Count; iterator++)
                    {
                        ReportData data = listReportData[iterator];

                        bwkstable.Rows.Add(new object[]
                            {

                                data.wksName,
                                data.savingsInMoneyUnits.ToString("C"),
                            });
                    }


                }

            }
            catch (Exception ex)
            {
                // Any exception is traced and the partly built DataSet is still returned.
                Trace.Write("CreateHomePageDataSet got an exception :" + ex.Message);
            }

            return oDataset;
        }


        /// <summary>
        /// Builds the version 1 DataSet: a summary table, an ECP or power plan table for those
        /// custom types, and a detailed workstation table with a totals row when asked for.
        /// </summary>
        private DataSet CreateDataSet_V1(OverallReportInfo reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            string title = "";

            List<ReportData> listReportData = reportInfo.Reports;

            double totalSavings = 0;
            double totalEnergySaved = 0;
            double totalEnergyConsumed = 0;

            DataSet oDataset = new DataSet("Report");
            try
            {
                // ----------------
                // set the title of the report based on the type of customs report.


                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
                {
                    // The title depends on the custom type and on whether the report shows
                    // realised or potential savings.
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Top 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Top 25 Potential Energy Savers :";
                    }

                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Bottom 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Bottom 25 Potential Energy Savers :";
                    }
                }
                else
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Full Operation Report:";
                    }
                    else
                    {
                        title = "Audit Mode Report:";
                    }
                }


                // ----------------


                DataTable tableSummary = oDataset.Tables.Add("reportSummary");
                // Column order must match the order of values in the row added below.
                tableSummary.Columns.Add("Title");
                tableSummary.Columns.Add("StartDate");
                tableSummary.Columns.Add("StartDateTime");
                tableSummary.Columns.Add("EndDate");
                tableSummary.Columns.Add("TimespanAndWeekdays");
                tableSummary.Columns.Add("EndDateTime");
                tableSummary.Columns.Add("CreationDateTime");
                tableSummary.Columns.Add("NumberOfWorkstations");
                tableSummary.Columns.Add("TotalSavings");
                tableSummary.Columns.Add("AverageSavings");
                tableSummary.Columns.Add("MedianSavings");
                tableSummary.Columns.Add("TotalCostOfEnergyConsumed");
                tableSummary.Columns.Add("TotalEnergySaved");
                tableSummary.Columns.Add("TotalEnergyConsumed");
                tableSummary.Columns.Add("TotalProjectedAnnualSavings");
                tableSummary.Columns.Add("CO2EquivalentOfEnergySaved");
                tableSummary.Columns.Add("PlantingEquivalentOfEnergySaved");
                tableSummary.Columns.Add("OilOfBarrelsEquivalentOfEnergySaved");
                tableSummary.Columns.Add("CarsOffTheRoadEquivalentOfEnergySaved");



                string timespanAndWeekdays = "";
                // The filter text is shown only when reporting is limited to time windows.
                if (reportGenArgs.ReportOnEventsBetween)
                {
                     timespanAndWeekdays = reportGenArgs.ReportTimespanAndWeekdays;
                }

                // Dates use the short date format and the custom long format with time; money
                // values use the current culture's currency format.
                tableSummary.Rows.Add(new object[]
                {
                     title,
                     reportInfo.timeWindowStart.ToShortDateString(),
                     GetCustomDateTimeString(reportInfo.timeWindowStart),
                     reportInfo.timeWindowEnd.ToShortDateString(),
                     timespanAndWeekdays,
                     GetCustomDateTimeString(reportInfo.timeWindowEnd),
                     GetCustomDateTimeString(reportInfo.creationDateTime),
                     listReportData.Count.ToString(),
                     reportInfo.GetTotalSavings.ToString("C"),
                     reportInfo.GetAverageSavings.ToString("C"),
                     reportInfo.GetMedianSavings.ToString("C"),
                     reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"),
                     reportInfo.GetTotalEnergySaved.ToString("F2"),
                     reportInfo.GetTotalEnergyConsumed.ToString("F2"),
                     reportInfo.GetProjectedAnnualSavings().ToString("C"),
                     reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1")
                });

                // ----------------
                // ecps
                if (listReportData.Count > 0)
                {
                    // Group tables are added only when there is at least one report.
                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                    {
                        //ECPs
                        List<string> sortedKeys = new List<string>();

                        // Keys have the form "serverId_name", so the sort orders by server id as
                        // text, then by name.
                        foreach (string key in reportInfo.ECPReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        // The ECP table shows wattages, the price in hundredths of a money unit,
                        // the workstation count and totals.
                        DataTable table = oDataset.Tables.Add("energyConsumptionProfiles");
                        table.Columns.Add("Name");
                        table.Columns.Add("MonitorOn");
                        table.Columns.Add("MonitorStandby");
                        table.Columns.Add("PCOn");
                        table.Columns.Add("PCStandby");
                        table.Columns.Add("EnergyCost");
                        table.Columns.Add("WorkstationCount");
                        table.Columns.Add("EnergySaved");
                        table.Columns.Add("Savings");

                        int totalWksCount = 0; double totalEnergySavedEcp = 0; double totalSavingsEcp = 0;
                        foreach (string key in sortedKeys)
                        {
                            ECPReportData data;
                            data = reportInfo.ECPReports[key];

                            // Values are stored as strings, so the table carries formatted text,
                            // not numbers.
                            table.Rows.Add(new object[]
                                {
                                    data.ECPName,
                                    data.MonitorOn.ToString(),
                                    data.MonitorStandby.ToString(),
                                    data.PcOn.ToString(),
                                    data.PcStandby.ToString(),
                                    data.EnergyCost.ToString(),
                                    data.wksCount.ToString(),
                                    data.totalEnergySaved.ToString("F2"),
                                    data.totalSavings.ToString("C")
                                });
                            // The totals row uses the report-wide total savings instead of the sum
                            // collected here.
                            totalWksCount += data.wksCount; totalEnergySavedEcp += data.totalEnergySaved; totalSavingsEcp += data.totalSavings;

                        }

                        //Adding Total
                        table.Rows.Add(new object[]
                                {
                                    "",
                                    "",
                                    "",
                                    "",
                                    "",
                                    "Total",
                                    totalWksCount,
                                    totalEnergySavedEcp.ToString("F2"),
                                    reportInfo.GetTotalSavings.ToString("C")
                                });
                    }

                    // One row per power plan with its count, average savings, consumption, energy
                    // saved and savings.
                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customPowerPlan)
                    {
                        //Power Plans
                        List<string> sortedKeys = new List<string>();

                        foreach (string key in reportInfo.PowerPlanReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        DataTable powerPlanTable = oDataset.Tables.Add("customPowerPlans");
                        powerPlanTable.Columns.Add("Name");
                        powerPlanTable.Columns.Add("WorkstationCount");
                        powerPlanTable.Columns.Add("PotentialAvgSavings");
                        powerPlanTable.Columns.Add("EnergyConsumed");
                        powerPlanTable.Columns.Add("PotentialEnergySavings");
                        powerPlanTable.Columns.Add("PotentialSavings");

                        int totWksCount = 0;
                        double totAvgSavings = 0;
                        double totEnergyConsumed = 0;
                        double totEnergySaved = 0;
                        double toSavings = 0;
                        foreach (string key in sortedKeys)
                        {
                            PowerPlanData plandata;
                            plandata = reportInfo.PowerPlanReports[key];

                            // Average savings per workstation. Each group holds at least one
                            // workstation, since groups are created with a count of 1.
                            powerPlanTable.Rows.Add(new object[]
                                {
                                   plandata.PowerPlanName,
                                    plandata.wksCount.ToString(),
                                    (plandata.totalSavings/plandata.wksCount).ToString("C"),
                                    plandata.totalEnergyConsumed.ToString("F2"),
                                    plandata.totalEnergySaved.ToString("F2"),
                                    plandata.totalSavings.ToString("C")
                                });
                            // Group totals summed for the totals row.
                            totWksCount += plandata.wksCount; totEnergyConsumed += plandata.totalEnergyConsumed;
                            totEnergySaved += plandata.totalEnergySaved; toSavings += plandata.totalSavings;

                        }
                        // The totals row average is total savings divided by all workstations.
                        // Example: 30 over 12 gives 2.5.
                        totAvgSavings += toSavings / totWksCount;
                        //Adding Total
                        powerPlanTable.Rows.Add(new object[]
                                {
                                    "Total",
                                    totWksCount,
                                    totAvgSavings.ToString("C"),
                                    reportInfo.GetTotalEnergyConsumed.ToString("F2"),
                                    totEnergySaved.ToString("F2"),
                                    reportInfo.GetTotalSavings.ToString("C")

                                });


                    }

                    // The detailed table has optional name, IP and MAC columns, and each row must
                    // add the same optional values in the same order.
                    if (reportGenArgs.IncludeDetailedReport)
                    {



                        DataTable wkstable = oDataset.Tables.Add("IncludeDetailedReport");
                        wkstable.Columns.Add("SrNo");
                        if (reportGenArgs.IncludeWksName)
                        {
                            wkstable.Columns.Add("wksName");
                        }
                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            wkstable.Columns.Add("IPAddress");
                        }
                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            wkstable.Columns.Add("MACAddress");
                        }
                        // This column holds the ECP name, the group name or the power plan name,
                        // by report type.
                        wkstable.Columns.Add("PowerPlan");
                        wkstable.Columns.Add("ServerName");
                        wkstable.Columns.Add("MonitorStandby");
                        wkstable.Columns.Add("ComputerStandby");
                        wkstable.Columns.Add("ComputerOff");
                        wkstable.Columns.Add("PotentialEnergySavings");
                        wkstable.Columns.Add("EnergyConsumed");
                        wkstable.Columns.Add("PotentialSavings");

                        // srNo keeps the previous row's formatted savings and srNoIter its rank,
                        // to spot ties in top and bottom lists.
                        string srNo = "-1";
                        int srNoIter = 0;
                        for (int iterator = 0; iterator < listReportData.Count; iterator++)
                        {
                            ReportData data = listReportData[iterator];
                            string ipAddress = "";
                            string macAddress = "";
                            string staticColumn = "";
                            // Empty IP addresses are shown as 0.0.0.0.
                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                ipAddress = data.wksIpAddress;
                                if (string.IsNullOrEmpty(ipAddress))
                                {
                                    ipAddress = "0.0.0.0";
                                }
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                macAddress = data.wksMacAddress;
                            }

                            // Chooses the value for the grouping column by report type.
                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                            {
                                staticColumn = data.ECPName;
                            }
                            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                            {
                                staticColumn = data.CustomGroupName;
                            }
                            else
                            {
                                staticColumn = data.PowerPlanName;
                            }
                            List<object> row = new List<object>();
                            // Ranked lists get rank labels, with ties compared by formatted
                            // currency text. Example: $5.00, $3.00, $3.00, $1.00 give "1", "T2",
                            // "T2", "4".
                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                            reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                            {

                                int srNoIterNext = iterator + 1;

                                // Same formatted savings as the row before: repeat that row's tie
                                // label.
                                if (srNo.Equals(data.savingsInMoneyUnits.ToString("C")))
                                {
                                    row.Add("T" + srNoIter.ToString());
                                }
                                else
                                {
                                    // The next row has the same formatted savings, so this row
                                    // opens a tie run.
                                    if ((srNoIterNext < listReportData.Count) && (data.savingsInMoneyUnits.ToString("C").Equals(listReportData[srNoIterNext].savingsInMoneyUnits.ToString("C"))))
                                    {
                                        row.Add("T" + srNoIterNext.ToString());
                                    }
                                    else
                                    {
                                        row.Add(srNoIterNext.ToString());
                                    }
                                    // A tie run keeps the rank of its first row, and the next
                                    // distinct value takes its own position.
                                    srNoIter = srNoIterNext;
                                    srNo = data.savingsInMoneyUnits.ToString("C");
                                }
                            }
                            else
                            {
                                // Other report types number rows by position as plain integers.
                                row.Add((iterator + 1));
                            }

                            if (reportGenArgs.IncludeWksName)
                            {
                                row.Add(data.wksName);
                            }

                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                row.Add(ipAddress);
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                row.Add(macAddress);
                            }

                            row.Add(staticColumn);
                            row.Add(data.wksReportingServerName);
                            // Times are shown as days with one decimal. Example: 36 h gives "1.5".
                            row.Add(data.MonitorStandbyAndOff.TotalDays.ToString("F1"));
                            row.Add(data.PcStandby.TotalDays.ToString("F1"));
                            row.Add(data.PcOffAndHibernate.TotalDays.ToString("F1"));
                            row.Add(data.energySavedInKWHUnits.ToString("F2"));
                            row.Add(data.energyConsumedInKWHUnits.ToString("F2"));
                            row.Add(data.savingsInMoneyUnits.ToString("C"));





                            // Row values follow the column order set up above.
                            wkstable.Rows.Add(row.ToArray());

                            totalSavings += data.savingsInMoneyUnits;
                            // Energy is rounded to two decimals before summing, so the total
                            // matches the shown cells. Parse uses the same culture as ToString,
                            // set at the top of the method.
                            totalEnergySaved += double.Parse(data.energySavedInKWHUnits.ToString("F2"));

                            totalEnergyConsumed += data.energyConsumedInKWHUnits;


                        }

                        // The totals row puts blanks under the rank, optional, grouping, server,
                        // monitor and standby columns, and "Total" under ComputerOff.
                        List<object> footer = new List<object>();
                        footer.Add("");

                        if (reportGenArgs.IncludeWksName)
                        {
                            footer.Add("");
                        }
                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            footer.Add("");
                        }
                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            footer.Add("");
                        }

                        footer.Add("");
                        footer.Add("");
                        footer.Add("");
                        footer.Add("");
                        // The three totals follow under energy saved, energy consumed and savings.
                        footer.Add("Total");
                        footer.Add(totalEnergySaved.ToString("F2"));
                        footer.Add(totalEnergyConsumed.ToString("F2"));
                        footer.Add(totalSavings.ToString("C"));

                        wkstable.Rows.Add(footer.ToArray());



                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception is traced and whatever was built so far is returned.
                Trace.Write("CreateDataSet got an exception :" + ex.Message);
            }

            return oDataset;
        }

        /// <summary>
        /// Version 2 DataSet, like CreateDataSet_V1 except that the ECP table has no price column
        /// and policies take the place of power plans.
        /// </summary>
        private DataSet CreateDataSet_V2(OverallReportInfo reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            string title = "";

            List<ReportData> listReportData = reportInfo.Reports;

            double totalSavings = 0;
            double totalEnergySaved = 0;
            double totalEnergyConsumed = 0;

            DataSet oDataset = new DataSet("Report");
            try
            {
                // ----------------

                // set the title of the report based on the type of customs report.
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Top 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Top 25 Potential Energy Savers :";
                    }

                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Bottom 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Bottom 25 Potential Energy Savers :";
                    }
                }
                else
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Full Operation Report:";
                    }
                    else
                    {
                        title = "Audit Mode Report:";
                    }
                }


                // ----------------


                DataTable tableSummary = oDataset.Tables.Add("reportSummary");
                tableSummary.Columns.Add("Title");
                tableSummary.Columns.Add("StartDate");
                tableSummary.Columns.Add("StartDateTime");
                tableSummary.Columns.Add("EndDate");
                tableSummary.Columns.Add("TimespanAndWeekdays");
                tableSummary.Columns.Add("EndDateTime");
                tableSummary.Columns.Add("CreationDateTime");
                tableSummary.Columns.Add("NumberOfWorkstations");
                tableSummary.Columns.Add("TotalSavings");
                tableSummary.Columns.Add("AverageSavings");
                tableSummary.Columns.Add("MedianSavings");
                tableSummary.Columns.Add("TotalCostOfEnergyConsumed");
                tableSummary.Columns.Add("TotalEnergySaved");
                tableSummary.Columns.Add("TotalEnergyConsumed");
                tableSummary.Columns.Add("TotalProjectedAnnualSavings");
                tableSummary.Columns.Add("CO2EquivalentOfEnergySaved");
                tableSummary.Columns.Add("PlantingEquivalentOfEnergySaved");
                tableSummary.Columns.Add("OilOfBarrelsEquivalentOfEnergySaved");
                tableSummary.Columns.Add("CarsOffTheRoadEquivalentOfEnergySaved");



                string timespanAndWeekdays = "";
                if (reportGenArgs.ReportOnEventsBetween)
                {
                    timespanAndWeekdays = reportGenArgs.ReportTimespanAndWeekdays;
                }

                tableSummary.Rows.Add(new object[]
                {
                     title,
                     reportInfo.timeWindowStart.ToShortDateString(),
                     GetCustomDateTimeString(reportInfo.timeWindowStart),
                     reportInfo.timeWindowEnd.ToShortDateString(),
                     timespanAndWeekdays,
                     GetCustomDateTimeString(reportInfo.timeWindowEnd),
                     GetCustomDateTimeString(reportInfo.creationDateTime),
                     listReportData.Count.ToString(),
                     reportInfo.GetTotalSavings.ToString("C"),
                     reportInfo.GetAverageSavings.ToString("C"),
                     reportInfo.GetMedianSavings.ToString("C"),
                     reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"),
                     reportInfo.GetTotalEnergySaved.ToString("F2"),
                     reportInfo.GetTotalEnergyConsumed.ToString("F2"),
                     reportInfo.GetProjectedAnnualSavings().ToString("C"),
                     reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1")
                });

                // ----------------

                // ecps
                if (listReportData.Count > 0)
                {
                    // The ECP rows carry no energy cost in this version, so the totals row has one
                    // column fewer.
                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                    {
                        List<string> sortedKeys = new List<string>();

                        foreach (string key in reportInfo.ECPReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();
                        DataTable table = oDataset.Tables.Add("energyConsumptionProfiles");
                        table.Columns.Add("Name");
                        table.Columns.Add("MonitorOn");
                        table.Columns.Add("MonitorStandby");
                        table.Columns.Add("PCOn");
                        table.Columns.Add("PCStandby");
                        table.Columns.Add("WorkstationCount");
                        table.Columns.Add("EnergySaved");
                        table.Columns.Add("Savings");

                        int totalWksCount = 0; double totalEnergySavedEcp = 0; double totalSavingsEcp = 0;
                        foreach (string key in sortedKeys)
                        {
                            ECPReportData data;
                            data = reportInfo.ECPReports[key];

                            table.Rows.Add(new object[]
                                {
                                    data.ECPName,
                                    data.MonitorOn.ToString(),
                                    data.MonitorStandby.ToString(),
                                    data.PcOn.ToString(),
                                    data.PcStandby.ToString(),
                                    data.wksCount.ToString(),
                                    data.totalEnergySaved.ToString("F2"),
                                    data.totalSavings.ToString("C")
                                });
                            totalWksCount += data.wksCount; totalEnergySavedEcp += data.totalEnergySaved; totalSavingsEcp += data.totalSavings;

                        }

                        //Adding Total
                        table.Rows.Add(new object[]
                                {
                                    "",
                                    "",
                                    "",
                                    "",
                                    "Total",
                                    totalWksCount,
                                    totalEnergySavedEcp.ToString("F2"),
                                    reportInfo.GetTotalSavings.ToString("C")
                                });
                    }

                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customPowerPlan)
                    {
                        //Power Plans
                        List<string> sortedKeys = new List<string>();

                        // Policy groups, keyed by server id and policy name.
                        foreach (string key in reportInfo.PolicyReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        DataTable powerPlanTable = oDataset.Tables.Add("customPowerPlans");
                        powerPlanTable.Columns.Add("Name");
                        powerPlanTable.Columns.Add("WorkstationCount");
                        powerPlanTable.Columns.Add("PotentialAvgSavings");
                        powerPlanTable.Columns.Add("EnergyConsumed");
                        powerPlanTable.Columns.Add("PotentialEnergySavings");
                        powerPlanTable.Columns.Add("PotentialSavings");

                        int totWksCount = 0;
                        double totAvgSavings = 0;
                        double totEnergyConsumed = 0;
                        double totEnergySaved = 0;
                        double toSavings = 0;
                        foreach (string key in sortedKeys)
                        {
                            PolicyData plandata;
                            plandata = reportInfo.PolicyReports[key];

                            powerPlanTable.Rows.Add(new object[]
                                {
                                   plandata.PolicyName,
                                    plandata.wksCount.ToString(),
                                    (plandata.totalSavings/plandata.wksCount).ToString("C"),
                                    plandata.totalEnergyConsumed.ToString("F2"),
                                    plandata.totalEnergySaved.ToString("F2"),
                                    plandata.totalSavings.ToString("C")
                                });
                            totWksCount += plandata.wksCount; totEnergyConsumed += plandata.totalEnergyConsumed;
                            totEnergySaved += plandata.totalEnergySaved; toSavings += plandata.totalSavings;

                        }
                        // Average over all workstations for the totals row, as in version 1.
                        totAvgSavings += toSavings / totWksCount;
                        //Adding Total
                        powerPlanTable.Rows.Add(new object[]
                                {
                                    "Total",
                                    totWksCount,
                                    totAvgSavings.ToString("C"),
                                    reportInfo.GetTotalEnergyConsumed.ToString("F2"),
                                    totEnergySaved.ToString("F2"),
                                    reportInfo.GetTotalSavings.ToString("C")

                                });


                    }

                    // Same detailed table and rank labels as in version 1.
                    if (reportGenArgs.IncludeDetailedReport)
                    {



                        DataTable wkstable = oDataset.Tables.Add("IncludeDetailedReport");
                        wkstable.Columns.Add("SrNo");

                        if (reportGenArgs.IncludeWksName)
                        {
                            wkstable.Columns.Add("wksName");
                        }
                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            wkstable.Columns.Add("IPAddress");
                        }
                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            wkstable.Columns.Add("MACAddress");
                        }
                        wkstable.Columns.Add("PowerPlan");
                        wkstable.Columns.Add("ServerName");
                        wkstable.Columns.Add("MonitorStandby");
                        wkstable.Columns.Add("ComputerStandby");
                        wkstable.Columns.Add("ComputerOff");
                        wkstable.Columns.Add("PotentialEnergySavings");
                        wkstable.Columns.Add("EnergyConsumed");
                        wkstable.Columns.Add("PotentialSavings");

                        string srNo = "-1";
                        int srNoIter = 0;
                        for (int iterator = 0; iterator < listReportData.Count; iterator++)
                        {
                            ReportData data = listReportData[iterator];
                            string ipAddress = "";
                            string macAddress = "";
                            string staticColumn = "";
                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                ipAddress = data.wksIpAddress;
                                if (string.IsNullOrEmpty(ipAddress))
                                {
                                    ipAddress = "0.0.0.0";
                                }
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                macAddress = data.wksMacAddress;
                            }

                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                            {
                                staticColumn = data.ECPName;
                            }
                            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                            {
                                staticColumn = data.CustomGroupName;
                            }
                            else
                            {
                                // Policies fill the grouping column in this version.
                                staticColumn = data.PolicyName;
                            }
                            List<object> row = new List<object>();
                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                            reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                            {

                                int srNoIterNext = iterator + 1;

                                if (srNo.Equals(data.savingsInMoneyUnits.ToString("C")))
                                {
                                    row.Add("T" + srNoIter.ToString());
                                }
                                else
                                {
                                    if ((srNoIterNext < listReportData.Count) && (data.savingsInMoneyUnits.ToString("C").Equals(listReportData[srNoIterNext].savingsInMoneyUnits.ToString("C"))))
                                    {
                                        row.Add("T" + srNoIterNext.ToString());
                                    }
                                    else
                                    {
                                        row.Add(srNoIterNext.ToString());
                                    }
                                    srNoIter = srNoIterNext;
                                    srNo = data.savingsInMoneyUnits.ToString("C");
                                }
                            }
                            else
                            {
                                row.Add((iterator + 1));
                            }

                            if (reportGenArgs.IncludeWksName)
                            {
                                row.Add(data.wksName);
                            }

                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                row.Add(ipAddress);
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                row.Add(macAddress);
                            }

                            row.Add(staticColumn);
                            row.Add(data.wksReportingServerName);
                            row.Add(data.MonitorStandbyAndOff.TotalDays.ToString("F1"));
                            row.Add(data.PcStandby.TotalDays.ToString("F1"));
                            row.Add(data.PcOffAndHibernate.TotalDays.ToString("F1"));
                            row.Add(data.energySavedInKWHUnits.ToString("F2"));
                            row.Add(data.energyConsumedInKWHUnits.ToString("F2"));
                            row.Add(data.savingsInMoneyUnits.ToString("C"));





                            wkstable.Rows.Add(row.ToArray());

                            totalSavings += data.savingsInMoneyUnits;
                            // Rounded before summing, as in version 1.
                            totalEnergySaved += double.Parse(data.energySavedInKWHUnits.ToString("F2"));

                            totalEnergyConsumed += data.energyConsumedInKWHUnits;


                        }

                        List<object> footer = new List<object>();
                        footer.Add("");

                        if (reportGenArgs.IncludeWksName)
                        {
                            footer.Add("");
                        }
                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            footer.Add("");
                        }
                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            footer.Add("");
                        }

                        footer.Add("");
                        footer.Add("");
                        footer.Add("");
                        footer.Add("");
                        footer.Add("Total");
                        footer.Add(totalEnergySaved.ToString("F2"));
                        footer.Add(totalEnergyConsumed.ToString("F2"));
                        footer.Add(totalSavings.ToString("C"));

                        wkstable.Rows.Add(footer.ToArray());



                    }

                }


            }
            catch (Exception ex)
            {
                // Exceptions are traced and the partial DataSet is returned.
                Trace.Write("CreateDataSet got an exception :" + ex.Message);
            }

            return oDataset;
        }

        /// <summary>
        /// Builds only the summary table for top and bottom DataSets; the ranked list is reflected
        /// only in the counts and totals.
        /// </summary>
        private DataSet CreateTopBottomDataSet(OverallReportInfo reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            string title = "";


            // After ranking, this holds at most NoOfWksReport reports, so the workstation count is
            // the ranked count.
            List<ReportData> listReportData = reportInfo.Reports;

            DataSet oDataset = new DataSet("Report");
            try
            {
                // ----------------
                // set the title of the report based on the type of customs report.
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Top 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Top 25 Potential Energy Savers :";
                    }

                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Bottom 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Bottom 25 Potential Energy Savers :";
                    }
                }
                else
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Full Operation Report:";
                    }
                    else
                    {
                        title = "Audit Mode Report:";
                    }
                }


                // ----------------


                DataTable tableSummary = oDataset.Tables.Add("reportSummary");
                tableSummary.Columns.Add("Title");
                tableSummary.Columns.Add("StartDate");
                tableSummary.Columns.Add("StartDateTime");
                tableSummary.Columns.Add("EndDate");
                tableSummary.Columns.Add("TimespanAndWeekdays");
                tableSummary.Columns.Add("EndDateTime");
                tableSummary.Columns.Add("CreationDateTime");
                tableSummary.Columns.Add("NumberOfWorkstations");
                tableSummary.Columns.Add("TotalSavings");
                tableSummary.Columns.Add("AverageSavings");
                tableSummary.Columns.Add("MedianSavings");
                tableSummary.Columns.Add("TotalCostOfEnergyConsumed");
                tableSummary.Columns.Add("TotalEnergySaved");
                tableSummary.Columns.Add("TotalEnergyConsumed");
                tableSummary.Columns.Add("TotalProjectedAnnualSavings");
                tableSummary.Columns.Add("CO2EquivalentOfEnergySaved");
                tableSummary.Columns.Add("PlantingEquivalentOfEnergySaved");
                tableSummary.Columns.Add("OilOfBarrelsEquivalentOfEnergySaved");
                tableSummary.Columns.Add("CarsOffTheRoadEquivalentOfEnergySaved");



                string timespanAndWeekdays = "";
                if (reportGenArgs.ReportOnEventsBetween)
                {
                    timespanAndWeekdays = reportGenArgs.ReportTimespanAndWeekdays;
                }

                // Same summary row as in the full DataSets.
                tableSummary.Rows.Add(new object[]
                {
                     title,
                     reportInfo.timeWindowStart.ToShortDateString(),
                     GetCustomDateTimeString(reportInfo.timeWindowStart),
                     reportInfo.timeWindowEnd.ToShortDateString(),
                     timespanAndWeekdays,
                     GetCustomDateTimeString(reportInfo.timeWindowEnd),
                     GetCustomDateTimeString(reportInfo.creationDateTime),
                     listReportData.Count.ToString(),
                     reportInfo.GetTotalSavings.ToString("C"),
                     reportInfo.GetAverageSavings.ToString("C"),
                     reportInfo.GetMedianSavings.ToString("C"),
                     reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"),
                     reportInfo.GetTotalEnergySaved.ToString("F2"),
                     reportInfo.GetTotalEnergyConsumed.ToString("F2"),
                     reportInfo.GetProjectedAnnualSavings().ToString("C"),
                     reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"),
                     reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1")
                });
            }
            catch (Exception ex)
            {

                // Exceptions are traced and the DataSet is returned as built so far.
                Trace.Write("CreateDataSet got an exception :" + ex.Message);
            }

            return oDataset;
        }

        /// <summary>
        /// Writes the version 1 report XML into a new MemoryStream: report info, ECP or power plan
        /// groups, detailed workstations when asked for, and a summary. The stream is returned
        /// open, positioned at its end.
        /// </summary>
        private MemoryStream CreateReportXml_V1(OverallReportInfo reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Sets the thread's formatting culture to the UI culture for every currency, number
            // and date format below, and leaves it set.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            MemoryStream memoryStreamForReportXml = new MemoryStream();
            List<ReportData> listReportData = reportInfo.Reports;

            // Written as the docVersion attribute of the root element.
            string docVersion = "1.0.1";

            string tag_label = "Total";

            XmlWriter w = null;

            double totalSavings = 0;
            double totalEnergySaved = 0;
            double totalEnergyConsumed = 0;

            try
            {
                // With default settings the writer does not close the memory stream when it is
                // closed.
                w = XmlWriter.Create(memoryStreamForReportXml);

                // ----------------
                // start of xml
                w.WriteStartDocument(true);

                // Writes the fixed text set by FinishReport as an XML comment.
                w.WriteComment(reportInfo.commentToGoInXml);
                w.WriteStartElement("report");
                w.WriteAttributeString("title", reportInfo.reportName);
                w.WriteAttributeString("docVersion", docVersion);

                // Puts a script element with a print function into the XML, next to the report
                // data.
                w.WriteElementString("script", "function showPrintDalog(){ window.print(); }");

                // Titles are set only for top and bottom reports; other types get an empty
                // titlePSR element.
                string title = "";
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Top 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Top 25 Potential  Energy Savers :";
                    }
                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Bottom 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Bottom 25 Potential Energy Savers :";
                    }
                }

                w.WriteElementString("titlePSR", title);

                // ------------
                // <info>
                w.WriteStartElement("info");

                w.WriteElementString("startDate", reportInfo.timeWindowStart.ToShortDateString());
                w.WriteElementString("startDateTime", GetCustomDateTimeString(reportInfo.timeWindowStart));
                w.WriteElementString("endDate", reportInfo.timeWindowEnd.ToShortDateString());
                // The element is always written, empty when there is no time filter.
                if (reportGenArgs.ReportOnEventsBetween)
                {
                    w.WriteElementString("timespanAndWeekdays", reportGenArgs.ReportTimespanAndWeekdays);
                }
                else
                {
                    w.WriteElementString("timespanAndWeekdays", "");
                }
                
                w.WriteElementString("endDateTime", GetCustomDateTimeString(reportInfo.timeWindowEnd));
                w.WriteElementString("creationDateTime", GetCustomDateTimeString(reportInfo.creationDateTime));
                // Count of reports after ranking and trimming.
                w.WriteElementString("numberOfWorkstations", listReportData.Count.ToString());
                w.WriteElementString("totalSavings", reportInfo.GetTotalSavings.ToString("C"));
                w.WriteElementString("averageSavings", reportInfo.GetAverageSavings.ToString("C"));
                w.WriteElementString("medianSavings", reportInfo.GetMedianSavings.ToString("C"));
                w.WriteElementString("totalCostOfEnergyConsumed", reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"));
                w.WriteElementString("totalEnergySaved", reportInfo.GetTotalEnergySaved.ToString("F2"));
                w.WriteElementString("totalEnergyConsumed", reportInfo.GetTotalEnergyConsumed.ToString("F2"));
                w.WriteElementString("totalProjectedAnnualSavings", reportInfo.GetProjectedAnnualSavings().ToString("C"));
                w.WriteElementString("CO2EquivalentOfEnergySaved", reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1")); 
                w.WriteElementString("PlantingEquivalentOfEnergySaved", reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"));
                w.WriteElementString("OilOfBarrelsEquivalentOfEnergySaved", reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"));
                w.WriteElementString("CarsOffTheRoadEquivalentOfEnergySaved", reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1"));
                w.WriteEndElement();
                // </info>
                // ----------------

                // ---------------
                // <ECP>
                if (listReportData.Count > 0)
                {
                    // The group sections and workstations appear only when at least one report
                    // exists; otherwise the message element below is written.
                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                    {
                        w.WriteStartElement("EnergyConsumptionProfiles");
                        List<string> sortedKeys = new List<string>();

                        // Keys are "serverId_name", so the order is by server id text, then by
                        // name.
                        foreach (string key in reportInfo.ECPReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        foreach (string key in sortedKeys)
                        {
                            ECPReportData data;
                            data = reportInfo.ECPReports[key];
                            // A dataSchemaVersion element is written before each ECP element, once
                            // per ECP.
                            w.WriteElementString("dataSchemaVersion" , this._RDBHandler.DataBaseSchemaVersion.ToString());
                            w.WriteStartElement("ECP");
                            w.WriteElementString("name", data.ECPName);
                            w.WriteElementString("monitorOn", data.MonitorOn.ToString());
                            w.WriteElementString("monitorStandby", data.MonitorStandby.ToString());
                            w.WriteElementString("pcOn", data.PcOn.ToString());
                            w.WriteElementString("pcStandby", data.PcStandby.ToString());
                            // The price times 100, as set in GetOverallReportInfo_V1.
                            w.WriteElementString("energyCost", data.EnergyCost.ToString());
                            w.WriteElementString("wksCount", data.wksCount.ToString());
                            w.WriteElementString("EnergySaved", data.totalEnergySaved.ToString("F2"));
                            w.WriteElementString("Savings", data.totalSavings.ToString("C"));
                            w.WriteEndElement();
                        }

                        w.WriteEndElement();
                    }

                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customPowerPlan)
                    {
                        //Power Plans
                        w.WriteStartElement("CustomPowerPlans");

                        List<string> sortedKeys = new List<string>();

                        foreach (string key in reportInfo.PowerPlanReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        foreach (string key in sortedKeys)
                        {
                            PowerPlanData data;
                            data = reportInfo.PowerPlanReports[key];
                            w.WriteElementString("dataSchemaVersion" , this._RDBHandler.DataBaseSchemaVersion.ToString());
                            w.WriteStartElement("Custom");
                            w.WriteElementString("name", data.PowerPlanName);
                            w.WriteElementString("wksCount", data.wksCount.ToString());
                            // Average savings per workstation; each group holds at least one.
                            w.WriteElementString("avgSavings", (data.totalSavings/data.wksCount).ToString("C"));
                            w.WriteElementString("energyConsumed", data.totalEnergyConsumed.ToString("F2"));
                            w.WriteElementString("energySaved", data.totalEnergySaved.ToString("F2"));
                            w.WriteElementString("savings", data.totalSavings.ToString("C"));
                            w.WriteEndElement();
                        }

                        w.WriteEndElement();
                    }

                    // ----------
                    // <workstations>
                    if (reportGenArgs.IncludeDetailedReport)
                    {
                        w.WriteStartElement("workstations");

                        //bring into appropriate xslt.
                        string detailedPerformanceReport = "dummy string";

                        // detailedPerformanceReport holds text for regular reports and is empty
                        // for top and bottom ones, the only difference between them in this
                        // element.
                        if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                           reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                        {
                            detailedPerformanceReport = "";
                        }

                        w.WriteElementString("detailedPerformanceReport", detailedPerformanceReport);
                        // ------------
                        // <columnHeaders>
                        w.WriteStartElement("columnHeaders");

                        // Header items are keys, not display text, and follow the order of the
                        // optional values in each wks element.
                        if (reportGenArgs.IncludeWksName)
                        {
                            w.WriteElementString("item", "wksNameHeader");
                        }

                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            w.WriteElementString("item", "wksIpAddress");
                        }

                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            w.WriteElementString("item", "wksMacAddress");
                        }

                        if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                        {
                            w.WriteElementString("item", "consumptionProfileHeader");
                        }
                        else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                        {
                            w.WriteElementString("item", "workstationGroupHeader");
                        }
                        else
                        {
                            w.WriteElementString("item", "powerPlanHeader");
                        }

                        w.WriteEndElement();
                        // </columnHeaders>
                        // ------------

                        string srNo = "-1";
                        // Rank tracking for top and bottom lists, with the same tie labels as the
                        // DataSet builders.
                        int srNoIter = 0;
                        for (int iterator = 0; iterator < listReportData.Count; iterator++)
                        {
                            // Each wks element's children, in this order, become the CSV columns
                            // in GetReportAsText.
                            ReportData data = listReportData[iterator];

                            // ------------
                            // <wks>
                            w.WriteStartElement("wks");


                            // The index element appears only for top and bottom reports.
                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                                reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                            {



                                int srNoIterNext = iterator + 1;

                                if (srNo.Equals(data.savingsInMoneyUnits.ToString("C")))
                                {
                                    w.WriteElementString("index", "T" + srNoIter.ToString());
                                }
                                else
                                {
                                    if ((srNoIterNext < listReportData.Count) && (data.savingsInMoneyUnits.ToString("C").Equals(listReportData[srNoIterNext].savingsInMoneyUnits.ToString("C"))))
                                    {
                                        w.WriteElementString("index", "T" + srNoIterNext.ToString());
                                    }
                                    else
                                    {
                                        w.WriteElementString("index", srNoIterNext.ToString());
                                    }
                                    srNoIter = srNoIterNext;
                                    srNo = data.savingsInMoneyUnits.ToString("C");
                                }
                            }


                            // Name, IP and MAC elements are written only when selected, so wks
                            // elements differ between runs but not within one run.
                            if (reportGenArgs.IncludeWksName)
                            {
                                w.WriteElementString("name", data.wksName);
                            }

                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                string ipAddress = data.wksIpAddress;
                                if (string.IsNullOrEmpty(ipAddress))
                                {
                                    ipAddress = "0.0.0.0";
                                }

                                w.WriteElementString("IPAddress", ipAddress);
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                w.WriteElementString("MACAddress", data.wksMacAddress);
                            }

                            // The grouping column holds the ECP, group or power plan name,
                            // relabelled by GetReportAsText.
                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                            {
                                w.WriteElementString("dynamicColumn", data.ECPName);
                            }
                            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                            {
                                w.WriteElementString("dynamicColumn", data.CustomGroupName);
                            }
                            else
                            {
                                w.WriteElementString("dynamicColumn", data.PowerPlanName);
                            }

                            // reportingServerName is renamed to "Server Name" in text exports.
                            w.WriteElementString("reportingServerName", data.wksReportingServerName);

                            // Each days-and-hours element has two children, which is how
                            // GetReportAsText tells them apart.
                            WriteDaysHoursTags(w, "monitorOff", data.MonitorStandbyAndOff);

                            WriteDaysHoursTags(w, "pcStandby", data.PcStandby);

                            WriteDaysHoursTags(w, "pcOff", data.PcOffAndHibernate);

                            // Two-decimal energy values; the Savings element uses the currency
                            // format.
                            w.WriteElementString("savingsInKWH", data.energySavedInKWHUnits.ToString("F2"));

                            w.WriteElementString("consumptionInKWH", data.energyConsumedInKWHUnits.ToString("F2"));

                            w.WriteElementString("Savings", data.savingsInMoneyUnits.ToString("C"));


                            // The summary totals only grow in the detailed loop, so without a
                            // detailed report the summary shows zeros.
                            totalSavings += data.savingsInMoneyUnits;
                            // Rounded to two decimals before summing, so the total matches the
                            // shown values.
                            totalEnergySaved += double.Parse(data.energySavedInKWHUnits.ToString("F2"));
                            totalEnergyConsumed += data.energyConsumedInKWHUnits;


                            w.WriteEndElement(); // </wks>
                            // ---------
                        }

                        // Closes the workstations element opened for the detailed report.
                        w.WriteEndElement(); // </workstations>
                        // ----------
                    }

                }
                else
                {
                    // Written instead of group and workstation data when no workstation passed the
                    // install test.
                    w.WriteStartElement("noneOfTheWksHasPSInstalled");
                    w.WriteElementString("noneOfTheWksHasPSInstalledMsg", "The selected workstation(s) did not have Power Save installed during the specified date range.");
                    w.WriteEndElement();
                }
                // </ECP>
                // ----------------
                // -------------
                // <summary>
                w.WriteStartElement("summary");

                // The label, energy and price fields are read back by GetReportAsText for its last
                // row.
                w.WriteElementString("label", tag_label);
                // A null value writes an empty time element.
                w.WriteElementString("time", null);

                // Sum of the workstation savings shown in the detailed section.
                w.WriteElementString("price", totalSavings.ToString("C"));
                w.WriteElementString("Energy", totalEnergySaved.ToString("F2"));
                w.WriteElementString("EnergyConsumed", totalEnergyConsumed.ToString("F2"));
                // Comes from the grouped report info, not from the detailed loop.
                w.WriteElementString("totalCostOfEnergyConsumed", reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"));
                // Cents are shown as the currency symbol for US, Canadian and Singapore UI
                // cultures.
                if (IsECPUsesCents())
                {
                    w.WriteElementString("currencySymbol", "¢");
                }
                else
                {
                   w.WriteElementString("currencySymbol", culture.NumberFormat.CurrencySymbol);
                }
                // The unit always shows the culture's own currency symbol in parentheses.
                w.WriteElementString("currencyUnit", "(" + culture.NumberFormat.CurrencySymbol + ")");

                // <dynamicDisclaimer>
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                {
                    // Disclaimer keys name the grouping: ECP, workstation group or plan.
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_ecp");
                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                {
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_wksgroup");
                }
                else
                {
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_plan");
                }
                // </dynamicDisclaimer>
                w.WriteElementString("containsWksInfoOnlyIfPSInstalled", "Only workstations that have Power Save installed for the specified date range will be displayed.");
                // Closes the summary element; the root element is closed next.
                w.WriteEndElement(); // </summary>
                // ---------
                // end of xml
                w.WriteEndElement(); // </Report>
                w.WriteEndDocument();
            }
            catch (ArgumentException exception)
            {
                // These exception types are traced and swallowed, so the caller gets whatever was
                // written; other exceptions propagate after the finally block.
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (InvalidOperationException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (IOException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (System.UnauthorizedAccessException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (SecurityException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            finally
            {
                // Flushing pushes buffered output into the stream before returning. Closing the
                // writer leaves the memory stream open, because CloseOutput defaults to false.
                if (w != null)
                {
                    w.Flush();
                    w.Close();
                }
            }

            // Returned at its end position; FinishReport rewinds it before reading.
            return memoryStreamForReportXml;
        }


        /// <summary>
        /// Version 2 report XML, like CreateReportXml_V1 but with policies, no ECP price,
        /// policyHeader and disclaimer_policies.
        /// </summary>
        private MemoryStream CreateReportXml_V2(OverallReportInfo reportInfo, ReportGenerationArgs reportGenArgs)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            MemoryStream memoryStreamForReportXml = new MemoryStream();
            List<ReportData> listReportData = reportInfo.Reports;

            // The same docVersion is written for both schema versions.
            string docVersion = "1.0.1";

            string tag_label = "Total";

            XmlWriter w = null;

            double totalSavings = 0;
            double totalEnergySaved = 0;
            double totalEnergyConsumed = 0;

            try
            {
                w = XmlWriter.Create(memoryStreamForReportXml);

                // ----------------
                // start of xml
                w.WriteStartDocument(true);

                w.WriteComment(reportInfo.commentToGoInXml);
                w.WriteStartElement("report");
                w.WriteAttributeString("title", reportInfo.reportName);
                w.WriteAttributeString("docVersion", docVersion);

                w.WriteElementString("script", "function showPrintDalog(){ window.print(); }");

                string title = "";
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Top 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Top 25 Potential  Energy Savers :";
                    }
                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                {
                    if (reportGenArgs.ReportType == PSReportType.fullOperation)
                    {
                        title = "Bottom 25 Energy Savers :";
                    }
                    else
                    {
                        title = "Bottom 25 Potential Energy Savers :";
                    }
                }

                w.WriteElementString("titlePSR", title);

                // ------------
                // <info>
                w.WriteStartElement("info");

                w.WriteElementString("startDate", reportInfo.timeWindowStart.ToShortDateString());
                w.WriteElementString("startDateTime", GetCustomDateTimeString(reportInfo.timeWindowStart));
                w.WriteElementString("endDate", reportInfo.timeWindowEnd.ToShortDateString());
                if (reportGenArgs.ReportOnEventsBetween)
                {
                    w.WriteElementString("timespanAndWeekdays", reportGenArgs.ReportTimespanAndWeekdays);
                }
                else
                {
                    w.WriteElementString("timespanAndWeekdays", "");
                }

                w.WriteElementString("endDateTime", GetCustomDateTimeString(reportInfo.timeWindowEnd));
                w.WriteElementString("creationDateTime", GetCustomDateTimeString(reportInfo.creationDateTime));
                w.WriteElementString("numberOfWorkstations", listReportData.Count.ToString());
                w.WriteElementString("totalSavings", reportInfo.GetTotalSavings.ToString("C"));
                w.WriteElementString("averageSavings", reportInfo.GetAverageSavings.ToString("C"));
                w.WriteElementString("medianSavings", reportInfo.GetMedianSavings.ToString("C"));
                w.WriteElementString("totalCostOfEnergyConsumed", reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"));
                w.WriteElementString("totalEnergySaved", reportInfo.GetTotalEnergySaved.ToString("F2"));
                w.WriteElementString("totalEnergyConsumed", reportInfo.GetTotalEnergyConsumed.ToString("F2"));
                w.WriteElementString("totalProjectedAnnualSavings", reportInfo.GetProjectedAnnualSavings().ToString("C"));
                w.WriteElementString("CO2EquivalentOfEnergySaved", reportInfo.GetCO2EquivalentOfEnergySaved.ToString("F1"));
                w.WriteElementString("PlantingEquivalentOfEnergySaved", reportInfo.GetPlantingEquivalentOfEnergySaved.ToString("F1"));
                w.WriteElementString("OilOfBarrelsEquivalentOfEnergySaved", reportInfo.GetOilOfBarrelsEquivalentOfEnergySaved.ToString("F1"));
                w.WriteElementString("CarsOffTheRoadEquivalentOfEnergySaved", reportInfo.GetCarsOffTheRoadEquivalentOfEnergySaved.ToString("F1"));
                w.WriteEndElement();
                // </info>
                // ----------------

                // ---------------
                // <ECP>
                if (listReportData.Count > 0)
                {
                    // ECP entries omit energyCost in this version.
                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                    {
                        w.WriteStartElement("EnergyConsumptionProfiles");
                        List<string> sortedKeys = new List<string>();

                        foreach (string key in reportInfo.ECPReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        foreach (string key in sortedKeys)
                        {
                            ECPReportData data;
                            data = reportInfo.ECPReports[key];
                            w.WriteElementString("dataSchemaVersion", this._RDBHandler.DataBaseSchemaVersion.ToString());
                            w.WriteStartElement("ECP");
                            w.WriteElementString("name", data.ECPName);
                            w.WriteElementString("monitorOn", data.MonitorOn.ToString());
                            w.WriteElementString("monitorStandby", data.MonitorStandby.ToString());
                            w.WriteElementString("pcOn", data.PcOn.ToString());
                            w.WriteElementString("pcStandby", data.PcStandby.ToString());
                            w.WriteElementString("wksCount", data.wksCount.ToString());
                            w.WriteElementString("EnergySaved", data.totalEnergySaved.ToString("F2"));
                            w.WriteElementString("Savings", data.totalSavings.ToString("C"));
                            w.WriteEndElement();
                        }

                        w.WriteEndElement();
                    }

                    if (reportGenArgs.PSCustomReportType == PSCustomReportType.customPowerPlan)
                    {
                        //Power Plans
                        w.WriteStartElement("CustomPowerPlans");

                        List<string> sortedKeys = new List<string>();

                        foreach (string key in reportInfo.PolicyReports.Keys)
                            sortedKeys.Add(key);
                        sortedKeys.Sort();

                        foreach (string key in sortedKeys)
                        {
                            PolicyData data;
                            data = reportInfo.PolicyReports[key];
                            // A schema version element is written before each policy element.
                            w.WriteElementString("dataSchemaVersion" , this._RDBHandler.DataBaseSchemaVersion.ToString());
                            w.WriteStartElement("Custom");
                            w.WriteElementString("name", data.PolicyName);
                            w.WriteElementString("wksCount", data.wksCount.ToString());
                            w.WriteElementString("avgSavings", (data.totalSavings / data.wksCount).ToString("C"));
                            w.WriteElementString("energyConsumed", data.totalEnergyConsumed.ToString("F2"));
                            w.WriteElementString("energySaved", data.totalEnergySaved.ToString("F2"));
                            w.WriteElementString("savings", data.totalSavings.ToString("C"));
                            w.WriteEndElement();
                        }

                        w.WriteEndElement();
                    }

                    // ----------
                    // <workstations>
                    if (reportGenArgs.IncludeDetailedReport)
                    {
                        w.WriteStartElement("workstations");

                        //bring into appropriate xslt.
                        string detailedPerformanceReport = "dummy string";

                        if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                           reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                        {
                            detailedPerformanceReport = "";
                        }

                        w.WriteElementString("detailedPerformanceReport", detailedPerformanceReport);
                        // ------------
                        // <columnHeaders>
                        w.WriteStartElement("columnHeaders");

                        if (reportGenArgs.IncludeWksName)
                        {
                            w.WriteElementString("item", "wksNameHeader");
                        }

                        if (reportGenArgs.IncludeWksIpAddress)
                        {
                            w.WriteElementString("item", "wksIpAddress");
                        }

                        if (reportGenArgs.IncludeWksMACAddress)
                        {
                            w.WriteElementString("item", "wksMacAddress");
                        }

                        if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                        {
                            w.WriteElementString("item", "consumptionProfileHeader");
                        }
                        else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                        {
                            w.WriteElementString("item", "workstationGroupHeader");
                        }
                        else
                        {
                            // The header key for the grouping column is policyHeader here.
                            w.WriteElementString("item", "policyHeader");
                        }

                        w.WriteEndElement();
                        // </columnHeaders>
                        // ------------

                        string srNo = "-1";
                        int srNoIter = 0;
                        for (int iterator = 0; iterator < listReportData.Count; iterator++)
                        {
                            ReportData data = listReportData[iterator];

                            // ------------
                            // <wks>
                            w.WriteStartElement("wks");


                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customTopPowerSavers ||
                                reportGenArgs.PSCustomReportType == PSCustomReportType.customBottomPowerSavers)
                            {



                                int srNoIterNext = iterator + 1;

                                if (srNo.Equals(data.savingsInMoneyUnits.ToString("C")))
                                {
                                    w.WriteElementString("index", "T" + srNoIter.ToString());
                                }
                                else
                                {
                                    if ((srNoIterNext < listReportData.Count) && (data.savingsInMoneyUnits.ToString("C").Equals(listReportData[srNoIterNext].savingsInMoneyUnits.ToString("C"))))
                                    {
                                        w.WriteElementString("index", "T" + srNoIterNext.ToString());
                                    }
                                    else
                                    {
                                        w.WriteElementString("index", srNoIterNext.ToString());
                                    }
                                    srNoIter = srNoIterNext;
                                    srNo = data.savingsInMoneyUnits.ToString("C");
                                }
                            }


                            if (reportGenArgs.IncludeWksName)
                            {
                                w.WriteElementString("name", data.wksName);
                            }

                            if (reportGenArgs.IncludeWksIpAddress)
                            {
                                string ipAddress = data.wksIpAddress;
                                if (string.IsNullOrEmpty(ipAddress))
                                {
                                    ipAddress = "0.0.0.0";
                                }

                                w.WriteElementString("IPAddress", ipAddress);
                            }

                            if (reportGenArgs.IncludeWksMACAddress)
                            {
                                w.WriteElementString("MACAddress", data.wksMacAddress);
                            }

                            if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                            {
                                w.WriteElementString("dynamicColumn", data.ECPName);
                            }
                            else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                            {
                                w.WriteElementString("dynamicColumn", data.CustomGroupName);
                            }
                            else
                            {
                                // Policy names fill the grouping column.
                                w.WriteElementString("dynamicColumn", data.PolicyName);
                            }

                            w.WriteElementString("reportingServerName", data.wksReportingServerName);

                            WriteDaysHoursTags(w, "monitorOff", data.MonitorStandbyAndOff);

                            WriteDaysHoursTags(w, "pcStandby", data.PcStandby);

                            WriteDaysHoursTags(w, "pcOff", data.PcOffAndHibernate);

                            w.WriteElementString("savingsInKWH", data.energySavedInKWHUnits.ToString("F2"));

                            w.WriteElementString("consumptionInKWH", data.energyConsumedInKWHUnits.ToString("F2"));

                            w.WriteElementString("Savings", data.savingsInMoneyUnits.ToString("C"));


                            totalSavings += data.savingsInMoneyUnits;
                            totalEnergySaved += double.Parse(data.energySavedInKWHUnits.ToString("F2"));
                            totalEnergyConsumed += data.energyConsumedInKWHUnits;


                            w.WriteEndElement(); // </wks>
                            // ---------
                        }

                        w.WriteEndElement(); // </workstations>
                        // ----------
                    }

                }
                else
                {
                    w.WriteStartElement("noneOfTheWksHasPSInstalled");
                    w.WriteElementString("noneOfTheWksHasPSInstalledMsg", "The selected workstation(s) did not have Power Save installed during the specified date range.");
                    w.WriteEndElement();
                }
                // </ECP>
                // ----------------
                // -------------
                // <summary>
                w.WriteStartElement("summary");

                // The summary fields match version 1, so the CSV converter reads them the same
                // way.
                w.WriteElementString("label", tag_label);
                w.WriteElementString("time", null);

                w.WriteElementString("price", totalSavings.ToString("C"));
                w.WriteElementString("Energy", totalEnergySaved.ToString("F2"));
                w.WriteElementString("EnergyConsumed", totalEnergyConsumed.ToString("F2"));
                w.WriteElementString("totalCostOfEnergyConsumed", reportInfo.GetTotalCostOfEnergyConsumed.ToString("C"));
                // Same cents rule by region as in version 1.
                if (IsECPUsesCents())
                {
                    w.WriteElementString("currencySymbol", "¢");
                }
                else
                {
                    w.WriteElementString("currencySymbol", culture.NumberFormat.CurrencySymbol);
                }
                w.WriteElementString("currencyUnit", "(" + culture.NumberFormat.CurrencySymbol + ")");

                // <dynamicDisclaimer>
                if (reportGenArgs.PSCustomReportType == PSCustomReportType.customECP)
                {
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_ecp");
                }
                else if (reportGenArgs.PSCustomReportType == PSCustomReportType.customWorkstationGroup)
                {
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_wksgroup");
                }
                else
                {
                    // The disclaimer key for policies differs from version 1.
                    w.WriteElementString("dynamicDisclaimer", "disclaimer_policies");
                }
                // </dynamicDisclaimer>
                w.WriteElementString("containsWksInfoOnlyIfPSInstalled", "Only workstations that have Power Save installed for the specified date range will be displayed.");
                w.WriteEndElement(); // </summary>
                // ---------
                // end of xml
                w.WriteEndElement(); // </Report>
                w.WriteEndDocument();
            }
            catch (ArgumentException exception)
            {
                // Handled like version 1: traced, and the partial stream is returned.
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (InvalidOperationException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (IOException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (System.UnauthorizedAccessException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            catch (SecurityException exception)
            {
                Trace.Write("Exception in CreateReportXml. exception: " + exception.Message);
            }
            finally
            {
                if (w != null)
                {
                    w.Flush();
                    w.Close();
                }
            }

            // Left at its end position for FinishReport to rewind.
            return memoryStreamForReportXml;
        }

        /// <summary>
        /// True when the UI culture's region part is US, CA or SG.
        /// </summary>
        private bool IsECPUsesCents()
        {

            // Uses only cents are US,CA,SG
            String cultureName = CultureInfo.CurrentUICulture.Name;
            // Example: "en-US" gives tokens "en" and "US". A neutral culture such as "en" has one
            // token and returns false.
            String[] tokens = cultureName.Split('-');
            if (tokens.Length < 2)
            {
                return false;
            }
            // Only the second token is checked, so a name like "zh-Hans-SG" yields "Hans" and
            // returns false.
            String culturecountryname = tokens[1];
            if (culturecountryname == "US" || culturecountryname == "CA" || culturecountryname == "SG")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes an element with a days child and an hours child for one time span.
        /// </summary>
        private static void WriteDaysHoursTags(XmlWriter writer, string tagName, TimeSpan timeSpan)
        {
            writer.WriteStartElement(tagName);
            // Hours left over after whole days. Example: 36 h gives 12.
            double hours = timeSpan.TotalHours % 24;
            // Total days with a fraction, not whole days, so 36 h gives 1.5.
            double days = timeSpan.TotalHours / 24;
            writer.WriteElementString("days", days.ToString("F1"));
            writer.WriteElementString("hours", hours.ToString("F2"));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Used in report month year.  Changed according to customer request.
        /// First it displayed MM/DD/YYYY, Now its LongDatePattern HH:MM
        /// You can change the Long Date Pattern from
        /// Control Panel - Regonal and Language Options
        /// </summary>
        private static string GetCustomDateTimeString(DateTime time)
        {
            // The date part uses the UI culture's long pattern with abbreviated day and month
            // names.
            string customDateString = GetAbbreviatedLongDateString(time);
            // The time uses the thread's current culture; the report builders set that to the UI
            // culture first.
            string customTimeString = time.ToShortTimeString();
            string combinedString = string.Format("{0} {1}", customDateString, customTimeString);
           
            return combinedString;
        }

        private static string GetAbbreviatedLongDateString(DateTime time)
        {
            // The pattern comes from the UI culture, while ToString below formats names with the
            // thread's current culture.
            DateTimeFormatInfo dateTimeFormatInfo = CultureInfo.CurrentUICulture.DateTimeFormat;
            string longDatePattern = dateTimeFormatInfo.LongDatePattern;
            // Example: "dddd, MMMM d, yyyy" becomes "ddd, MMM d, yyyy", abbreviated day and month
            // names.
            longDatePattern = RemoveFirstLetterOfPattern(longDatePattern, "dddd");
            longDatePattern = RemoveFirstLetterOfPattern(longDatePattern, "MMMM");

            string customDateString = time.ToString(longDatePattern);
            return customDateString;
        }

        private static string RemoveFirstLetterOfPattern(string stringToSearch, string pattern)
        {
            // Only the first occurrence is shortened, by removing one letter.
            int indexOfPattern = stringToSearch.IndexOf(pattern);
            // A pattern without the token is returned unchanged.
            if (indexOfPattern > -1)
            {
                // removing first letter.
                stringToSearch = stringToSearch.Remove(indexOfPattern, 1);
            }
            return stringToSearch;
        }

        #region helper functions to generate html output file
        /// <summary>
        /// Loads the XSLT file and transforms the XML into a new stream. A failure is thrown on to
        /// the caller.
        /// </summary>
        internal MemoryStream ParseXmlToHtml(Stream xmlReport, string xsltFileName)
        {
            // Stays null until the try block runs.
            XslCompiledTransform xslTransform = null;

            MemoryStream mem = new MemoryStream();
            // The writer is flushed but not closed, because closing it would close mem.
            XmlWriter writer = XmlWriter.Create(mem);

            try
            {
                xslTransform = new XslCompiledTransform();
                // Load from a path uses the default XSLT settings, under which script blocks and
                // the document() function are disabled.
                xslTransform.Load(xsltFileName);

                // The XML stream is rewound because the writer left it at its end.
                xmlReport.Seek(0, SeekOrigin.Begin);

                // The transform reads the whole XML through this reader and writes into mem.
                XmlReader xmlreader = XmlReader.Create(xmlReport);
                xslTransform.Transform(xmlreader, writer);
                writer.Flush();
            }
            catch (Exception)
            {
                throw;
            }
            // Returned at its end position; GenerateReportFile rewinds it.
            return mem;

        }

        #endregion
        /// <summary>
        /// To find the Total Savings, Total power Saved andtotal Cost spend for ECP
        /// </summary>
        /// <returns></returns>
        private void GetOverallReportInfo(List<ReportData> listReportData, ref OverallReportInfo overallReportInfo)
        {
            // Reads the version from the handler each time instead of the cached _CurrentVersion.
            int version = this._RDBHandler.DataBaseSchemaVersion;
            if (version == 1)
            {
                this.GetOverallReportInfo_V1(listReportData, ref overallReportInfo);
            }
            else
            {
                this.GetOverallReportInfo_V2(listReportData, ref overallReportInfo);
            }
        }


        /// <summary>
        /// Groups reports by ECP and by power plan, each keyed by server id and name. Counts,
        /// energy and savings are summed with every value first rounded to two decimals, and
        /// reportInfo.Reports is rebuilt from the list.
        /// </summary>
        private void GetOverallReportInfo_V1(List<ReportData> listReportData, ref OverallReportInfo overallReportInfo)
        {

            // Custom groups are set to an empty dictionary at the end.
            Dictionary<string, PowerPlanData> powerPlanReports = new Dictionary<string, PowerPlanData>();
            Dictionary<string, ECPReportData> ecpReports = new Dictionary<string, ECPReportData>();
            Dictionary<string, CustomGroupData> customGroupReports = new Dictionary<string, CustomGroupData>();
            string ecp = "";
            string powerPlan = "";
            // Rebuilt from the list, so later writers see exactly the reports grouped here.
            overallReportInfo.Reports = new List<ReportData>();

            DateTime timeWindowEnd = overallReportInfo.timeWindowEnd;

            
            foreach (ReportData report in listReportData)
            {
                // Example: server 3 and ECP "Default" give the key "3_Default", so equal names on
                // different servers stay separate.
                ecp = report.ServerId + "_"+report.ECPName;
                powerPlan = report.ServerId + "_" + report.PowerPlanName;

                if (timeWindowEnd > report.firstEventDateTime)
                {
                    timeWindowEnd = report.firstEventDateTime;
                }

                // Power data is fetched for every report, though only a new group uses it.
                PowerData powerdata = this._RDBHandler.GetECPPowerData(report.ECPName, report.ServerId);
                if (ecpReports.ContainsKey(ecp))
                {
                    ecpReports[ecp].wksCount += 1;

                    // Rounding through text to two decimals makes group totals match the values
                    // shown per workstation.
                    ecpReports[ecp].totalEnergySaved += double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    ecpReports[ecp].totalSavings += double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                }
                else
                {

                    // A new group takes its wattages and price from the first report that creates
                    // it.
                    ECPReportData data = new ECPReportData();
                    data.ECPName = report.ECPName;
                    data.MonitorOn = powerdata.MonitorOnPowerW;
                    data.MonitorStandby = powerdata.MonitorStandbyPowerW;
                    data.PcOn = powerdata.ComputerOnPowerW;
                    data.PcStandby = powerdata.ComputerStandbyPowerW;
                    // The price is looked up by the first report's workstation name and stored on
                    // the fetched power data.
                    powerdata.ElectrictyPriceMoneyUnitsPerKWh = this._RDBHandler.GetElectrictyPriceMoneyUnitsPerKWh(report.wksName);
                    float cost = powerdata.ElectrictyPriceMoneyUnitsPerKWh;
                    // Multiplied by 100 and shown with up to three decimals. Example: 0.12345
                    // becomes 12.345.
                    cost *= 100;
                    data.EnergyCost = float.Parse(cost.ToString("0.###"));
                    data.totalEnergySaved = double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    data.totalSavings = double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                    data.wksCount = 1;
                    ecpReports.Add(ecp, data);
                }

                // Power plan groups also sum energy consumed.
                if (powerPlanReports.ContainsKey(powerPlan))
                {
                    powerPlanReports[powerPlan].wksCount += 1;
                    powerPlanReports[powerPlan].totalEnergyConsumed += double.Parse(report.energyConsumedInKWHUnits.ToString("F2"));
                    powerPlanReports[powerPlan].totalEnergySaved += double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    powerPlanReports[powerPlan].totalSavings += double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                }
                else
                {
                    PowerPlanData data = new PowerPlanData();
                    data.PowerPlanName = report.PowerPlanName;
                    data.wksCount = 1;
                    data.totalEnergyConsumed = double.Parse(report.energyConsumedInKWHUnits.ToString("F2"));
                    data.totalEnergySaved = double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    data.totalSavings = double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                    powerPlanReports.Add(powerPlan, data);
                }

                // Reports are added in input order, keeping any ranking done before.
                overallReportInfo.Reports.Add(report);
            }

            // These replace any groups the info object held before.
            overallReportInfo.ECPReports = ecpReports;
            overallReportInfo.PowerPlanReports = powerPlanReports;
            overallReportInfo.CustomGroupReports = customGroupReports;
        }

        /// <summary>
        /// Version 2 grouping: like version 1 but with policies instead of power plans and without
        /// an ECP price.
        /// </summary>
        private void GetOverallReportInfo_V2(List<ReportData> listReportData, ref OverallReportInfo overallReportInfo)
        {

            Dictionary<string, PolicyData> policyReports = new Dictionary<string, PolicyData>();
            Dictionary<string, ECPReportData> ecpReports = new Dictionary<string, ECPReportData>();
            Dictionary<string, CustomGroupData> customGroupReports = new Dictionary<string, CustomGroupData>();
            string ecp = "";
            string policy = "";
            overallReportInfo.Reports = new List<ReportData>();

            DateTime timeWindowEnd = overallReportInfo.timeWindowEnd;

           
            foreach (ReportData report in listReportData)
            {
                ecp = report.ServerId + "_" + report.ECPName;
                // Policy key of server id and policy name, like the ECP key.
                policy = report.ServerId + "_" + report.PolicyName;

                if (timeWindowEnd > report.firstEventDateTime)
                {
                    timeWindowEnd = report.firstEventDateTime;
                }

                PowerData powerdata = this._RDBHandler.GetECPPowerData(report.ECPName, report.ServerId);
                if (ecpReports.ContainsKey(ecp))
                {
                    ecpReports[ecp].wksCount += 1;

                    ecpReports[ecp].totalEnergySaved += double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    ecpReports[ecp].totalSavings += double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                }
                else
                {

                    // New ECP groups take wattages from the first report's power data; no price is
                    // looked up.
                    ECPReportData data = new ECPReportData();
                    data.ECPName = report.ECPName;
                    data.MonitorOn = powerdata.MonitorOnPowerW;
                    data.MonitorStandby = powerdata.MonitorStandbyPowerW;
                    data.PcOn = powerdata.ComputerOnPowerW;
                    data.PcStandby = powerdata.ComputerStandbyPowerW;
                    data.totalEnergySaved = double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    data.totalSavings = double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                    data.wksCount = 1;
                    ecpReports.Add(ecp, data);
                }

                // Policy groups sum count, energy consumed, energy saved and savings, each rounded
                // to two decimals first.
                if (policyReports.ContainsKey(policy))
                {
                    policyReports[policy].wksCount += 1;
                    policyReports[policy].totalEnergyConsumed += double.Parse(report.energyConsumedInKWHUnits.ToString("F2"));
                    policyReports[policy].totalEnergySaved += double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    policyReports[policy].totalSavings += double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                }
                else
                {
                    PolicyData data = new PolicyData();
                    data.PolicyName = report.PolicyName;
                    data.wksCount = 1;
                    data.totalEnergyConsumed = double.Parse(report.energyConsumedInKWHUnits.ToString("F2"));
                    data.totalEnergySaved = double.Parse(report.energySavedInKWHUnits.ToString("F2"));
                    data.totalSavings = double.Parse(report.savingsInMoneyUnits.ToString("F2"));
                    policyReports.Add(policy, data);
                }

                // The list is rebuilt in input order, as in version 1.
                overallReportInfo.Reports.Add(report);
            }

            // Power plan groups are not set here; V2 writers read PolicyReports.
            overallReportInfo.ECPReports = ecpReports;
            overallReportInfo.PolicyReports = policyReports;
            overallReportInfo.CustomGroupReports = customGroupReports;
        }

        private void SplitCurrentEventIntoPerDayEvents(DateTime lastEventTime, DateTime currEventTime, out List<DateTime> currEventTimeParts)
        {
            // Parts are the end times of consecutive intervals, starting from lastEventTime.
            currEventTimeParts = new List<DateTime>();

            // any event is counted from midnight to midnight
            DateTime lastEventTimeMidnight = lastEventTime.Date;

            // Adds each midnight after lastEventTime's day up to currEventTime's day. For the same
            // day the loop adds nothing.
            while (lastEventTimeMidnight < currEventTime.Date)
            {
                lastEventTimeMidnight = lastEventTimeMidnight.AddDays(1);
                currEventTimeParts.Add(lastEventTimeMidnight);
            }

            // this indicates that the last event was on a day different than the current event. 
            currEventTimeParts.Add(currEventTime);

            return;
        }

        private List<CostTimeSplit> SplitCostEventTime(DateTime currEventTime, DateTime lastEventTime, WeekdaysCostTimeSlots weekdaysCostTimeSlots)
        {
            List<CostTimeSplit> costTimeSplit = new List<CostTimeSplit>();

            // All minute values below are counted from this midnight.
            DateTime lastEventMidnight = new DateTime(lastEventTime.Year, lastEventTime.Month, lastEventTime.Day, 0, 0, 0);

            // Example: a last event at 06:00 gives 360 minutes; a current event at 20:00 the same
            // day gives 1200.
            double lastEventMinutes = (lastEventTime - lastEventMidnight).TotalMinutes;
            double currEventMinutes = (currEventTime - lastEventMidnight).TotalMinutes;

            // Turns the weekday into a one-bit value: Sunday gives 1, Monday 2, Saturday 64, cast
            // to DaysOfTheWeek for the lookup.
            DaysOfTheWeek daysOfTheWeek = (DaysOfTheWeek)(int)Math.Pow(2, (int)lastEventMidnight.DayOfWeek);

            // The slots of the last event's weekday price the whole piece, so callers first split
            // at midnight.
            DayCostTimeSlots dayCostTimeSlots = weekdaysCostTimeSlots.Data[daysOfTheWeek];

            // Set once the first overlapping slot has produced a piece.
            bool lastEventSent = false;

            // Slots are used in the order the table holds them. Example: slots 0–480 at A,
            // 480–1080 at B and 1080–1440 at C, from 360 to 1200, give pieces ending at 08:00 at
            // A, 18:00 at B and 20:00 at C.
            foreach (CostTimeSlot time in dayCostTimeSlots.CostTimeSlots)
            {
                // Both ends are inclusive, so a slot ending exactly at the last event gives a
                // zero-length piece that adds no time.
                if (time.EndTimeInMinutes >= lastEventMinutes && time.StartTimeInMinutes <= currEventMinutes)
                {
                    CostTimeSplit cost = new CostTimeSplit();

                    // The first overlapping slot ends at its own end or at the current event,
                    // whichever is earlier.
                    if (lastEventSent == false)
                    {
                        // When the first slot already reaches past the current event, the single
                        // piece ends at the current event.
                        double endTimeInMinutes = (time.EndTimeInMinutes > currEventMinutes) ? currEventMinutes : time.EndTimeInMinutes;
                        cost.EventTime = lastEventMidnight.AddMinutes(endTimeInMinutes);
                        cost.PowerCostId = time.PowerCostId;
                        cost.PowerCost = time.PowerCost;
                        costTimeSplit.Add(cost);
                        lastEventSent = true;
                    }
                    else if (time.EndTimeInMinutes <= currEventMinutes)
                    {
                        // A middle slot that ends before the current event produces a piece ending
                        // at the slot's end.
                        cost.EventTime = lastEventMidnight.AddMinutes(time.EndTimeInMinutes);
                        cost.PowerCostId = time.PowerCostId;
                        cost.PowerCost = time.PowerCost;
                        costTimeSplit.Add(cost);
                    }
                    else if (time.EndTimeInMinutes > currEventMinutes)
                    {
                        // A slot reaching past the current event produces the last piece, ending
                        // at the current event.
                        cost.EventTime = lastEventMidnight.AddMinutes(currEventMinutes);
                        cost.PowerCostId = time.PowerCostId;
                        cost.PowerCost = time.PowerCost;
                        costTimeSplit.Add(cost);
                        // No later slot can overlap, so the loop stops.
                        break;
                    }
                }
            }
            // Each piece's EventTime is the end of an interval priced at PowerCost; the caller
            // counts from its LastEventTime to that end and then advances LastEventTime.
            return costTimeSplit;
        }

        #endregion
    }
}
