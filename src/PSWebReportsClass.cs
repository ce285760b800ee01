using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;
using System.Web.UI.DataVisualization.Charting;
using System.Collections;
using System.Web.Security;
using GridViewWithPager;

namespace PSWebReports
{
    public class ReportGenerationArgs
    {
        // CAUTION: No nullable fields
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public String ReportName { get; set; }
        public PSReportType ReportType { get; set; }
        public Boolean IncludeDetailedReport { get; set; } 
        public Boolean IncludeWksName { get; set; }
        public Boolean IncludeWksIpAddress { get; set; }
        public Boolean IncludeWksMACAddress { get; set; }
        public Boolean OpenInDefaultBrowser { get; set; }
        public Boolean ReportOnEventsBetween { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public String ReportWeekDays { get; set; }
        public String ReportTimespanAndWeekdays { get; set; }
        public String XsltFile { get; set; }
        public int NoOfWksReport { get; set; }
        public  bool FromHomePage { get; set; }
        public PSCustomReportType PSCustomReportType { get; set; }
    }

    public static class Constants
    {
        public const double CO2EquivalentFactor = 0.00068956;
        public const double PlantingEquivalentFactor = 0.00014702771855010658;
        public const double OilOfBarrelsEquivalentFactor = 0.0016036279069767442;
        public const double CarsOffTheRoadEquivalentFactor = 0.0001352078431372549;
        public static DateTime MinSQLDate = new DateTime(1971, 1, 1);
        public static string ProductIdGuid = "{93B64489-596E-4822-9C53-C072BECB3085}";
    }
    
    internal class ExtractCostTimeSlotsInfo
    {
        /// <summary>
        /// Returns the lowest bit index, from 0 to 6, set in any event's Weekdays mask. It also
        /// returns 0 when no event sets any of the low seven bits.
        /// </summary>
        private static int GetDayOfWeekWithAtleastOneCostEvent(List<EnergyCostEvent> lstCostEvent)
        {
            int dayOfWeek = 0;
            for (int index = 0; index < 7; ++index)
            {
                foreach (EnergyCostEvent costEvent in lstCostEvent)
                {
                    if ((costEvent.Weekdays & (1 << index)) > 0)
                    {
                        dayOfWeek = index;
                        return dayOfWeek;
                    }
                    
                }
            }
            return dayOfWeek;
        }



        public static WeekdaysCostTimeSlots ExtractCostTimeSlotsInfoFromCostEvents(List<EnergyCostEvent> lstCostEvent)
        {
            WeekdaysCostTimeSlots reportDayCostTimeSlots = new WeekdaysCostTimeSlots();

            if (lstCostEvent.Count == 0)
                return reportDayCostTimeSlots;


            // Start from the lowest weekday index (0 = bit 0) that has at least one cost event.
            // The walk then covers all seven days and wraps around, so the cost still in effect at
            // the end of the week carries into the next day's slots.
            int dayOfWeek = GetDayOfWeekWithAtleastOneCostEvent(lstCostEvent);
            int StartDayOfWeek = dayOfWeek;

            // These carry the most recent cost across day boundaries. A day with no event at
            // minute 0 keeps using the cost from the last event of the day before.
            int LastUsedPowerCostId = 0;
            float LastUsedPowerCost = 0;

            // Loop for each day of the week
            do
            {
                // DaysOfTheWeek is used as a bit flag: index 3 maps to value 8.
                DaysOfTheWeek PSweekday = (DaysOfTheWeek)((int)Math.Pow(2,dayOfWeek));

                // Keys are minutes from midnight. If two events on the same weekday share a start
                // time, SortedList.Add throws.
                SortedList<int, PowerCostDetails> SortedStartTimePerDay = GetSortedStartTimePerDay(lstCostEvent, PSweekday);

                DayCostTimeSlots dayCostTimeSlots = new DayCostTimeSlots();
                dayCostTimeSlots.DaysOfTheWeek = PSweekday;

                int LastEndTime = 0;

                // The loop runs one step past the last key (index == Count) so that a closing slot
                // ending at 24*60 is emitted. For example, events at 0 and 480 on a day give slots
                // [0,480) and [480,1440).
                for (int index = 0; index <= SortedStartTimePerDay.Keys.Count; index++)
                {

                    // An event at minute 0 opens no slot, because no earlier slot would end there.
                    // It only sets the cost for the first slot of the day.
                    if (SortedStartTimePerDay.Keys.Count != index && SortedStartTimePerDay.Keys[index] == 0)
                    {
                        LastUsedPowerCostId = SortedStartTimePerDay.Values[index].PowerCostId;
                        LastUsedPowerCost = SortedStartTimePerDay.Values[index].PowerCost;
                        continue;
                    }

                    CostTimeSlot costTimeSlot = new CostTimeSlot();
                    costTimeSlot.PowerCostId = LastUsedPowerCostId;
                    costTimeSlot.PowerCost = LastUsedPowerCost;
                    costTimeSlot.StartTimeInMinutes = LastEndTime;

                    if (SortedStartTimePerDay.Keys.Count == index)
                        costTimeSlot.EndTimeInMinutes = 24 * 60;
                    else
                    {
                        // Each event's start time closes the slot before it. The event's own cost
                        // then applies to the slot that opens here.
                        costTimeSlot.EndTimeInMinutes = SortedStartTimePerDay.Keys[index];
                        LastEndTime = costTimeSlot.EndTimeInMinutes;

                        LastUsedPowerCostId = SortedStartTimePerDay.Values[index].PowerCostId;
                        LastUsedPowerCost = SortedStartTimePerDay.Values[index].PowerCost;
                    }

                    dayCostTimeSlots.CostTimeSlots.Add(costTimeSlot);
                    
                }

                // Only the first entry per weekday is kept; a second one for the same day is
                // ignored.
                reportDayCostTimeSlots.AddDayCostTimeSlots(dayCostTimeSlots);
                dayOfWeek++;

                if (dayOfWeek == 7)
                    dayOfWeek = 0;

            } while (dayOfWeek != StartDayOfWeek);

            // After the wrap, dayOfWeek is back at the start day. That day's first slot was built
            // before any later day had been seen, so unless an event at minute 0 set its cost, it
            // is now given the cost left over from the end of the week.
            DaysOfTheWeek CurWeekDay = (DaysOfTheWeek)((int)Math.Pow(2, dayOfWeek));
            if (!GetSortedStartTimePerDay(lstCostEvent, CurWeekDay).ContainsKey(0))
                reportDayCostTimeSlots.UpdateFirstEventPowerCostId(CurWeekDay,
                                                                   LastUsedPowerCostId, LastUsedPowerCost);

            return reportDayCostTimeSlots;
        }


