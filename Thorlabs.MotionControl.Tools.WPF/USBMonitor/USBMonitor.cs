using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Interop;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// Watches USB devices being plugged in and removed through a hidden message window that the
    /// system sends its device change notifications to, and reports each with its product and vendor ID.
    /// </summary>
    public class USBMonitor
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private static readonly Guid UsbDeviceInterface = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        private readonly HwndSource _source;

        public enum USBState
        {
            Added,
            Removed
        }

        public delegate void USB_Device_Changed(USBState state, uint pid, uint vid);

        public event USB_Device_Changed UsbDeviceChanged;

        public USBMonitor()
        {
            // Parent -3 is HWND_MESSAGE, a message-only window that is never shown.
            _source = new HwndSource(new HwndSourceParameters("USBMonitor") { ParentWindow = new IntPtr(-3) });
            _source.AddHook(WndProc);
            var filter = new DeviceInterfaceFilter
            {
                Size = Marshal.SizeOf(typeof(DeviceInterfaceFilter)),
                DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
                ClassGuid = UsbDeviceInterface
            };
            // Flags 0 names a window handle as the recipient; only the USB device interface class
            // is delivered.
            RegisterDeviceNotification(_source.Handle, ref filter, 0);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int eventType = wParam.ToInt32();
            // Offset 4 is the device type of the broadcast header; volume, port and other
            // notifications are ignored.
            if (msg == WM_DEVICECHANGE && (eventType == DBT_DEVICEARRIVAL || eventType == DBT_DEVICEREMOVECOMPLETE)
                && lParam != IntPtr.Zero && Marshal.ReadInt32(lParam, 4) == DBT_DEVTYP_DEVICEINTERFACE)
            {
                // The device path follows the 28 byte header, e.g. \\?\USB#VID_0403&PID_FAF0#...
                Match ids = Regex.Match(Marshal.PtrToStringUni(lParam + 28) ?? "", "VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
                if (ids.Success)
                {
                    // The delegate takes PID before VID: VID_0403&PID_FAF0 gives pid 0xFAF0 =
                    // 64240 and vid 0x0403 = 1027.
                    UsbDeviceChanged?.Invoke(eventType == DBT_DEVICEARRIVAL ? USBState.Added : USBState.Removed,
                        Convert.ToUInt32(ids.Groups[2].Value, 16), Convert.ToUInt32(ids.Groups[1].Value, 16));
                }
            }
            // handled is left false, so other hooks still see the message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Three ints and the GUID make the 28 byte header read past in WndProc; Name, as one
        /// short, pads the struct to 32, the Size passed in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DeviceInterfaceFilter
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
            public short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DeviceInterfaceFilter filter, int flags);
    }
}
