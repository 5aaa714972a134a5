/*
 * Contract for platform name, device model and country code queries.
 */
namespace Utils
{
    public interface IDeviceInfoProvider
    {
        string GetDevicePlatformName();
        string GetDeviceModel();
        string GetCountryCode();
    }
}