        /// <summary>
        /// Sort Start time of each day of the week in ascending order
        /// </summary>
        private static SortedList<int, PowerCostDetails> GetSortedStartTimePerDay
            (List<EnergyCostEvent> lstCostEvent, DaysOfTheWeek Day)
        {
            SortedList<int, PowerCostDetails> timeCostMap = new SortedList<int, PowerCostDetails>();

            foreach (EnergyCostEvent costEvent in lstCostEvent)
            {
                // Tests whether the event's weekday mask includes this day's bit.
                if ((costEvent.Weekdays & (int)Day) > 0)
                {
                    timeCostMap.Add
                        (costEvent.StartTime, new PowerCostDetails 
                        { PowerCostId = costEvent.PowerCostId, PowerCost = costEvent.Cost });
                }
            }

            return timeCostMap;
        }
    }

    public class CostTimeSlot
    {
        public int PowerCostId { get; set; }

        public float PowerCost { get; set; }

        public int StartTimeInMinutes { get; set; }

        public int EndTimeInMinutes { get; set; }


        //In Custom report PowercostId 1 with Emprical data is used as default to cover 24 * 60 (full day)
        public CostTimeSlot()
        {
            this.PowerCostId = 1;
            this.PowerCost = 0.09f;

            this.StartTimeInMinutes = 0;
            this.EndTimeInMinutes = 24 * 60;
        }
    }

    public class DayCostTimeSlots
    {
        public DaysOfTheWeek DaysOfTheWeek { get; set; }

        public List<CostTimeSlot> CostTimeSlots { get; set; }

        public DayCostTimeSlots()
        {
            CostTimeSlots = new List<CostTimeSlot>();
        }
    }

    public class WeekdaysCostTimeSlots
    {
        private Dictionary<DaysOfTheWeek, DayCostTimeSlots> _Data;

        public Dictionary<DaysOfTheWeek, DayCostTimeSlots> Data
        {
            get { return _Data; }
        }

        public WeekdaysCostTimeSlots()
        {
            _Data = new Dictionary<DaysOfTheWeek, DayCostTimeSlots>();
        }

        public void AddDayCostTimeSlots(DayCostTimeSlots dayCostTimeSlots)
        {
            if (!this._Data.ContainsKey(dayCostTimeSlots.DaysOfTheWeek))
            {
                this._Data.Add(dayCostTimeSlots.DaysOfTheWeek, dayCostTimeSlots);
            }
        }

        /// <summary>
        /// Touches only the first slot, and does nothing if the day is missing or has no slots.
        /// </summary>
        internal void UpdateFirstEventPowerCostId(DaysOfTheWeek dayOfTheWeek, int powerCostId, float powerCost)
        {
            if (this._Data.ContainsKey(dayOfTheWeek) && this._Data[dayOfTheWeek].CostTimeSlots.Count > 0)
            {
                this._Data[dayOfTheWeek].CostTimeSlots[0].PowerCostId = powerCostId;
                this._Data[dayOfTheWeek].CostTimeSlots[0].PowerCost = powerCost;
            }
        }
    }

   

    public class CostTimeSplit
    {
        public DateTime EventTime;
        public int PowerCostId;
        public float PowerCost;
    }


    public class PowerCostDetails
    {
        public int PowerCostId;
        public float PowerCost;
    }


    public class WorkstationReportGenerator
    {
        private Dictionary<int, float> _powerCosts;
        ReportGenerationArgs _reportGenerationArgs;
        Dictionary<int, WorkstationPowerValues> _workstationTotals =
            new Dictionary<int, WorkstationPowerValues>();
        Dictionary<int, PowerSaveWorkstationInfo> _workstationInfo;
        EPowerSaveMode _PowerSaveReportMode;

        public Dictionary<int, WorkstationPowerValues> WorkstationTotals
        {
            get { return _workstationTotals; }
        }


