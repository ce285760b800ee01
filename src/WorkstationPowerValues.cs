/*
 * Holds one set of power figures as a plain container: four accumulated amounts as Double and
 * three durations as TimeSpan. Each is read and written through a matching property with no
 * checks. Nothing is computed here; callers fill in and read the values.
 */
using System;

namespace PSWebReports {
    public class WorkstationPowerValues {
        #region Private Members

        /// <summary>
        /// Numeric totals start at 0 for a new instance, and setters store any Double unchanged,
        /// including negative values or NaN.
        /// </summary>
        private Double _AccumulatedPowerSaved;
        private Double _AccumulatedPowerConsumed;
        private Double _AccumulatedConsumptions;
        private Double _AccumulatedSavings;
        /// <summary>
        /// Durations start at TimeSpan.Zero until set, and a negative TimeSpan is stored as given.
        /// </summary>
        private TimeSpan _MonitorStandbyTime;
        private TimeSpan _ComputerStandbyTime;
        private TimeSpan _ComputerOff;

        #endregion

        #region Public Properties

        /// <summary>
        /// Every property reads and writes its backing field directly, so the next get returns
        /// exactly the value last set.
        /// </summary>
        public Double AccumulatedPowerSaved {
            get {
                return _AccumulatedPowerSaved;
            }
            set {
                _AccumulatedPowerSaved = value;
            }
        }

        public Double AccumulatedPowerConsumed {
            get {
                return _AccumulatedPowerConsumed;
            }
            set {
                _AccumulatedPowerConsumed = value;
            }
        }

        public Double AccumulatedConsumptions {
            get {
                return _AccumulatedConsumptions;
            }
            set {
                _AccumulatedConsumptions = value;
            }
        }

        public Double AccumulatedSavings {
            get {
                return _AccumulatedSavings;
            }
            set {
                _AccumulatedSavings = value;
            }
        }

        public TimeSpan MonitorStandbyTime {
            get {
                return _MonitorStandbyTime;
            }
            set {
                _MonitorStandbyTime = value;
            }
        }

        public TimeSpan ComputerStandbyTime {
            get {
                return _ComputerStandbyTime;
            }
            set {
                _ComputerStandbyTime = value;
            }
        }

        public TimeSpan ComputerOff {
            get {
                return _ComputerOff;
            }
            set {
                _ComputerOff = value;
            }
        }

        #endregion
    }
}
