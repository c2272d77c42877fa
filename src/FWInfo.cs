namespace QSFP_DD
{
    /// <summary>
    /// Firmware identity filled by Ping from its reply buffer.
    /// </summary>
    public struct FWInfo
    {
        public int FWDeviceID;
        public int FWRev;
        /// <summary>
        /// Built anew by each successful Ping, one character per reply byte.
        /// </summary>
        public string DateAndTime;
    }
}