        public int NumWorkstationsProcessed
        {
            get { return _workstationTotals.Keys.Count; }
        }


        public EPowerSaveMode PowerSaveReportMode
        {
            get { return _PowerSaveReportMode; }
            set { _PowerSaveReportMode = value; }
        }

        /// <summary>
        /// Called by the report generation routines to process each usage event
        /// recorded in the database. We accumulate the different values for each
        /// workstation into a dictionary. The dictionary is indexed by the workstation
        /// ID for quick lookup.
        /// </summary>
        public void ProcessSavingsRecord(PowerSavingsSummary savingsRecord)
        {
            WorkstationPowerValues workstationPowerValues;
            double powerCost = 0;

            if (_reportGenerationArgs.ReportOnEventsBetween)
            {
                //In case of report on events between
                //1. Check if power save record day of week is in selected days of week
                //2. Check if power save record has atleast one minute between selected time intervals
                //    a. If it is between only part of the day then apply correction factor.
                //    b. If it's full day then no correction factor applicable.
                
                //Check if the event occured in one of the selected days of the week
                if(!_reportGenerationArgs.ReportWeekDays.Contains(((int)savingsRecord.SummaryDate.DayOfWeek).ToString()))
                    return;

                //Check the applicable time of the each day and apply scaling factor to savings value
                double scalingFactor = GetScalingFactor(savingsRecord);

                //Event not in selected time interval
                if (scalingFactor.Equals(0))
                    return;

                //Scaling factor of 1 for the company work hours
                if (!scalingFactor.Equals(1) && !scalingFactor.Equals(double.NaN))
                {
                    int Value;
                    //recalculate the monitor standby
                    Value = Convert.ToInt32(savingsRecord.MonitorStandby.TotalSeconds * scalingFactor);
                    savingsRecord.MonitorStandby = new TimeSpan(0, 0, Value);

                    //recalculate the computer standby
                    Value = Convert.ToInt32(savingsRecord.ComputerStandby.TotalSeconds * scalingFactor);
                    savingsRecord.ComputerStandby = new TimeSpan(0, 0, Value);

                    //recalculate the computer off
                    Value = Convert.ToInt32(savingsRecord.ComputerOff.TotalSeconds * scalingFactor);
                    savingsRecord.ComputerOff = new TimeSpan(0, 0, Value);

                    //recalculate the power saved
                    savingsRecord.PowerSaved = savingsRecord.PowerSaved * scalingFactor;
                }

                // With ReportOnEventsBetween set, cost comes from the per-id table. If the id is
                // missing or the table is not set, the cost is 0 and savings add nothing.
                if (this._powerCosts != null)
                {
                    if (this._powerCosts.ContainsKey(savingsRecord.PowerCostId))
                        powerCost = this._powerCosts[savingsRecord.PowerCostId];
                }
            }
            else
            {
                // Otherwise the record's own per-kWh rate is used.
                powerCost = savingsRecord.CostPerKwHValue;
            }
             

            // See if we've got any totals for this workstation
            if (!_workstationTotals.ContainsKey(savingsRecord.WorkstationIdCode))
            {
                workstationPowerValues = new WorkstationPowerValues();
                _workstationTotals[savingsRecord.WorkstationIdCode] = workstationPowerValues;
            }
            else
            {
                workstationPowerValues = _workstationTotals[savingsRecord.WorkstationIdCode];
            }

            workstationPowerValues.MonitorStandbyTime += savingsRecord.MonitorStandby;
            workstationPowerValues.ComputerStandbyTime += savingsRecord.ComputerStandby;
            workstationPowerValues.ComputerOff += savingsRecord.ComputerOff;

            workstationPowerValues.AccumulatedPowerSaved += savingsRecord.PowerSaved;
            // The cost is applied to the power after scaling, so money stays in proportion to the
            // counted hours.
            workstationPowerValues.AccumulatedSavings += savingsRecord.PowerSaved * powerCost;
        }


        /// <summary>
        /// Like ProcessSavingsRecord, but only power saved and its cost are totalled, with no time
        /// fields.
        /// </summary>
        public void ProcessTopBottomSavingsRecord(PowerSavingsSummary savingsRecord)
        {
            WorkstationPowerValues workstationPowerValues;
            double powerCost = 0;

            if (_reportGenerationArgs.ReportOnEventsBetween)
            {
                //In case of report on events between
                //1. Check if power save record day of week is in selected days of week
                //2. Check if power save record has atleast one minute between selected time intervals
                //    a. If it is between only part of the day then apply correction factor.
                //    b. If it's full day then no correction factor applicable.

                //Check if the event occured in one of the selected days of the week
                if (!_reportGenerationArgs.ReportWeekDays.Contains(((int)savingsRecord.SummaryDate.DayOfWeek).ToString()))
                    return;

                //Check the applicable time of the each day and apply scaling factor to savings value
                double scalingFactor = GetScalingFactor(savingsRecord);

                //Event not in selected time interval
                if (scalingFactor.Equals(0))
                    return;

                //Scaling factor of 1 for the company work hours
                if (!scalingFactor.Equals(1) && !scalingFactor.Equals(double.NaN))
                {
                    //recalculate the power saved
                    savingsRecord.PowerSaved = savingsRecord.PowerSaved * scalingFactor;
                }

                if (this._powerCosts != null)
                {
                    if (this._powerCosts.ContainsKey(savingsRecord.PowerCostId))
                        powerCost = this._powerCosts[savingsRecord.PowerCostId];
                }
            }
            else
            {
                powerCost = savingsRecord.CostPerKwHValue;
            }


            // See if we've got any totals for this workstation
            if (!_workstationTotals.ContainsKey(savingsRecord.WorkstationIdCode))
            {
                workstationPowerValues = new WorkstationPowerValues();
                _workstationTotals[savingsRecord.WorkstationIdCode] = workstationPowerValues;
            }
            else
            {
                workstationPowerValues = _workstationTotals[savingsRecord.WorkstationIdCode];
            }

            workstationPowerValues.AccumulatedPowerSaved += savingsRecord.PowerSaved;
            workstationPowerValues.AccumulatedSavings += savingsRecord.PowerSaved * powerCost;
        }


