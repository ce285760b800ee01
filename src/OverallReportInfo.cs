/*
 * Holds every per-workstation ReportData row for a reporting window, along with per-deployment,
 * per-plan, per-group and per-policy breakdowns. It derives totals from the rows on demand.
 * Savings total, average and median are computed together and cached until the Reports list is
 * replaced. Energy saved, energy consumed, consumption cost and projected annual savings are
 * recomputed on every read. Setters and calculations lock on the collection they work with.
 */
using System;
using System.Collections.Generic;

namespace PSWebReports
{
    /// <summary>
    /// A holder class that contains the overall report information for the specified timespan.
    /// 
    /// Generally, this class is controlled and handled by the ReportingParser.
    /// 
    /// There is a set of helper methods by which to obtain totally aggregated report data.
    /// 
    /// </summary>
    class OverallReportInfo
    {
        #region Default constructor
        public OverallReportInfo()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Assigning a new list marks the savings statistics as stale, so the next read of total,
        /// average or median recomputes them. Changes made to the list in place are not seen by
        /// those cached values until Reports is assigned again.
        /// </summary>
        public List<ReportData> Reports
        {
            set
            {
                lock (m_allReports)
                {
                    m_needToCalculateSavingsAndMedian = true;
                    m_allReports = value;
                }
            }
            get
            {
                return m_allReports;
            }
        }

        /// <summary>
        /// Breakdown keyed by deployment name. It is only stored here and never used in any
        /// calculation in this class.
        /// </summary>
        public Dictionary<string, ECPReportData> ECPReports
        {
            set
            {
                lock (m_allECPReports)
                {
                    m_allECPReports = value;
                }
            }
            get
            {
                return m_allECPReports;
            }
        }

        public Dictionary<string, PowerPlanData> PowerPlanReports
        {
            set
            {
                lock (m_allPowerPlanReports)
                {
                    m_allPowerPlanReports = value;
                }
            }
            get
            {
                return m_allPowerPlanReports;
            }
        }

         public Dictionary<string, CustomGroupData> CustomGroupReports
        {
            set
            {
                lock (m_allCustomGroupReports)
                {
                    m_allCustomGroupReports = value;
                }
            }
            get
            {
                return m_allCustomGroupReports;
            }
        }

         public Dictionary<string, PolicyData> PolicyReports
         {
             set
             {
                 lock (m_allPolicyReports)
                 {
                     m_allPolicyReports = value;
                 }
             }
             get
             {
                 return m_allPolicyReports;
             }
         }

        /// <summary>
        /// Lazily computed: the first read after Reports is assigned sums all rows, and later reads
        /// return the cached total.
        /// </summary>
        internal double GetTotalSavings
        {
            get
            {
                CalculateSavingsAndMedian();
                return m_totalSavingsMoneyUnits;
            }
        }

        internal double GetTotalEnergySaved
        {
            get
            {
                // Unlike savings, this is recalculated on every read, so in-place changes to the
                // rows are reflected.
                CalculateEnergySaved();
                return m_totalEnergySaved;
            }
        }

        internal double GetCO2EquivalentOfEnergySaved
        {
            get
            {
                //Energy Saved * CO2 per kWh
                return GetTotalEnergySaved * Constants.CO2EquivalentFactor;
            }
        }

        internal double GetPlantingEquivalentOfEnergySaved
        {
            get
            {
                return GetTotalEnergySaved * Constants.PlantingEquivalentFactor;
            }
        }

        internal double GetOilOfBarrelsEquivalentOfEnergySaved
        {
            get
            {
                return GetTotalEnergySaved * Constants.OilOfBarrelsEquivalentFactor;
            }
        }

        internal double GetCarsOffTheRoadEquivalentOfEnergySaved
        {
            get
            {
                return GetTotalEnergySaved * Constants.CarsOffTheRoadEquivalentFactor;
            }
        }

        internal double GetTotalEnergyConsumed
        {
            get
            {
                CalculateEnergyConsumed();
                return m_totalEnergyConsumed;
            }
        }

        internal double GetTotalCostOfEnergyConsumed
        {
            get
            {
                CalculateCostOfEnergyConsumed();
                return m_totalCostOfEnergyConsumed;
            }
        }

        internal double GetAverageSavings
        {
            get
            {
                CalculateSavingsAndMedian();
                return m_averageSavingsMoneyUnits;
            }
        }

        internal double GetMedianSavings
        {
            get
            {
                CalculateSavingsAndMedian();
                return m_medianSavingsMoneyUnits;
            }
        }

        #endregion

        #region Helper Methods
        private void CalculateEnergySaved()
        {
            Double totalSideSavings;
            lock (m_allReports)
            {
                totalSideSavings = 0.0;
                // Each row is rounded to two decimals before it is added, so the total matches the
                // sum of the displayed per-row values. For example, 1.236 and 2.004 add up to 1.24
                // + 2.00 = 3.24.
                foreach (ReportData rdata in m_allReports)
                {
                    totalSideSavings = totalSideSavings + Double.Parse(rdata.energySavedInKWHUnits.ToString("F2"));
                }
                m_totalEnergySaved = totalSideSavings;
            }
        }

        private void CalculateEnergyConsumed()
        {
            Double totalSavings;
            lock (m_allReports)
            {
                totalSavings = 0.0;
                foreach (ReportData rdata in m_allReports)
                {
                    totalSavings = totalSavings + rdata.energyConsumedInKWHUnits;
                }
                m_totalEnergyConsumed = totalSavings;
            }
        }

