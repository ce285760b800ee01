/*
 * Holds one energy cost entry as five settable properties, each starting at zero.
 */
namespace PSWebReports
{
    public class EnergyCostEvent
    {
        public int ProviderId
        {
            get;
            set;
        }
        public int PowerCostId
        {
            get;
            set;
        }
        public int StartTime
        {
            get;
            set;
        }
        public int Weekdays
        {
            get;
            set;
        }
        public float Cost
        {
            get;
            set;
        }
        /// <summary>
        /// Sets every property to zero explicitly, the same values the type defaults would give.
        /// </summary>
        public EnergyCostEvent()
        {
            ProviderId = 0;
            PowerCostId = 0;
            StartTime = 0;
            Weekdays = 0;
            Cost = 0;
        }
    }
}