        public void ProcessConsumptionRecord(PowerConsumptionSummary consumptionRecord)
        {
            WorkstationPowerValues workstationPowerValues;
            
            double powerCost = 0;
                     
            if (_reportGenerationArgs.ReportOnEventsBetween)
            {
                //In case of report on events between
                //1. Check if power save record day of week is in selected days of week
                //2. Check if power save record has atleast one minute between selected time intervals
                //    a. If it is between only part of the day then apply correction factor.
                //    b. If it's full day then no correction factor applicable.

                //Check if the event occured in one of the selected days of the week
                if (!_reportGenerationArgs.ReportWeekDays.Contains(((int)consumptionRecord.SummaryDate.DayOfWeek).ToString()))
                    return;

                //Check the applicable time of the each day and apply scaling factor to savings value
                double scalingFactor = GetScalingFactor(consumptionRecord);

                //Event not in selected time interval
                if (scalingFactor.Equals(0))
                    return;

                //Scaling factor of 1 for the company work hours
                if (!scalingFactor.Equals(1) && !scalingFactor.Equals(double.NaN))
                {
                    //recalculate the power consumptione
                    consumptionRecord.PowerConsumed = consumptionRecord.PowerConsumed * scalingFactor;
                }

                // Unlike the savings methods, this does not check _powerCosts for null, so
                // SetPowerCostInfo must be called first when ReportOnEventsBetween is set.
                if (this._powerCosts.ContainsKey(consumptionRecord.PowerCostId))
                    powerCost = this._powerCosts[consumptionRecord.PowerCostId];
            }
            else
            {
                powerCost = consumptionRecord.CostPerKwHValue;
            }

            // See if we've got any totals for this workstation
            if (!_workstationTotals.ContainsKey(consumptionRecord.WorkstationIdCode))
            {
                workstationPowerValues = new WorkstationPowerValues();
                _workstationTotals[consumptionRecord.WorkstationIdCode] = workstationPowerValues;
            }
            else
            {
                workstationPowerValues = _workstationTotals[consumptionRecord.WorkstationIdCode];
            }


            workstationPowerValues.AccumulatedPowerConsumed += consumptionRecord.PowerConsumed;
            workstationPowerValues.AccumulatedConsumptions += consumptionRecord.PowerConsumed * powerCost;
        }


        /// <summary>
        /// Totals only power consumed, with no cost.
        /// </summary>
        public void ProcessTopBottomConsumptionRecord(PowerConsumptionSummary consumptionRecord)
        {
            WorkstationPowerValues workstationPowerValues;

            if (_reportGenerationArgs.ReportOnEventsBetween)
            {
                //In case of report on events between
                //1. Check if power save record day of week is in selected days of week
                //2. Check if power save record has atleast one minute between selected time intervals
                //    a. If it is between only part of the day then apply correction factor.
                //    b. If it's full day then no correction factor applicable.

                //Check if the event occured in one of the selected days of the week
                if (!_reportGenerationArgs.ReportWeekDays.Contains(((int)consumptionRecord.SummaryDate.DayOfWeek).ToString()))
                    return;

                //Check the applicable time of the each day and apply scaling factor to savings value
                double scalingFactor = GetScalingFactor(consumptionRecord);

                //Event not in selected time interval
                if (scalingFactor.Equals(0))
                    return;

                //Scaling factor of 1 for the company work hours
                if (!scalingFactor.Equals(1) && !scalingFactor.Equals(double.NaN))
                {
                    //recalculate the power consumptione
                    consumptionRecord.PowerConsumed = consumptionRecord.PowerConsumed * scalingFactor;
                }
            }


            // See if we've got any totals for this workstation
            if (!_workstationTotals.ContainsKey(consumptionRecord.WorkstationIdCode))
            {
                workstationPowerValues = new WorkstationPowerValues();
                _workstationTotals[consumptionRecord.WorkstationIdCode] = workstationPowerValues;
            }
            else
            {
                workstationPowerValues = _workstationTotals[consumptionRecord.WorkstationIdCode];
            }

            
            workstationPowerValues.AccumulatedPowerConsumed += consumptionRecord.PowerConsumed;
        }


        
        /// <summary>
        /// Maps PowerCostId to cost per kWh; it is used only when ReportOnEventsBetween is set.
        /// </summary>
        internal void SetPowerCostInfo(Dictionary<int, float> powerCosts)
        {
            _powerCosts = powerCosts;
        }


