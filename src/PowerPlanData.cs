namespace PSWebReports
{
    /// <summary>
    /// A simple holder class for data associated with a power plan.
    /// 
    /// This class is used by ReportingDatabaseHandler.
    /// This class is a plain old data holder class and is not usually instantiated directly.
    /// </summary>
    internal class PowerPlanData
    {
        /// <summary>
        /// Power Plan Name
        /// </summary>
        internal string PowerPlanName = "";

        /// <summary>
        /// Number of computers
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

        /// <summary>
        /// Total amount of energy consumed.
        /// </summary>
        internal double totalEnergyConsumed = 0;
    }
}
