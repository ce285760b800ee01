/*
 * Declares the shared enums and simple data holders of the power-reporting web code: event codes
 * in fixed numeric ranges, day-of-week bit flags, report, export and widget-period kinds, and
 * power modes. It also declares ReportParameters, which carries a report request, and
 * PowerConsumptionSummary, which adds one consumption figure to a workstation record. Several
 * enums set explicit numbers or aliases, so other code matches on the stored integers rather than
 * the names.
 */
using System;

namespace PSWebReports
{
    public enum EPowerSaveMode
    {
       audit = 0,
       full,
       disable,
    }

    /// <summary>
    /// Each day is a separate bit, so days combine with bitwise OR: Monday | Friday = 2 + 32 = 34.
    /// AllDays is the sum of all seven bits, 127.
    /// </summary>
    public enum DaysOfTheWeek
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        AllDays = 127
    }

    public enum ECoreConsoleEvent
    {
        /// <summary>
        /// Every member has an explicit code, so reordering members changes nothing. UpperBound,
        /// 1306, is one past UpgradeFailed, and the codes jump from 1212 to 1300.
        /// </summary>
        LowerBound = 1200,
        Unknown = 1201,
        Standby = 1202,
        StandbyFailed = 1203,
        Hibernate = 1204,
        HibernateFailed = 1205,
        Shutdown = 1206,
        ShutdownFailed = 1207,
        LogoffUser = 1208,
        ResumeFromStandby = 1209,
        ResumeFromHibernate = 1210,
        ResumeFromStandbyOrHibernate = 1211,   // should never be logged; will be here just in case
        SystemShutdown = 1212,
        ServiceStarted = 1300,
        ServiceStopped = 1301,
        Uninstall = 1302,
        UninstallFailed = 1303,
        Upgrade = 1304,
        UpgradeFailed = 1305,
        UpperBound = 1306
    }


    //  native modes; _audit_ modes means that software is always monitoring,
    // but any state transitions initated by PowerReports result are disabled (monitor off,standby, hibernate, shutdown)
    // native_ states will never occur within Web UI; included only in the case
    public enum EPowerSaveEvent
    {
        /// <summary>
        /// Only LowerBound and Unknown are numbered. Each later member takes the previous value
        /// plus one, from 1002 up to UpperBound at 1037, so inserting or removing a member shifts
        /// the code of every member after it.
        /// </summary>
        LowerBound = 1000,
        Unknown = 1001,
        EPowerSaveEvent_APMPOWERSTATUSCHANGE,
        EPowerSaveEvent_APMBATTERYLOW,
        EPowerSaveEvent_APMOEMEVENT,
        EPowerSaveEvent_APMQUERYSUSPEND,
        EPowerSaveEvent_APMQUERYSUSPENDFAILED,
        EPowerSaveEvent_APMRESUMEAUTOMATIC,
        EPowerSaveEvent_APMRESUMECRITICAL,
        EPowerSaveEvent_APMRESUMESUSPEND,
        EPowerSaveEvent_APMSUSPEND,
        MonitorOff,
        AboutToHibernate,
        HibernateFailed,
        AboutToStandby,
        StandbyFailed,
        AboutToShutdown,
        ShutdownFailed,
        Logoff,
        Startup,
        ActivityAfterPsAction,
        PowerSaveStarted,
        Uninstalled,
        ConsoleShutdownWks,
        Shutdown,
        TrialExpired,
        BetaExpired,
        WorkstationJoinFromOtherConsoleAborted,
        Audit_MonitorOff,
        Audit_Hibernate,
        Audit_Standby,
        Audit_Shutdown,
        Native_MonitorOff,
        Native_Hibernate,
        Native_Standby,
        Native_Shutdown,
        RequestingHDPowerDown,
        UpperBound
    }


    public enum ExportedFileType 
    {
        Html = 0,
        Xml, 
        Csv,
        Text,
    }

    public enum PowerSaveState
    {
       notInstalled = 0,
       installed = 1,
       uninstalled = 2,
       unknown = 3,
    }


    /// <summary>
    /// Members up to systemActivity are numbered 0 to 9 in order, and the later ones reuse those
    /// numbers: topEnergySavers equals detailedFull (3), bottomEnergySavers equals summaryAudit
    /// (4), and the other aliases equal auditOnly (7) or fullOperation (6). A stored value cannot
    /// tell the names that share it apart, and Enum.ToString may return any of them.
    /// </summary>
    public enum PSReportType
    {
        full = 0,
        audit,
        summaryFull,
        detailedFull,
        summaryAudit,
        detailedAudit,
        fullOperation,
        auditOnly,
        configurationSettings,
        systemActivity,
        // The home-page top/bottom reports store these in ReportParameters.ReportType, where
        // they must match ParameterReportType.topPowerSavers and bottomPowerSavers.
        topEnergySavers = 3,
        bottomEnergySavers = 4,
        // Every report type but fullOperation reads the audit data.
        potentialSavings = auditOnly,
        powerRestricted = auditOnly,
        comparisonOperation = auditOnly,
        powerPlanPower = fullOperation,
        displayPower = auditOnly
    };

    /// <summary>
    /// The period of a dashboard widget, as its settings cookie stores it.
    /// </summary>
    public enum DaysFrom
    {
        /// <summary>
        /// LastForever is 1, between LastOneDay and LastOneWeek, so the numbers do not grow with
        /// the period length. GetFromDate switches on these integers, so reordering the members
        /// would change what stored values mean.
        /// </summary>
        LastOneDay = 0,
        LastForever,
        LastOneWeek,
        LastOneMonth,
        LastThreeMonth,
        LastOneYear
    }

    public enum PSCustomReportType
    {
        customConsumptionProfile=0,
        customPowerPlan,
        customWorkstationGroup,
        customTopPowerSavers,
        customBottomPowerSavers,
        /// <summary>
        /// customECP is another name for customConsumptionProfile (0). These values start at 0,
        /// while ParameterReportType starts at 1, so a cast between the two enums does not pair
        /// members that have the same name.
        /// </summary>
        customECP = customConsumptionProfile
    }

    public class ReportParameters
    {
        /// <summary>
        /// The CRT values of the report links.
        /// </summary>
        public enum ParameterReportType
        {
            customConsumptionProfile = 1,
            customPowerPlan = 2,
            topPowerSavers = 3,
            bottomPowerSavers = 4
        }

        public String Name { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public TimeSpan StartTime;
        public TimeSpan EndTime;
        public String StartEndTime { get; set; }
        public String ReportWeekDays { get; set; }
        public String ReportTimespanAndWeekdays { get; set; }
        public Boolean ReportOnEventsBetween{ get; set; }
        public Boolean IncludeDetailedReport { get; set; }
        public Boolean IncludeWksName { get; set; }
        public Boolean IncludeWksIpAddress { get; set; }
        public Boolean IncludeWksMACAddress { get; set; }
        /// <summary>
        /// ReportType is a plain int, so it accepts any integer, including ones that name no
        /// PSReportType member.
        /// </summary>
        public int ReportType { get; set; }
        public String ExportedFileName { get; set; }
        public String ExportedFileType { get; set; }
    };
     
    public class PowerConsumptionSummary : WorkstationPowerRecord
    {
        /// <summary>
        /// new double() is 0.0, so PowerConsumed reads zero until it is set.
        /// </summary>
        private double _PowerConsumed = new double();

        public double PowerConsumed
        {
            get { return _PowerConsumed; }
            set { _PowerConsumed = value; }
        }

    }

    /// <summary>
    /// This enum and MonitorPowerMode have no access modifier, so they are internal to the
    /// assembly. GetPcSavings computes a value only for standby and off.
    /// </summary>
    enum WorkstationPowerMode
    {
        standby = 0,
        hibernate,
        off,
        full_standby,
        full_hibernate,
        full_off,
        audit_standby,
        audit_hibernate,
        audit_off,
        native_standby,
        native_hibernate,
        native_off,
        notPowerSaving
    }
    /// <summary>
    /// GetMonitorSavings computes a value only for standbyAndOff. The prefixed modes and
    /// notPowerSaving give 0.
    /// </summary>
    enum MonitorPowerMode
    {
        standbyAndOff = 0,
        full_standbyAndOff,
        audit_standbyAndOff,
        native_standbyAndOff,
        notPowerSaving
    }
}