        /// <summary>
        /// Provides each workstation's LastEventTime, which stands in for the end of a record that
        /// is still open.
        /// </summary>
        internal void SetWorkstationInfo(Dictionary<int, PowerSaveWorkstationInfo> workstationInfo)
        {
            _workstationInfo = workstationInfo;
        }

      
        // Used when generating any type of report
        public ReportGenerationArgs ReportGenerationArguments
        {
            set { _reportGenerationArgs = value; }
        }


        /// <summary>
        /// Check the application time of the power config event w.r.t the modified report interval.
        /// Also apply scalign factor i.e. ratio of applicable time / total duration of the event to
        /// calculate the adjusted power saved.
        /// </summary>
        private double GetScalingFactor(WorkstationPowerRecord workstationPowerRecord)
        {
            TimeSpan dbStartTime = new TimeSpan(0, workstationPowerRecord.StartMinutes, 0);
            TimeSpan dbEndTime = new TimeSpan(0, workstationPowerRecord.EndMinutes, 0);

            //Set the end time of the event which is still open
            if (dbEndTime == TimeSpan.Zero && this._workstationInfo.ContainsKey(workstationPowerRecord.WorkstationIdCode))
            {
                //Consumption record will have EndMinutes as 0 if it was left open 
                dbEndTime = this._workstationInfo[workstationPowerRecord.WorkstationIdCode].LastEventTime.TimeOfDay;
            }

            // If the end is not replaced, the duration can be zero or negative, and the ratio then
            // becomes NaN or negative.
            TimeSpan dbDuration = dbEndTime - dbStartTime;
            TimeSpan applicableTimeForPowerRecord = TimeSpan.Zero;

            //Handle the scenario when reporting time window doesn't fall in single day
            //Eg. 19:13 to 23:59 and 0:00 to 18:13 etc.
            if (_reportGenerationArgs.StartTime > _reportGenerationArgs.EndTime)
            {
                TimeSpan quietIntervalStartTime = new TimeSpan(24, 0, 0);
                TimeSpan quietIntervalEndTime = new TimeSpan(0, 0, 0);

                applicableTimeForPowerRecord =
                    GetApplicableTimeSpan(dbStartTime, dbEndTime, _reportGenerationArgs.StartTime, quietIntervalStartTime);

                applicableTimeForPowerRecord +=
                    GetApplicableTimeSpan(dbStartTime, dbEndTime, quietIntervalEndTime, _reportGenerationArgs.EndTime);
            }
            else
            {
                //Handle the normal case where the report time window fall in a single day
                applicableTimeForPowerRecord =
                    GetApplicableTimeSpan(dbStartTime, dbEndTime, _reportGenerationArgs.StartTime, _reportGenerationArgs.EndTime);
            }

            return applicableTimeForPowerRecord.TotalMinutes / dbDuration.TotalMinutes;
        }

        /// <summary>
        /// Returns the overlap of the record interval and the report interval, or zero when they
        /// only touch or do not meet.
        /// </summary>
        private TimeSpan GetApplicableTimeSpan(TimeSpan savingsStartTime,
            TimeSpan savingsEndTime, TimeSpan reportsStartTime, TimeSpan reportsEndTime)
        {
            TimeSpan applicableTimeSpan = TimeSpan.Zero;

            // case where there is no overlap
            if (savingsEndTime <= reportsStartTime || savingsStartTime >= reportsEndTime)
                return applicableTimeSpan;

            // savings start < reports start and savings end < reports end
            if (savingsStartTime <= reportsStartTime && savingsEndTime <= reportsEndTime)
                applicableTimeSpan = savingsEndTime - reportsStartTime;

            // savings start > reports start and savings end > reports end
            else if (savingsStartTime >= reportsStartTime && savingsEndTime >= reportsEndTime)
                applicableTimeSpan = reportsEndTime - savingsStartTime;

            //Savings falls completely in corporate work hours
            else if (savingsStartTime > reportsStartTime && savingsEndTime < reportsEndTime)
                applicableTimeSpan = savingsEndTime - savingsStartTime;
            
            //Savings falls partially in corporate work hour
            else if (savingsStartTime < reportsStartTime && savingsEndTime > reportsEndTime)
                applicableTimeSpan = reportsEndTime - reportsStartTime;

            return applicableTimeSpan;
        }

        

    }

