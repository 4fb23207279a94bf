namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// One HID device opened by its path. ReadDeviceStates blocks on the next input report and
    /// keeps it; ProcessDeviceStates passes the last report to the device's controls.
    /// </summary>
    internal class HidDevice : IHidDevice
    {
        private readonly object _lock = new object();
        private HidDeviceData _lastData;

        internal HidDevice(string devicePath, string description)
        {
            DevicePath = devicePath;
            Description = description;
            IntPtr handle = NativeMethods.OpenDeviceIO(devicePath, 0);
            try
            {
                StringBuilder product = new StringBuilder(256);
                Product = NativeMethods.HidD_GetProductString(handle, product, product.Capacity * 2) ? product.ToString() : description;
                NativeMethods.HIDD_ATTRIBUTES attributes = new NativeMethods.HIDD_ATTRIBUTES { Size = Marshal.SizeOf(typeof(NativeMethods.HIDD_ATTRIBUTES)) };
                NativeMethods.HidD_GetAttributes(handle, ref attributes);
                Attributes = new HidDeviceAttributes(attributes.VendorID, attributes.ProductID, attributes.VersionNumber);
                Capabilities = HidDeviceCapabilities.GetCapabilities(handle, Product);
                IsConnected = Capabilities != null;
            }
            finally
            {
                NativeMethods.CloseHandle(handle);
            }
        }

        public IntPtr Handle { get; private set; }

        public bool IsOpen { get; private set; }

        public bool IsConnected { get; private set; }

        public string Description { get; private set; }

        public string Product { get; private set; }

        public int Usage
        {
            get { return Capabilities.Usage; }
        }

        public int UsagePage
        {
            get { return Capabilities.UsagePage; }
        }

        public bool IsActive { get; set; }

        public HidDeviceCapabilities Capabilities { get; private set; }

        public HidDeviceAttributes Attributes { get; private set; }

        public Dictionary<short, HidButton> Buttons
        {
            get { return Capabilities.Buttons; }
        }

        public Dictionary<short, HidNumericBase> AnalogCtrls
        {
            get { return Capabilities.AnalogCtrls; }
        }

        public string DevicePath { get; private set; }

        public bool MonitorDeviceEvents
        {
            get { return false; }
        }

        public void OpenDevice()
        {
            if (IsOpen) return;
            Handle = NativeMethods.OpenDeviceIO(DevicePath, NativeMethods.GENERIC_READ | NativeMethods.GENERIC_WRITE);
            IsOpen = Handle != NativeMethods.INVALID_HANDLE_VALUE;
        }

        public void CloseDevice(bool forceClose)
        {
            if (!IsOpen) return;
            if (forceClose)
            {
                NativeMethods.CancelIoEx(Handle, IntPtr.Zero);
            }
            NativeMethods.CloseHandle(Handle);
            Handle = IntPtr.Zero;
            IsOpen = false;
        }

        /// <summary>Reads the next input report; a failed read marks the device disconnected.</summary>
        public void ReadDeviceStates()
        {
            OpenDevice();
            HidDeviceData data;
            if (!IsOpen)
            {
                data = new HidDeviceData(HidDeviceData.ReadStatus.NotConnected);
            }
            else
            {
                byte[] buffer = new byte[Math.Max((int)Capabilities.InputReportByteLength, 1)];
                uint read;
                if (NativeMethods.ReadFile(Handle, buffer, (uint)buffer.Length, out read, IntPtr.Zero))
                {
                    data = read > 0 ? new HidDeviceData(buffer, HidDeviceData.ReadStatus.Success) : new HidDeviceData(HidDeviceData.ReadStatus.NoDataRead);
                }
                else
                {
                    data = new HidDeviceData(HidDeviceData.ReadStatus.ReadError);
                    IsConnected = false;
                    CloseDevice(false);
                }
            }
            lock (_lock)
            {
                _lastData = data;
            }
        }

        /// <summary>Applies the last report read to the buttons and analog controls.</summary>
        public void ProcessDeviceStates()
        {
            HidDeviceData data;
            lock (_lock)
            {
                data = _lastData;
                _lastData = null;
            }
            if (data == null || data.Status != HidDeviceData.ReadStatus.Success) return;
            HidReport report = new HidReport(Capabilities.InputReportByteLength, data);
            if (!report.Exists) return;
            Capabilities.GetButtonStates(report.Data);
            Capabilities.GetAnalogValues(report.Data);
        }

        internal static class NativeMethods
        {
            public const uint GENERIC_READ = 0x80000000;
            public const uint GENERIC_WRITE = 0x40000000;
            public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
            private const uint FILE_SHARE_READ = 1;
            private const uint FILE_SHARE_WRITE = 2;
            private const uint OPEN_EXISTING = 3;

            [StructLayout(LayoutKind.Sequential)]
            public struct HIDD_ATTRIBUTES
            {
                public int Size;
                public ushort VendorID;
                public ushort ProductID;
                public ushort VersionNumber;
            }

            public static IntPtr OpenDeviceIO(string devicePath, uint access)
            {
                return CreateFile(devicePath, access, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            }

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CancelIoEx(IntPtr hFile, IntPtr lpOverlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);

            [DllImport("hid.dll", SetLastError = true)]
            public static extern bool HidD_GetAttributes(IntPtr hidDeviceObject, ref HIDD_ATTRIBUTES attributes);

            [DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool HidD_GetProductString(IntPtr hidDeviceObject, StringBuilder buffer, int bufferLength);
        }
    }
}
