/*
 * Outcome codes for native device calls: failure, success, partial data.
 */
namespace QSFP_DD
{
    public enum MPResult
    {
        MPUSB_FAIL,
        MPUSB_SUCCES,
        MPUSB_SUCCESS_LESS_DATA
    }
}
