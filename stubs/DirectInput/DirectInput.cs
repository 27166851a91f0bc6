// A stand-in for Managed DirectX's DirectInput (Microsoft.DirectX.DirectInput), with only the
// members that RalveRix.GetJoysticks and frmGetJoy call, working on Linux's joystick devices:
// the game controllers are /dev/input/jsN, named by /sys/class/input/jsN/device/name, and a
// device's state comes from the js_event records read from it. The environment variable
// DIRECTINPUT_ROOT, when set, names a folder that stands for / (a test lays a fake device there).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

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

    public enum DeviceDataFormat
    {
        Joystick = 2,
    }

    public class DeviceInstance
    {
        public string InstanceName;
        public Guid InstanceGuid;
    }

    public class Manager
    {
        internal static string Folder(string path)
        {
            string root = Environment.GetEnvironmentVariable("DIRECTINPUT_ROOT");
            return Path.Combine(string.IsNullOrEmpty(root) ? "/" : root, path);
        }

        /// <summary>
        /// Every js device is a game controller, attached while its file is there. The instance
        /// Guid holds the device's number N in its first four bytes.
        /// </summary>
        public static List<DeviceInstance> GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            List<DeviceInstance> devices = new List<DeviceInstance>();
            string folder = Folder("dev/input");
            if (!Directory.Exists(folder))
                return devices;

            List<int> numbers = new List<int>();
            foreach (string path in Directory.GetFileSystemEntries(folder, "js*"))
            {
                int number;
                if (int.TryParse(Path.GetFileName(path).Substring(2), out number))
                    numbers.Add(number);
            }
            numbers.Sort();

            foreach (int number in numbers)
            {
                string nameFile = Path.Combine(Folder("sys/class/input"), "js" + number + "/device/name");
                DeviceInstance device = new DeviceInstance();
                device.InstanceName = File.Exists(nameFile) ? File.ReadAllText(nameFile).Trim() : "js" + number;
                device.InstanceGuid = new Guid(number, 0, 0, new byte[8]);
                devices.Add(device);
            }
            return devices;
        }
    }

    /// <summary>
    /// The state as DirectInput's joystick format gives it: axes from 0 to 65535 (32767 in the
    /// middle), a button pressed when its byte has 0x80, a POV in hundredths of a degree clockwise
    /// from up, -1 when centred.
    /// </summary>
    public class JoystickState
    {
        private byte[] m_buttons;
        private int[] m_pointOfView;

        internal JoystickState(int x, int y, byte[] buttons, int[] pointOfView)
        {
            X = x;
            Y = y;
            m_buttons = buttons;
            m_pointOfView = pointOfView;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public byte[] GetButtons()
        {
            return m_buttons;
        }

        public int[] GetPointOfView()
        {
            return m_pointOfView;
        }
    }

    public class Device : IDisposable
    {
        private const int O_NONBLOCK = 0x800;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

        [DllImport("libc")]
        private static extern int close(int fd);

        private string m_path;
        private int m_fd = -1;
        // The input event code (ABS_) of each js axis, in axis order.
        private List<int> m_axes = new List<int>();
        private int m_x = 32767;
        private int m_y = 32767;
        private byte[] m_buttons = new byte[128];
        // ABS_HAT0X to ABS_HAT3Y: -1, 0 or 1 each.
        private int[] m_hats = new int[8];

        public Device(Guid instanceGuid)
        {
            string name = "js" + BitConverter.ToInt32(instanceGuid.ToByteArray(), 0);
            m_path = Path.Combine(Manager.Folder("dev/input"), name);

            // The js driver numbers the axes in the order of the bits set in the device's ABS
            // capability mask: hex words, the highest first.
            string capabilities = Path.Combine(Manager.Folder("sys/class/input"), name + "/device/capabilities/abs");
            if (File.Exists(capabilities))
            {
                string[] words = File.ReadAllText(capabilities).Trim().Split(' ');
                for (int w = 0; w < words.Length; w++)
                {
                    ulong bits = ulong.Parse(words[words.Length - 1 - w], NumberStyles.HexNumber);
                    for (int b = 0; b < 64; b++)
                    {
                        if ((bits >> b & 1) != 0)
                            m_axes.Add(w * 64 + b);
                    }
                }
            }
        }

        /// <summary>
        /// A js device gives joystick data only.
        /// </summary>
        public void SetDataFormat(DeviceDataFormat format)
        {
        }

        public void Acquire()
        {
            if (m_fd == -1)
                m_fd = open(m_path, O_NONBLOCK);
            if (m_fd == -1)
                throw new IOException("Cannot open " + m_path + " (error " + Marshal.GetLastWin32Error() + ")");
        }

        /// <summary>
        /// Reads the events waiting on the device (struct js_event: uint time, short value, byte
        /// type, byte number; type 0x01 a button, 0x02 an axis, 0x80 added for the initial state).
        /// </summary>
        public void Poll()
        {
            byte[] e = new byte[8];
            while (m_fd != -1 && read(m_fd, e, (IntPtr)8).ToInt64() == 8)
            {
                short value = BitConverter.ToInt16(e, 4);
                int type = e[6] & ~0x80;
                int number = e[7];

                if (type == 0x01 && number < m_buttons.Length)
                    m_buttons[number] = (byte)((value != 0) ? 0x80 : 0);
                else if (type == 0x02)
                {
                    // Without a capability mask axis N is taken for ABS code N.
                    int code = (number < m_axes.Count) ? m_axes[number] : number;
                    if (code == 0x00)
                        m_x = value + 32767;
                    else if (code == 0x01)
                        m_y = value + 32767;
                    else if (code >= 0x10 && code <= 0x17)
                        m_hats[code - 0x10] = Math.Sign(value);
                }
            }
        }

        public JoystickState CurrentJoystickState
        {
            get
            {
                int[] pointOfView = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    int x = m_hats[2 * i];
                    int y = m_hats[2 * i + 1];
                    pointOfView[i] = (x == 0 && y == 0) ? -1 : ((int)Math.Round(Math.Atan2(x, -y) * 18000 / Math.PI) + 36000) % 36000;
                }
                return new JoystickState(m_x, m_y, (byte[])m_buttons.Clone(), pointOfView);
            }
        }

        public void Dispose()
        {
            if (m_fd != -1)
                close(m_fd);
            m_fd = -1;
        }
    }
}
