namespace QSFP_DD.Wrapper
{
	/// <summary>
	/// Lists the boards the native driver counts.
	/// </summary>
	public static class CMIS_APIWrapper
	{
		/// <summary>
		/// Fills ids with the indexes of the boards the driver counts, at most ids.Length of them,
		/// and returns how many it filled. Every board this driver counts is of the one type it
		/// serves.
		/// </summary>
		public static int EnumerateDevices(DEVICETYPE type, ushort[] ids)
		{
			int count = (int)System.Math.Min(new WrapperQSFPDD().GetDeviceCount(), (uint)ids.Length);
			for (int i = 0; i < count; i++)
			{
				ids[i] = (ushort)i;
			}
			return count;
		}
	}
}
