using System;
using System.Windows.Forms;


namespace TORLANOR
{
    public struct ProbeInfoType
    {
        //The variables to be returned in the struct
        internal String pProbeType;
        internal String pSerialNo;
        internal int pCalDay;
        internal int pCalMonth;
        internal int pCalYear;
        /// <summary>
        /// Battery level and signal strength are left out of Equals and GetHashCode, so two
        /// readings of the same probe with different levels still compare equal.
        /// </summary>
        private decimal? batteryLevel;
        private decimal? signalStrength;

        /// <summary>
        /// Override of the Equals Method
        /// </summary>
        /// <param name="obj">The object being compared to</param>
        /// <returns>True if the two objects are equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            // A null or any other type gives false. String fields are compared with ==, so null
            // serial numbers or types match each other without throwing.
            if (obj is ProbeInfoType)
            {

                ProbeInfoType pInfo = (ProbeInfoType)obj;

                // A match occurres when all five values are equal.
                if ((pInfo.CalDay == this.CalDay) && (pInfo.CalMonth == this.CalMonth) &&
                    (pInfo.CalYear == this.CalYear) && (pInfo.ProbeType == this.ProbeType) &&
                    (pInfo.SerialNo == this.SerialNo))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Override of the GetHashCode
        /// </summary>
        /// <returns>The HashCode</returns>
        public override int GetHashCode()
        {
            // Hashes the same five fields Equals compares, so equal probes always get equal hash
            // codes. A null SerialNo or ProbeType, as in a default struct, hashes as 0.
            return this.CalDay.GetHashCode() + this.CalMonth.GetHashCode() +
                   this.CalYear.GetHashCode() + (this.SerialNo == null ? 0 : this.SerialNo.GetHashCode()) +
                   (this.ProbeType == null ? 0 : this.ProbeType.GetHashCode());
        }

        
        /// <summary>
        /// Overload to setup == on the Struct
        /// </summary>
        /// <param name="me">The first struct</param>
        /// <param name="other">the struct to be compared to</param>
        /// <returns>True if equal, false otherwise.</returns>
        public static bool operator ==(ProbeInfoType me, ProbeInfoType other)
        {
            // If either are null then cannot check the fields of the object
            // because it will throw an execption.
            if (((Object)me == null) || ((Object)other == null))
                return false;

            return me.Equals(other);
        }

        /// <summary>
        /// Overload to setup != on the Struct.
        /// </summary>
        /// <param name="me">the first struct</param>
        /// <param name="other">The struct being compared to.</param>
        /// <returns>True if not equal, false otherwise.</returns>
        public static bool operator !=(ProbeInfoType me, ProbeInfoType other)
        {
            // Built on == so the two operators can never disagree.
            return !(me == other);
        }

        public String ProbeType
        {
            get { return pProbeType; }
            set { pProbeType = value; }
        }

        public String SerialNo
        {
            get { return pSerialNo; }
            set { pSerialNo = value; }
        }

        public int CalDay
        {
            get { return pCalDay; }
            set { pCalDay = value; }
        }

        public int CalMonth
        {
            get { return pCalMonth; }
            set { pCalMonth = value; }
        }

        public int CalYear
        {
            get { return pCalYear; }
            set { pCalYear = value; }
        }
        public decimal? BatteryLevel
        {
            get { return batteryLevel; }
            set { batteryLevel = value; }
        }
        public decimal? SignalStrength
        {
            get { return signalStrength; }
            set { signalStrength = value; }
        }
        
        
    }
}
