/*
 * Lists device types, each with an explicit integer value from zero to six.
 */
namespace QSFP_DD.Wrapper
{
	public enum DEVICETYPE
	{
		QDD = 0,
		OSFP = 1,
		ML4064_TR = 2,
		SFP_DD = 3,
		QSFP = 4,
		ML4062_TR = 5,
		ML4062_CNT = 6
	}
}
