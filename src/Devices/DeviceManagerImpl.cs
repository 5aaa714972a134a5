/*
 * DeviceManager that reports Android as both runtime type and device target wherever it runs, and
 * never reports a development build. GetRuntimeTypeName maps the runtime type to a lowercase name,
 * which here is always "android".
 */
using System;

namespace Devices
{
    public class DeviceManagerImpl : DeviceManager
    {
        public RuntimeType GetRuntimeType()
        {
            return RuntimeType.Android;
        }
        
        public DeviceTarget GetDeviceTarget()
        {
            return DeviceTarget.Android;
        }

        public string GetRuntimeTypeName()
        {
            
            switch (GetRuntimeType())
            {
                case RuntimeType.Editor:
                    return "editor";
                case RuntimeType.Android:
                    return "android";
                case RuntimeType.Ios:
                    return "ios";
                default:
                    // Only a RuntimeType outside the three handled members reaches here.
                    throw new Exception("This RuntimeType Name isn't managed");
            }
        }

        public bool IsDevelopmentBuild()
        {
            return false;
        }
    }
}
