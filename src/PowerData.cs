/*
 * Holds the wattages of monitor and computer states and the electricity price per kWh. It can be
 * built from defaults, with a price chosen from the UI locale, or parsed from a colon-separated
 * string. GetPowerDataAsString writes that string with the invariant culture, in the same field
 * order the parsing constructor expects. Hibernate and off power are fixed at zero, and equality
 * compares the stored values exactly.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace PSWebReports
{
    /// <summary>
    /// Another simple holder class for power consumption values and the electricity price.
    /// </summary>
    public class PowerData
    {
        #region Members
        /// <summary>
        /// Wattages for the four modelled states. The price field is in money units per kWh.
        /// </summary>
        private float m_MonitorOnPowerW;
        private float m_MonitorStandbyPowerW;
        private float m_ComputerOnPowerW;
        private float m_ComputerStandbyPowerW;
        private float m_ElectrictyPriceMoneyUnitsPerKWh;
        #endregion

        #region Properties
        public float MonitorOnPowerW
        {
            get { return m_MonitorOnPowerW; }
            set { m_MonitorOnPowerW = value; }
        }

        public float MonitorStandbyPowerW
        {
            get { return m_MonitorStandbyPowerW; }
            set { m_MonitorStandbyPowerW = value; }
        }

        public float ComputerOnPowerW
        {
            get { return m_ComputerOnPowerW; }
            set { m_ComputerOnPowerW = value; }
        }

        public float ComputerStandbyPowerW
        {
            get { return m_ComputerStandbyPowerW; }
            set { m_ComputerStandbyPowerW = value; }
        }

        /// <summary>
        /// Always zero.
        /// </summary>
        public float ComputerHibernatePowerW
        {
            // Read-only and returns a constant, so hibernate time contributes no power use in any
            // calculation that reads this value.
            get { return 0; }
        }

        /// <summary>
        /// Always zero.
        /// </summary>
        public float ComputerOffPowerW
        {
            get { return 0; }
        }

        public float ElectrictyPriceMoneyUnitsPerKWh
        {
            get { return m_ElectrictyPriceMoneyUnitsPerKWh; }
            set { m_ElectrictyPriceMoneyUnitsPerKWh = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default wattages are 60 for monitor on, 15 for monitor standby, 150 for computer on and
        /// 10 for computer standby. The price comes from the current UI culture's country.
        /// </summary>
        public PowerData()
        {
            m_MonitorOnPowerW = 60;
            m_MonitorStandbyPowerW = 15;
            m_ComputerOnPowerW = 150;
            m_ComputerStandbyPowerW = 10;
            m_ElectrictyPriceMoneyUnitsPerKWh = GetDefaultElectricityCostUnitsPerKWh();
        }

        public PowerData(string xmlData, System.Globalization.CultureInfo culture)
        {
            // Expects exactly five tokens in the order monitor on, monitor standby, computer on,
            // computer standby, price, for example "60:15:150:10:0.09". Any other token count
            // throws FormatException, and a token that is not a number for the given culture also
            // makes Convert.ToSingle throw.
            string[] tokens = xmlData.Split(':');
            if (5 == tokens.Length)
            {
                MonitorOnPowerW = Convert.ToSingle(tokens[0], culture);
                MonitorStandbyPowerW = Convert.ToSingle(tokens[1], culture);
                ComputerOnPowerW = Convert.ToSingle(tokens[2], culture);
                ComputerStandbyPowerW = Convert.ToSingle(tokens[3], culture);
                ElectrictyPriceMoneyUnitsPerKWh = Convert.ToSingle(tokens[4], culture);
            }
            else
            {
                throw new FormatException("Invalid format for PowerData: " + xmlData);
            }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Value comparison
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            PowerData otherPD = obj as PowerData;
            if (otherPD == null)
            {
                return false;
            }

            // Floats are compared with exact equality. ComputerOffPowerW is zero on both sides, so
            // in effect the five stored values decide the result.
            return (
                (otherPD.MonitorOnPowerW == MonitorOnPowerW) &&
                (otherPD.MonitorStandbyPowerW == MonitorStandbyPowerW) &&
                (otherPD.ComputerOnPowerW == ComputerOnPowerW) &&
                (otherPD.ComputerOffPowerW == ComputerOffPowerW) &&
                (otherPD.ComputerStandbyPowerW == ComputerStandbyPowerW) &&
                (otherPD.ElectrictyPriceMoneyUnitsPerKWh == ElectrictyPriceMoneyUnitsPerKWh)
                );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Concatenation formats the floats with the current culture, so under a comma-decimal
            // culture the price appears as "0,09". Parse this output with the matching culture, or
            // use GetPowerDataAsString for an invariant form.
            return MonitorOnPowerW + ":" +
                   MonitorStandbyPowerW + ":" +
                   ComputerOnPowerW + ":" +
                   ComputerStandbyPowerW + ":" +
                    ElectrictyPriceMoneyUnitsPerKWh;
        }

        /// <summary>
        /// Using standard culture-independent format provider
        /// </summary>
        /// <returns></returns>
        public string GetPowerDataAsString()
        {
            // Produces the same field order as the parsing constructor, so passing this string
            // with InvariantCulture rebuilds equal values.
            return Convert.ToString(MonitorOnPowerW, System.Globalization.CultureInfo.InvariantCulture) + ":" +
                   Convert.ToString(MonitorStandbyPowerW, System.Globalization.CultureInfo.InvariantCulture) + ":" +
                   Convert.ToString(ComputerOnPowerW, System.Globalization.CultureInfo.InvariantCulture) + ":" +
                   Convert.ToString(ComputerStandbyPowerW, System.Globalization.CultureInfo.InvariantCulture) + ":" +
                    Convert.ToString(ElectrictyPriceMoneyUnitsPerKWh, System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Figures out the default electricity cost based on the locale of the current user interface. Only a few countries have a default value; all others get zero.
        /// </summary>
        /// <returns></returns>
        private static float GetDefaultElectricityCostUnitsPerKWh()
        {
            // Zero is the result for any culture name that does not split into exactly two parts
            // or whose country is not listed.
            float defaultCost = 0.0f;
            // get locale
            string locale = System.Globalization.CultureInfo.CurrentUICulture.Name;

            // maintain a list of country to local electricity cost
            // refer to http://en.wikipedia.org/wiki/Electricity_pricing#Electricity_pricing_by_country_.2F_administrative_division

            string[] tokens = locale.Split('-');
            // A name such as "en-US" splits into two parts and yields "US". A neutral name like
            // "en" gives one part, and "zh-Hans-CN" gives three, so both keep the zero price.
            if (2 == tokens.GetLength(0))
            {
                string country = tokens[1];

                // The country code picks a fixed price per kWh in that country's money units, so
                // the magnitudes differ widely between entries.
                switch (country)
                {
                    case "CA":
                        defaultCost = 0.06f;
                        break;
                    case "US":
                        defaultCost = 0.09f;
                        break;
                    case "UK":
                    case "GB":
                        defaultCost = 0.11f;
                        break;
                    case "FR":
                        defaultCost = 0.10f;
                        break;
                    case "ES":
                        defaultCost = 0.11f;
                        break;
                    case "DE":
                        defaultCost = 0.18f;
                        break;
                    case "JP":
                        defaultCost = 20.0f;
                        break;
                    case "CN":
                    case "SG":
                        defaultCost = 0.9f;
                        break;
                    default:
                        defaultCost = 0.0f;
                        break;
                }
            }

            return defaultCost;
        }
        #endregion
    }
}
