// Only what compiles for now: a replacement of Managed DirectX's DirectInput, which the issue
// "Keys and joysticks: capture dialogs, key names and the DirectInput replacement" makes real.
using System.Collections.Generic;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass
    {
        GameControl = 4,
    }

    public enum EnumDevicesFlags
    {
        AttachedOnly = 1,
    }

    public class DeviceInstance
    {
        public string InstanceName;
    }

    public class Manager
    {
        public static List<DeviceInstance> GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            return new List<DeviceInstance>();
        }
    }
}
