/*
 * A value struct holding two integer fields and one date-and-time string.
 */
namespace QSFP_DD.Wrapper
{
	public struct FWInfo
	{
		public int FWDeviceID;

		public int FWRev;

		public string DateAndTime;
	}
}
