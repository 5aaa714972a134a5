/*
 * The factory returns a new DeviceManagerImpl on each call.
 */
namespace Devices
{
    public class DeviceModule
    {
        // Factory
        public DeviceManager CreateDeviceManager()
		{
		    return new DeviceManagerImpl();
		}
	}
}
