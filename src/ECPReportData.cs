namespace PSWebReports
{
/// <summary>
/// Totals for one deployment. Times and cost are floats, while the energy and savings totals are
/// doubles.
/// </summary>
internal class ECPReportData
{
   /// <summary>
        /// Deployment name
        /// </summary>
        internal string ECPName = "";

        /// <summary>
        /// Time spent by the computer in Monitor On State
        /// </summary>
        internal float MonitorOn = 0;

        /// <summary>
        /// Time spent by the computer in Monitor Standby State
        /// </summary>
        internal float MonitorStandby = 0;

        /// <summary>
        /// Time spent by the computer in CPU Standby State
        /// </summary>
        internal float PcStandby = 0;

        /// <summary>
        /// Time Spent by the computer in ON State
        /// </summary>
        internal float PcOn = 0;

        /// <summary>
        /// Energy Cost
        /// </summary>
        internal float EnergyCost = 0;

        /// <summary>
        /// Number of Computers
        /// </summary>
        internal int wksCount = 0;

        /// <summary>
        /// Total Energy Saved
        /// </summary>
        internal double totalEnergySaved = 0;

        /// <summary>
        /// Total Savings
        /// </summary>
        internal double totalSavings = 0;

        public ECPReportData()
        {

        }
}
}