        /// <summary>
        /// Scales total savings to a year using the window length of the first row only, so it
        /// assumes all rows share that window. For example, savings of 50 over a 30-day window give
        /// 365 * 50 / 30, about 608.33. An empty list or a zero or negative span gives 0.
        /// </summary>
        public double GetProjectedAnnualSavings()
        {
            double projSavings;
            lock (m_allReports)
            {
                double totalSavings = 0.0;
                foreach (ReportData rdata in m_allReports)
                {
                    // Rows are rounded to two decimals the same way as in CalculateEnergySaved.
                    totalSavings = totalSavings + Double.Parse(rdata.savingsInMoneyUnits.ToString("F2"));
                }

                if (m_allReports.Count == 0)
                {
                    projSavings = 0.0;
                }
                else
                {
                    TimeSpan span = m_allReports[0].timeWindowEnd - m_allReports[0].timeWindowStart;
                    if (span.TotalDays <= 0)
                    {
                        projSavings = 0.0;
                    }
                    else
                    {
                        projSavings = 365 * totalSavings / span.TotalDays;
                    }
                }
            }
            return projSavings;
        }

        /// <summary>
        /// Computes total, average and median in one pass and clears the stale flag first, so later
        /// reads skip the work until Reports is set again. Unlike the other totals, no per-row
        /// rounding is applied here.
        /// </summary>
        private void CalculateSavingsAndMedian()
        {
            lock (m_allReports)
            {
                if (m_needToCalculateSavingsAndMedian)
                {
                    m_needToCalculateSavingsAndMedian = false;
                    List<Double> savingsList = new List<Double>(m_allReports.Count);
                    double savings = 0.0;
                    foreach (ReportData rdata in m_allReports)
                    {
                        savings += rdata.savingsInMoneyUnits;
                        savingsList.Add(rdata.savingsInMoneyUnits);
                    }

                    m_totalSavingsMoneyUnits = savings;

                    if (m_allReports.Count != 0)
                    {
                        m_averageSavingsMoneyUnits = m_totalSavingsMoneyUnits / m_allReports.Count;
                    }
                    else
                    {
                        m_averageSavingsMoneyUnits = 0.0;
                    }

                    // Sorting ascending is required for the index-based median below.
                    savingsList.Sort();
                    // For an odd count the middle element is used; for example with 5 values,
                    // index 2.
                    bool bIsOddNumberOfElements = (savingsList.Count % 2 == 1);
                    if (bIsOddNumberOfElements)
                    {
                        int len = savingsList.Count - 1;
                        int mid = len / 2;
                        m_medianSavingsMoneyUnits = savingsList[mid];
                    }
                    else
                    {
                        if (savingsList.Count == 0)
                        {
                            m_medianSavingsMoneyUnits = 0.0;
                        }
                        else
                        {
                            // For an even count the two middle values are averaged. For example,
                            // sorted [1, 3, 5, 8] uses indexes 1 and 2, giving (3 + 5) / 2 = 4.
                            int midLeft = savingsList.Count / 2 - 1;
                            int midRight = savingsList.Count / 2;
                            m_medianSavingsMoneyUnits = ((savingsList[midLeft] + savingsList[midRight]) / 2.0);

                        }

                    }
                }
            }
        }
        /// <summary>
        /// Sums the money cost of consumption across all rows and recalculates on every read.
        /// </summary>
        private void CalculateCostOfEnergyConsumed()
        {
            Double totalSavings;
            lock (m_allReports)
            {
                totalSavings = 0.0;
                foreach (ReportData rdata in m_allReports)
                {
                    totalSavings = totalSavings + rdata.consumptionInMoneyUnits;
                }
                m_totalCostOfEnergyConsumed = totalSavings;
            }
        }

        #endregion Helper Methods

        #region Data members
        internal string reportName = "";

        internal DateTime creationDateTime = DateTime.MinValue;

        /// <summary>
        /// Static readonly fields are initialized before any instance exists, so these defaults are
        /// ready even though they are declared after use. A default window spans MinValue to
        /// MaxValue.
        /// </summary>
        internal DateTime timeWindowStart = timeWindowStart_Default;
        internal DateTime timeWindowEnd = timeWindowEnd_Default;
        internal static readonly DateTime timeWindowStart_Default = DateTime.MinValue;
        internal static readonly DateTime timeWindowEnd_Default = DateTime.MaxValue;

        /// <summary>
        /// All collections start non-null and empty, so the calculations work before any setter is
        /// called and return zero totals.
        /// </summary>
        private List<ReportData> m_allReports = new List<ReportData>();
        private Dictionary<string, ECPReportData> m_allECPReports = new Dictionary<string, ECPReportData>();
        private Dictionary<string, PowerPlanData> m_allPowerPlanReports = new Dictionary<string, PowerPlanData>();
        private Dictionary<string, PolicyData> m_allPolicyReports = new Dictionary<string, PolicyData>();
        private Dictionary<string, CustomGroupData> m_allCustomGroupReports = new Dictionary<string, CustomGroupData>();

        private Double m_totalSavingsMoneyUnits;
        private Double m_averageSavingsMoneyUnits;
        private Double m_medianSavingsMoneyUnits;
        private Double m_totalEnergySaved;
        private Double m_totalEnergyConsumed;
        private double m_totalCostOfEnergyConsumed;

        public string commentToGoInXml = "";
        /// <summary>
        /// Starts true so the first savings read always computes.
        /// </summary>
        private bool m_needToCalculateSavingsAndMedian = true;
        #endregion

    
    }
}
