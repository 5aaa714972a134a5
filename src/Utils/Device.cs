/*
 * Answers device queries from the runtime: the platform name comes from a new DeviceManagerImpl,
 * the model is the OS description string, and the country is the current region's two-letter code.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using Devices;

namespace Utils
{
    /// <summary>
    /// What the app knows of the device it runs on.
    /// </summary>
    public class Device : IDeviceInfoProvider
    {
        public static IDeviceInfoProvider Default()
        {
            return new Device();
        }

        public string GetDevicePlatformName()
        {
            return new DeviceManagerImpl().GetRuntimeTypeName();
        }

        public string GetDeviceModel()
        {
            return RuntimeInformation.OSDescription;
        }

        public string GetCountryCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
