namespace QSFP_DD
{
	/// <summary>
	/// The eight modules of the board, in the order the log export writes them (modules 1 to 8);
	/// each value is the module's index in the log lists.
	/// </summary>
	internal enum Sensors
	{
		SlaveBDC,
		MasterBDC,
		SlaveWallIn,
		MasterWallIn,
		SlaveWallOut,
		MasterWallOut,
		SlaveMid,
		MasterMid
	}
}