    public class ReportingParser
    {
        /// <summary>
        /// Parses the input query string passed via the URL for a given report and returns the 
        /// report parameters in a class of its own.
        /// </summary>        
        public static ReportParameters GetReportParameters(HttpRequest Request, HttpResponse Response)
        {
            ReportParameters reportParam = new ReportParameters();
            try
            {
                // Set report name                
                String timeWeekdays = "";
                
                if (Request.QueryString.Get("RT") != null)
                {
                    if (Request.QueryString.Get("RT") == "0")
                    {
                        // RT "0" means full operation; any other value counts as audit only.
                        reportParam.Name = "Full operation reports";
                    }
                    else
                    {
                        reportParam.Name = "Audit only reports";
                    }
                }

                if (Request.QueryString.Get("CRT") != null)
                {
                    reportParam.ReportType = Convert.ToInt32(Request.QueryString.Get("CRT"));
                }

                // Set date range info
                // format is hardcoded to mm/dd/yyyy since mmddyyyy is used in url
                if (Request.QueryString.Get("DR") != null)
                {
                    string dateRange = Request.QueryString.Get("DR");
                    // DR holds two dates separated by ';', each in "M/d/yyyy h:m:s tt" with the
                    // invariant culture. A missing second part throws.
                    string[] dates = dateRange.Split(new char[] { ';' });
                    reportParam.FromDate = DateTime.ParseExact(dates[0], "M/d/yyyy h:m:s tt", CultureInfo.InvariantCulture);
                    // The from date is cut to midnight so that the whole first day is included.
                    reportParam.FromDate = reportParam.FromDate.Date;

                    DateTime toDate = DateTime.ParseExact(dates[1], "M/d/yyyy h:m:s tt", CultureInfo.InvariantCulture);

                    // A past end date is pushed to 23:59:59 to include the whole day. Today's date
                    // keeps its given time so the range does not reach into the future.
                    if (DateTime.Now.Date > toDate.Date)
                        toDate = new DateTime(toDate.Year, toDate.Month, toDate.Day, 23, 59, 59);
                    
                    reportParam.ToDate = toDate;

                   


                }


                if (Request.QueryString.Get("TR") != null)
                {
                    string timeRange = Request.QueryString.Get("TR");

                    if (timeRange != "")
                    {
                        // TR holds 12-hour times such as "9:30 AM;5:00 PM". These are turned into
                        // 24-hour strings before TimeSpan.Parse.
                        string[] times = timeRange.Split(new char[] { ';' });
                        reportParam.StartTime = TimeSpan.Parse(ConvertToStdTime(times[0]));
                        reportParam.EndTime = TimeSpan.Parse(ConvertToStdTime(times[1]));
                        timeWeekdays = times[0] + " to " + times[1];
                    }

                    // This is set even for an empty TR, in which case it shows the default times.
                    reportParam.StartEndTime = "Time: " + reportParam.StartTime.ToString() + " To " + reportParam.EndTime.ToString();
                }


                if ((Request.QueryString.Get("TR") != null) && (Request.QueryString.Get("WD") != null))
                {
                    // Filtering by hours only takes effect when both TR and WD are present and
                    // non-empty.
                    if (Request.QueryString.Get("TR") != "" && Request.QueryString.Get("WD") != "")
                    {
                        reportParam.ReportOnEventsBetween = true;
                    }
                    else
                        reportParam.ReportOnEventsBetween = false;
                }
                else
                    reportParam.ReportOnEventsBetween = false;


                
                                

                if (Request.QueryString.Get("ID") != null && Request.QueryString.Get("ID") != "")
                {
                    // ID is a flag string read by position: detailed report, name, IP, MAC. Fewer
                    // than four characters throws and leads to the redirect.
                    char[] includeParams = Request.QueryString.Get("ID").ToCharArray();
                    if (includeParams[0] == '1')
                    {
                        reportParam.IncludeDetailedReport = true;
                    }
                    else
                    {
                        reportParam.IncludeDetailedReport = false;
                    }

                    if (includeParams[1] == '1')
                    {
                        reportParam.IncludeWksName = true;
                    }
                    else
                    {
                        reportParam.IncludeWksName = false;
                    }

                    if (includeParams[2] == '1')
                    {
                        reportParam.IncludeWksIpAddress = true;
                    }
                    else
                    {
                        reportParam.IncludeWksIpAddress = false;
                    }

                    if (includeParams[3] == '1')
                    {
                        reportParam.IncludeWksMACAddress = true;
                    }
                    else
                    {
                        reportParam.IncludeWksMACAddress = false;
                    }
                }

                //Add week dayz
               
                string strWeekDays = "";
                if (Request.QueryString.Get("WD") != null)
                {
                    if (Request.QueryString.Get("WD") != "")
                    {
                        timeWeekdays += " (";

                        //Check the whether seven characters are coded in the url or not
                        //0100110 -> will indicate the Users have selected the check boxes Monday, Tuesday, Friday and Saturday
                        char[] weekDaysParams = Request.QueryString.Get("WD").ToCharArray();
                        for (int index = 0; index <= 6; index++)
                        {
                            if (weekDaysParams[index] == '1')
                            {
                                strWeekDays += index.ToString();

                                switch (index)
                                {
                                    case 0:
                                        timeWeekdays += " Su,";
                                        break;

                                    case 1:
                                        timeWeekdays += " Mo,";
                                        break;

                                    case 2:
                                        timeWeekdays += " Tu,";
                                        break;

                                    case 3:
                                        timeWeekdays += " We,";
                                        break;

                                    case 4:
                                        timeWeekdays += " Th,";
                                        break;

                                    case 5:
                                        timeWeekdays += " Fr,";
                                        break;

                                    case 6:
                                        // Saturday has no trailing comma; the trim below removes
                                        // the comma left by any other last day.
                                        timeWeekdays += " Sa";
                                        break;
                                }
                            }
                        }

                        //Remove the comma if it's the last character
                        if (timeWeekdays.LastIndexOf(',') == timeWeekdays.Length - 1)
                        {
                            timeWeekdays = timeWeekdays.Remove(timeWeekdays.LastIndexOf(','));
                        }
                        timeWeekdays += ")";
                      
                    }
                    reportParam.ReportWeekDays = strWeekDays;
                }
                reportParam.ReportTimespanAndWeekdays = timeWeekdays;
                
                //Add exported file Name
                if (Request.QueryString.Get("FN") != null)
                {
                    reportParam.ExportedFileName = Request.QueryString.Get("FN");
                }

                //Add export file Type
                if (Request.QueryString.Get("FT") != null)
                {
                    reportParam.ExportedFileType = Request.QueryString.Get("FT");
                }
            }
            catch (Exception)
            {
                // Oops, this shouldn't happen. Allow the user to keep moving.
                Response.Redirect("Oops.aspx");
            }

            return reportParam;
        }

              
        private static String ConvertToStdTime(String time)
        {
            String returnTime = "";

			// An empty input gives an empty string, and TimeSpan.Parse would then throw.
			if (time != "")
			{
				// Expects "h:mm AM/PM" with a space before the marker. 12 AM maps to 00 and 12 PM
				// stays 12; for example, "1:15 PM" becomes "13:15:00".
				String[] modifiedTime = time.Remove(time.IndexOf(' ')).Split(new char[] { ':' });

				if (time.Contains("PM"))
				{
					if (modifiedTime[0] != "12")
					{
						returnTime = (Convert.ToInt32(modifiedTime[0]) + 12).ToString() + ":" + modifiedTime[1] + ":00";
					}
					else
						returnTime = modifiedTime[0] + ":" + modifiedTime[1] + ":00";
				}
				else
				{
					if (modifiedTime[0] == "12")
						returnTime = "00" + ":" + modifiedTime[1] + ":00";
					else
						returnTime = modifiedTime[0] + ":" + modifiedTime[1] + ":00";
				}
			}
            
            return returnTime;
        }


