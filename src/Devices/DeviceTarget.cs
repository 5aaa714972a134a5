/*
 * Lists the device platforms targeted, plus a NotSupported value.
 */
namespace Devices
{
    public enum DeviceTarget
    {
        Android,
        Ios,
        NotSupported
    }
}
