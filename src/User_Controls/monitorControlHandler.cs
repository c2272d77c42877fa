/*
 * Declares a void callback signature that takes a single bool argument.
 */
namespace QSFP_DD.User_Controls
{
	public delegate void monitorControlHandler(bool pauseMonitor);
}
