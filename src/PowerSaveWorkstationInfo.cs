/*
 * Holds the details of one workstation in a plain class whose properties each read and write their
 * own backing field with no checks.
 */
using System;

namespace PSWebReports
{
    class PowerSaveWorkstationInfo
    {
        /// <summary>
        /// String fields default to null and stay null until they are set.
        /// </summary>
        private String _WorkstationName;
        private String _IpAddress;
        private String _MacAddress;
        private String _EcpName;
        private String _Servername;
        private int _WorkstationId;
        private String _PowerPlanName;
        /// <summary>
        /// The server id is kept as text, unlike the integer WorkstationId, so it must be compared
        /// as a string.
        /// </summary>
        private String _ServerId;
        private short _LastEvent;
        /// <summary>
        /// Unset times default to DateTime.MinValue rather than null, so callers cannot tell a
        /// missing time from a real one by a null check.
        /// </summary>
        private DateTime _FirstEventTime;
        private DateTime _LastEventTime;
        /// <summary>
        /// The cost defaults to 0 when it is never assigned.
        /// </summary>
        private float _CurrentPowerCost;
        private String _PolicyName;
       

        public String WorkstationName
        {
            get { return _WorkstationName; }
            set { _WorkstationName = value; }
        }
        public String IpAddress
        {
            get { return _IpAddress; }
            set { _IpAddress = value; }
        }
        public String MacAddress
        {
            get { return _MacAddress; }
            set { _MacAddress = value; }
        }

        public String EcpName
        {
            get { return _EcpName; }
            set { _EcpName = value; }
        }

        public String Servername
        {
            get { return _Servername; }
            set { _Servername = value; }
        }

        public int WorkstationId
        {
            get { return _WorkstationId; }
            set { _WorkstationId = value; }
        }

        public String PowerPlanName
        {
            get { return _PowerPlanName; }
            set { _PowerPlanName = value; }
        }

        public String ServerId
        {
            get { return _ServerId; }
            set { _ServerId = value; }
        }

        public short LastEvent
        {
            get { return _LastEvent; }
            set { _LastEvent = value; }
        }

        public DateTime FirstEventTime
        {
            get { return _FirstEventTime; }
            set { _FirstEventTime = value; }
        }

        public DateTime LastEventTime
        {
            get { return _LastEventTime; }
            set { _LastEventTime = value; }
        }

        public float CurrentPowerCost
        {
            get { return _CurrentPowerCost; }
            set { _CurrentPowerCost = value; }
        }

        public String PolicyName
        {
            get { return _PolicyName; }
            set { _PolicyName = value; }
        }
    }
}
