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
		ML4062_LB2a_40
	}
}