        /// <summary>
        /// Retrieves the report parameters for the 2 default (home page) reports based upon
        /// the passed in query string parameters.
        /// </summary>
        public static ReportParameters GetDefaultReportParameters(HttpRequest Request)
        {
            //default - first time in
            ReportParameters reportParam = new ReportParameters();

            // With no WN, an all-default parameter object is returned and none of the fixed values
            // at the end are applied.
            if (string.IsNullOrEmpty(Request.QueryString.Get("WN")))
                return reportParam;
			
            reportParam.Name = "Full operation reports";
            reportParam.ReportType = Convert.ToInt32(PSReportType.fullOperation);

            // The HttpMethod check skips date and file settings for anything but GET or POST. The
            // fixed fields below are still applied.
            if (Request.HttpMethod == "GET" || Request.HttpMethod == "POST")
            {
                String titleSearch = "";

                if (Request.QueryString.Get("WN")!=null)
                {
                    String widgetName = Request.QueryString.Get("WN");

                    // WN "1" to "5" picks the widget settings title. Any other value leaves the
                    // title empty.
                    if (widgetName == "1")
                    {
                        // Dashboard widget
                        titleSearch = "Overall Savings Settings";
                    }
                    else if (widgetName == "2")
                    {
                        // Dashboard widget
                        titleSearch = "Savings Trend Settings";
                    }
                    else if (widgetName == "3")
                    {
                        // Dashboard widget
                        titleSearch = "Hourly Power Savings Settings";
                    }
                    else if (widgetName == "4")
                    {
                        // Dashboard widget
                        reportParam.ReportType = Convert.ToInt32(PSReportType.topEnergySavers);
                        titleSearch = "Top Energy Savers Settings";
                    }
                    else if (widgetName == "5")
                    {
                        // Dashboard widget
                        reportParam.ReportType = Convert.ToInt32(PSReportType.bottomEnergySavers);
                        titleSearch = "Bottom Energy Savers Settings";
                    }
                }

                int type = 0;
                int period = 0;
                // Widget type 1 marks the report as audit only; period is not used on this path.
                CookieParser.GetWidgetSettings(Request, titleSearch, out type, out period);
                if (type == 1)
                {
                    reportParam.Name = "Audit only reports";
                }

                if (Request.QueryString.Get("WN") != null)
                {
                    DateTime tempFromDate;
                    DateTime tempToDate;

                    // The trend and hourly widgets use fixed spans of 30 days and 1 day, whatever
                    // is saved in the settings.
                    if (titleSearch == "Savings Trend Settings")
                    {
                        // LAST 30 fixed
                        reportParam.FromDate = DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0));
                        reportParam.ToDate = DateTime.Now;
                    }
                    else if (titleSearch == "Hourly Power Savings Settings")
                    {
                        reportParam.FromDate = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0));
                        reportParam.ToDate = DateTime.Now;
                    }
                    else
                    {
                        GetDateRange(Request, titleSearch, out tempFromDate, out tempToDate);

                        reportParam.FromDate = tempFromDate.Date;

                        DateTime toDate = tempToDate;

                        if (DateTime.Now.Date > toDate.Date)
                            toDate = new DateTime(toDate.Year, toDate.Month, toDate.Day, 23, 59, 59);

                        reportParam.ToDate = toDate;
                    }

                    
                }
                else
                {
                    reportParam.FromDate = Constants.MinSQLDate;
                    reportParam.ToDate = DateTime.Now;
                }

