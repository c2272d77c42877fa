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
        /// Built by appending characters, so it should start null or empty before each Ping.
        /// </summary>
        public string DateAndTime;
    }
}
