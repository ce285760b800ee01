/*
 * Turns durations from a ReportData into energy and cost, using the wattages and electricity price
 * in a PowerData. Each method takes a time span, multiplies its hours by a power in kilowatts
 * (watts divided by 1000), writes the kWh figure to the caller's ref parameter and returns kWh
 * times price. GetFromDate maps a DaysFrom integer to the start of a reporting period. The class
 * keeps no state, so its methods can be called in any order.
 */
using System;

namespace PSWebReports
{
    class SavingsCalculator
    {
        /// <summary>
        /// Returns money, not energy. Only standbyAndOff writes monitorSavingsInKWHUnits; for any
        /// other mode the ref still holds whatever value the caller passed in.
        /// </summary>
        public double GetMonitorSavings(ReportData report, MonitorPowerMode mode, PowerData powerDataToUse,
             ref double monitorSavingsInKWHUnits)
        {
            double monitorSavings = 0;
            TimeSpan monitorStandbyAndOff;
            double monitorDelta = 0;

            switch (mode)
            {
                case MonitorPowerMode.standbyAndOff:
                    monitorStandbyAndOff = report.MonitorStandbyAndOff;

                    // The saving is the gap between on and standby draw. For example, 30 W on and
                    // 2 W standby give 0.028 kW; over 10 hours that is 0.28 kWh, and at 0.15 per
                    // kWh the method returns 0.042.
                    monitorDelta = (powerDataToUse.MonitorOnPowerW - powerDataToUse.MonitorStandbyPowerW) / 1000f;
                    monitorSavingsInKWHUnits = monitorStandbyAndOff.TotalHours * monitorDelta;
                    monitorSavings = (monitorStandbyAndOff.TotalHours * monitorDelta) *
                        powerDataToUse.ElectrictyPriceMoneyUnitsPerKWh;
                    break;
                case MonitorPowerMode.full_standbyAndOff:
                case MonitorPowerMode.audit_standbyAndOff:
                case MonitorPowerMode.native_standbyAndOff:
                case MonitorPowerMode.notPowerSaving:
                default:
                    monitorSavings = 0;
                    break;
            }
            return monitorSavings;
        }

        /// <summary>
        /// Only standby and off assign pcSavingsInKWHUnits. Hibernate and every other mode return 0
        /// and leave the ref unchanged.
        /// </summary>
        public double GetPcSavings(ReportData report, WorkstationPowerMode mode, PowerData powerDataToUse,
            ref double pcSavingsInKWHUnits)
        {
            double pcSavings = 0;

            TimeSpan Standby;
            double pcDelta = 0;
            TimeSpan OffAndHibernate;

            switch (mode)
            {
                case WorkstationPowerMode.standby:
                    Standby = report.PcStandby;
                    pcDelta = (powerDataToUse.ComputerOnPowerW - powerDataToUse.ComputerStandbyPowerW) / 1000f;
                    pcSavingsInKWHUnits =  Standby.TotalHours * pcDelta;
                    pcSavings = (Standby.TotalHours * pcDelta) *
                        powerDataToUse.ElectrictyPriceMoneyUnitsPerKWh;
                    break;

                case WorkstationPowerMode.off:
                    OffAndHibernate = report.PcOffAndHibernate;
                    // No off draw is subtracted, so the whole on-power counts as saved, over the
                    // PcOffAndHibernate span.
                    pcDelta = powerDataToUse.ComputerOnPowerW / 1000f;
                    pcSavingsInKWHUnits = OffAndHibernate.TotalHours * pcDelta;
                    pcSavings = (OffAndHibernate.TotalHours * pcDelta) *
                        powerDataToUse.ElectrictyPriceMoneyUnitsPerKWh;
                    break;
                
                case WorkstationPowerMode.hibernate:
                default:
                    pcSavings = 0;
                    break;
            
            }
            return pcSavings;
        }

        /// <summary>
        /// Sums energy over four states, each with its own pair of draws, and applies the price
        /// once to the total. The first step overwrites the ref parameter rather than adding to it,
        /// so the caller's earlier value is discarded.
        /// </summary>
        public double GetPcConsumption(ReportData report, PowerData powerDataToUse, 
            ref double pcConsumedInKWHUnits)
        {
            double pcConsumption = 0;

            TimeSpan fullOn = report.PcFullOn;
            double pcDelta = (powerDataToUse.ComputerOnPowerW + powerDataToUse.MonitorOnPowerW) / 1000f;
            pcConsumedInKWHUnits = fullOn.TotalHours * pcDelta;

            TimeSpan partialOnWithMonitorOff = report.PcPartialOnWithMonitorOff;
            pcDelta = (powerDataToUse.ComputerOnPowerW + powerDataToUse.MonitorStandbyPowerW) / 1000f;
            pcConsumedInKWHUnits += partialOnWithMonitorOff.TotalHours * pcDelta;

            TimeSpan partialOnWithPcStandby = report.PcPartialOnWithPcStandby;
            pcDelta = (powerDataToUse.ComputerStandbyPowerW + powerDataToUse.MonitorStandbyPowerW) / 1000f;
            pcConsumedInKWHUnits += partialOnWithPcStandby.TotalHours * pcDelta;

            TimeSpan partialOnWithPcHibernateOrOff = report.PcPartialOnWithPcHibernateOrOff;
            // Only the monitor's standby draw counts in this state. Example with 60 W PC on, 30 W
            // monitor on, 3 W PC standby and 2 W monitor standby: 8 h full on gives 0.72 kWh, 2 h
            // with the monitor off 0.124, 4 h of PC standby 0.02 and 10 h hibernate or off 0.02, a
            // total of 0.884 kWh.
            pcDelta = (powerDataToUse.MonitorStandbyPowerW) /1000f;
            pcConsumedInKWHUnits += partialOnWithPcHibernateOrOff.TotalHours * pcDelta;

            pcConsumption = pcConsumedInKWHUnits * powerDataToUse.ElectrictyPriceMoneyUnitsPerKWh;

            return pcConsumption;
        }


        /// <summary>
        /// Works in local time from DateTime.Now, with fixed lengths: a month is 30 days, three
        /// months 90 and a year 365. LastForever returns Constants.MinSQLDate, and an integer that
        /// matches no case returns default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime GetFromDate(int ShowDatafor)
        {
            DateTime mydate = new DateTime();

            switch (ShowDatafor)
            {
                case (int)DaysFrom.LastOneDay:
                    mydate = DateTime.Now.Subtract(new TimeSpan(1, 0, 0, 0, 0));
                    break;

                case (int)DaysFrom.LastForever:
                    mydate = Constants.MinSQLDate;
                    break;

                case (int)DaysFrom.LastOneWeek:
                    mydate = DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0, 0));
                    break;

                case (int)DaysFrom.LastOneMonth:
                    mydate = DateTime.Now.Subtract(new TimeSpan(30, 0, 0, 0, 0));
                    break;

                case (int)DaysFrom.LastThreeMonth:
                    mydate = DateTime.Now.Subtract(new TimeSpan(30 * 3, 0, 0, 0, 0));
                    break;

                case (int)DaysFrom.LastOneYear:
                    mydate = DateTime.Now.Subtract(new TimeSpan(365, 0, 0, 0, 0));
                    break;
            }
            return mydate;
            
        }
    }
}
