/*
 * Declares queries for the runtime type, target platform, runtime name and development-build flag.
 */
namespace Devices
{
    public interface DeviceManager
    {
        RuntimeType GetRuntimeType();
        DeviceTarget GetDeviceTarget();
        string GetRuntimeTypeName();
        bool IsDevelopmentBuild();
    }
}
