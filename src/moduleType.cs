namespace QSFP_DD
{
	/// <summary>
	/// Members have no explicit values, so they number from zero in declaration order; inserting or
	/// reordering members shifts every later value.
	/// </summary>
	internal enum moduleType
	{
		ML4062_TL2,
		ML4062_TL2a,
		ML4062_LB2a,
		ML4062_LB2a_40,
		// Names the monitor and the logging timers read for the three CMIS types.
		N400G_4x400 = ML4062_TL2a,
		N100G_4x200 = ML4062_LB2a,
		N100G_2x400 = ML4062_LB2a_40
	}
}
