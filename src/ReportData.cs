using System;

namespace PSWebReports
{
    /// <summary>
    /// A simple holder class for data associated with a PowerSave client.
    /// 
    /// This class is used by ReportingDatabaseHandler.
    /// This class is a plain old data holder class and is not usually instantiated directly.
    /// 
    /// </summary>
    public class ReportData
    {
        #region Default Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ReportData()
        {
        }

        /// <summary>
        /// Copy constructor from a different ReportData instance.
        /// </summary>
        /// <param name="obj">Another ReportData instance from which to copy its values.</param>
        public ReportData(ReportData obj)
        {
            // Every field is copied one by one, so a field added to ReportData must also be added
            // here or copies will silently keep its default value.
            timeWindowStart = obj.timeWindowStart;
            timeWindowEnd = obj.timeWindowEnd;
            wksName = obj.wksName;
            wksIpAddress = obj.wksIpAddress;
            wksMacAddress = obj.wksMacAddress;
            wksGuid = obj.wksGuid;


            // The seven TimeSpan totals are copied as values, so changing them on the copy leaves
            // the source untouched.
            MonitorStandbyAndOff = obj.MonitorStandbyAndOff;
            PcStandby = obj.PcStandby;
            PcOffAndHibernate = obj.PcOffAndHibernate;
            PcFullOn = obj.PcFullOn;

            PcPartialOnWithMonitorOff = obj.PcPartialOnWithMonitorOff;
            PcPartialOnWithPcStandby = obj.PcPartialOnWithPcStandby;
            PcPartialOnWithPcHibernateOrOff = obj.PcPartialOnWithPcHibernateOrOff;

            // Money and kWh totals are copied as they stand; nothing is recalculated from the time
            // spans here.
            savingsInMoneyUnits = obj.savingsInMoneyUnits;
            energySavedInKWHUnits = obj.energySavedInKWHUnits;
            energyConsumedInKWHUnits = obj.energyConsumedInKWHUnits;
            consumptionInMoneyUnits = obj.consumptionInMoneyUnits;
            // The grouping names (deployment, power plan, custom group, and the policy below)
            // decide which breakdown bucket this client falls into, so a copy is grouped exactly
            // like its source.
            ECPName = obj.ECPName;
            PowerPlanName = obj.PowerPlanName;
            CustomGroupName = obj.CustomGroupName;

            // The server name and ID are copied as plain strings; no lookup is done.
            wksReportingServerName = obj.wksReportingServerName;
            ServerId = obj.ServerId;

            // firstEventDateTime has no initialiser, so a default-constructed instance holds
            // DateTime.MinValue, and a copy carries that value across.
            firstEventDateTime = obj.firstEventDateTime;
            // A default-constructed instance starts with this flag set to true; the copy keeps
            // whatever the source holds.
            bPowerSaveInstalled = obj.bPowerSaveInstalled;

            PolicyName = obj.PolicyName;
        }
        #endregion Default Constructors

        #region Data Members

        /// <summary>
        /// Savings (in a currency) in this client
        /// </summary>
        internal double savingsInMoneyUnits = 0;

        /// <summary>
        /// Energy Saved (in kWh) in this client
        /// </summary>
        internal double energySavedInKWHUnits = 0;

        /// <summary>
        /// Energy Consumed (in kWh) in this client
        /// </summary>
        internal double energyConsumedInKWHUnits = 0;

        /// <summary>
        /// Cost due to the energy consumed in this client
        /// </summary>
        internal double consumptionInMoneyUnits = 0;

        /// <summary>
        /// Start of the reporting timespan
        /// </summary>
        internal DateTime timeWindowStart = DateTime.MinValue;

        /// <summary>
        /// End of the reporting timespan
        /// </summary>
        internal DateTime timeWindowEnd = DateTime.MinValue;

        /// <summary>
        /// Name of the computer.
        /// </summary>
        internal string wksName = "";

        /// <summary>
        /// IP address of the computer.
        /// </summary>
        internal string wksIpAddress = "";

        /// <summary>
        /// MAC address of the computer.
        /// </summary>
        internal string wksMacAddress = "";

        /// <summary>
        /// GUID of the computer.
        /// </summary>
        internal string wksGuid = "";

        /// <summary>
        /// Time spent by the monitors in standby and off states.
        /// </summary>
        internal TimeSpan MonitorStandbyAndOff = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in standby.
        /// </summary>
        internal TimeSpan PcStandby = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in Hibernate and Off states.
        /// </summary>
        internal TimeSpan PcOffAndHibernate = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in 'Fully On' state.
        /// </summary>
        internal TimeSpan PcFullOn = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in 'Partially On' state combined with monitors off.
        /// </summary>
        internal TimeSpan PcPartialOnWithMonitorOff = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in 'Partially On' state combined with the computer in standby.
        /// </summary>
        internal TimeSpan PcPartialOnWithPcStandby = TimeSpan.Zero;

        /// <summary>
        /// Time spent by the computer in 'Partially On' state combined with monitors off and the computer in hibernate or off state.
        /// </summary>
        internal TimeSpan PcPartialOnWithPcHibernateOrOff = TimeSpan.Zero;

        /// <summary>
        /// Deployment name to which this computer belong.
        /// </summary>
        internal string ECPName = "";

        /// <summary>
        /// Power plan name applied to this computer.
        /// </summary>
        internal string PowerPlanName = "";

        /// <summary>
        /// Custom group that this computer belongs to.
        /// </summary>
        internal string CustomGroupName = "";

        /// <summary>
        /// WKS Reporting Server name to which this PowerSave client connects.
        /// </summary>
        internal string wksReportingServerName = "";
        /// <summary>
        /// Reporting Server ID for this WKS
        /// </summary>
        internal string ServerId = "";
        /// <summary>
        /// Start of reporting time span.
        /// Note: This is different than member timeWindowStart because the timespan of interest may
        /// be different than the report period!
        /// </summary>
        internal DateTime firstEventDateTime;
        /// <summary>
        /// Flag to tell if PowerSave client is installed at this WKS
        /// </summary>
        internal bool bPowerSaveInstalled = true;

        #endregion Data members

        /// <summary>
        /// Policy name, used for the policy breakdown; empty unless it is set.
        /// </summary>
        internal string PolicyName = "";
    }
}