                //Add exported file Name
                if (Request.QueryString.Get("FN") != null)
                {
                    reportParam.ExportedFileName = Request.QueryString.Get("FN");
                }

                //Add export file Type
                if (Request.QueryString.Get("FT") != null)
                {
                    reportParam.ExportedFileType = Request.QueryString.Get("FT");
                }
            }


            // Home page reports never filter by hours or weekdays.
            reportParam.StartEndTime = "N/A";
            reportParam.ReportTimespanAndWeekdays = "N/A";

            reportParam.ReportWeekDays = "";
            reportParam.ReportOnEventsBetween = false;

            reportParam.IncludeDetailedReport = true;

            reportParam.IncludeWksName = true;
            reportParam.IncludeWksIpAddress = false;
            reportParam.IncludeWksMACAddress = false;

            return reportParam;
        }


        public static string GetReportName(PSReportType psReporttype)
        {
            if (psReporttype == PSReportType.fullOperation)
                return "Full Operation Report";
            else
                return "Audit Only Report";
        }


        /// <summary>
        /// Uses the saved widget period when it can be found, and falls back to the last 30 days
        /// otherwise.
        /// </summary>
        public static void GetDateRange(HttpRequest Request, String reportTitle, out DateTime fromDate, out DateTime toDate)
        {
            SavingsCalculator calc = new SavingsCalculator();

            //default is 30 days
            fromDate = DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0));
            toDate = DateTime.Now;

            int type;
            int period;
            if (CookieParser.GetWidgetSettings(Request, reportTitle, out type, out period))
            {
                fromDate = calc.GetFromDate(period);
                toDate = DateTime.Now;
            }
            else
            {
                fromDate = DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0));
                toDate = DateTime.Now;
            }
        }
    }

    public class WorkstationPowerRecord
    {

        private int _ItemId;

        private int _WorkstationIdCode;

        private DateTime _SummaryDate;

        /// <summary>
        /// Start and end are minutes from midnight. An end of 0 means the record is still open.
        /// </summary>
        private Int16 _StartMinutes;

        private Int16 _EndMinutes;

        private TimeSpan _MonitorStandby;

        private TimeSpan _ComputerOff;

        private TimeSpan _ComputerOn;

        private TimeSpan _ComputerStandby;

        private int _PowerCostId;

        private Double _CostPerKwHValue;

        public int ItemId
        {
            get
            {
                return _ItemId;
            }
            set
            {
                _ItemId = value;
            }
        }

        public int WorkstationIdCode
        {
            get
            {
                return _WorkstationIdCode;
            }
            set
            {
                _WorkstationIdCode = value;
            }
        }

        public DateTime SummaryDate
        {
            get
            {
                return _SummaryDate;
            }
            set
            {
                _SummaryDate = value;
            }
        }

        public Int16 StartMinutes
        {
            get { return _StartMinutes; }
            set { _StartMinutes = value; }
        }

        public Int16 EndMinutes
        {
            get { return _EndMinutes; }
            set { _EndMinutes = value; }
        }

        public TimeSpan MonitorStandby
        {
            get
            {
                return _MonitorStandby;
            }
            set
            {
                _MonitorStandby = value;
            }
        }

        public TimeSpan ComputerOn
        {
            get
            {
                return _ComputerOn;
            }
            set
            {
                _ComputerOn = value;
            }
        }

        public TimeSpan ComputerOff
        {
            get
            {
                return _ComputerOff;
            }
            set
            {
                _ComputerOff = value;
            }
        }

        public TimeSpan ComputerStandby
        {
            get
            {
                return _ComputerStandby;
            }
            set
            {
                _ComputerStandby = value;
            }
        }

        public int PowerCostId
        {
            get
            {
                return _PowerCostId;
            }
            set
            {
                _PowerCostId = value;
            }
        }

        public Double CostPerKwHValue
        {
            get
            {
                return _CostPerKwHValue;
            }
            set
            {
                _CostPerKwHValue = value;
            }
        }
   

    }

    public class PowerSavingsSummary : WorkstationPowerRecord
    {
        private Double _PowerSaved;

        private EPowerSaveMode _PowerSaveMode;

        public EPowerSaveMode PowerSaveMode
        {
            get
            {
                return _PowerSaveMode;
            }
            set
            {
                _PowerSaveMode = value;
            }
        }

        public Double PowerSaved
        {
            get
            {
                return _PowerSaved;
            }
            set
            {
                _PowerSaved = value;
            }
        }

        /// <summary>
        /// Maps ids 0, 1 and 2 to audit, full and disable; any other id throws.
        /// </summary>
        public void SetPowerSaveModeFromId(int powerSaveModeId)
        {
            switch (powerSaveModeId)
            {
                case 0:
                    {
                        PowerSaveMode = EPowerSaveMode.audit;
                        break;
                    }
                case 1:
                    {
                        PowerSaveMode = EPowerSaveMode.full;
                        break;
                    }
                case 2:
                    {
                        PowerSaveMode = EPowerSaveMode.disable;
                        break;
                    }
                default:
                    {
                        throw new Exception("in SetPowerSaveModeFromId");

                    }

            }

        }

        

       
    }

}
