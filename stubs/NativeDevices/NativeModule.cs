// Stand-in for the native device manager library and the devices behind it (not in this repo).
// A device is a plain in-memory object for each serial number listed in the text file that the
// MOTIONCONTROL_DEVICES_FILE environment variable names: one serial number a line, optionally
// followed by its channel count and the word "motor" for a motor, which may name its stage next
// (e.g. "28000001 1 motor DDSM100"); blank lines and lines starting with '#' are skipped.
// Native objects are handed out as unmanaged blocks whose first 64 bits hold an id into the table here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceSupport;

public static unsafe partial class NativeModule
{
    public const string DeviceFileVariable = "MOTIONCONTROL_DEVICES_FILE";

    public unsafe delegate void LogCallback(void* item);

    private static readonly object _lock = new object();
    private static readonly Dictionary<long, object> _handles = new Dictionary<long, object>();
    private static readonly HashSet<IntPtr> _blocks = new HashSet<IntPtr>();
    private static readonly Dictionary<string, NativeDevice> _devices = new Dictionary<string, NativeDevice>();
    private static readonly List<LogCallback> _logCallbacks = new List<LogCallback>();
    private static List<string> _deviceList = new List<string>();
    private static long _lastId;
    private static uint _loggingMask;

    public static bool Simulating { get; private set; }

    /// <summary>Re-reads the device file; devices keep their state while they stay listed.</summary>
    public static void BuildDeviceList()
    {
        var list = new List<string>();
        string path = Environment.GetEnvironmentVariable(DeviceFileVariable);
        string[] lines = !string.IsNullOrEmpty(path) && File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        foreach (string line in lines)
        {
            string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#") || list.Contains(parts[0]))
                continue;
            short channels;
            NativeDevice device = Device(parts[0]);
            device.Channels = parts.Length > 1 && short.TryParse(parts[1], out channels) && channels > 0 ? channels : (short)1;
            int motor = Array.IndexOf(parts, "motor");
            device.IsMotor = motor > 0;
            device.Stage = motor > 0 && motor + 1 < parts.Length ? parts[motor + 1] : null;
            list.Add(parts[0]);
        }
        lock (_lock)
        {
            _deviceList = list;
            foreach (NativeDevice device in _devices.Values)
            {
                device.Connected &= list.Contains(device.SerialNo);
            }
        }
    }

    public static List<string> DeviceList()
    {
        lock (_lock)
        {
            return new List<string>(_deviceList);
        }
    }

    internal static bool IsListed(string serialNo)
    {
        lock (_lock)
        {
            return _deviceList.Contains(serialNo);
        }
    }

    /// <summary>The serial number's digits before its last six, 0 when it has no such digits.</summary>
    public static int TypeIdOf(string serialNo)
    {
        string serial = (serialNo ?? "").Split('-')[0];
        int typeId;
        return serial.Length > 6 && int.TryParse(serial.Substring(0, serial.Length - 6), out typeId) ? typeId : 0;
    }

    public static string StandardName(int typeId)
    {
        return "Device type " + typeId;
    }

    internal static NativeDevice Device(string serialNo)
    {
        lock (_lock)
        {
            NativeDevice device;
            if (!_devices.TryGetValue(serialNo, out device))
            {
                device = new NativeDevice(serialNo);
                _devices.Add(serialNo, device);
            }
            return device;
        }
    }

    internal static object Target(long id)
    {
        lock (_lock)
        {
            object target;
            _handles.TryGetValue(id, out target);
            return target;
        }
    }

    internal static NativeDevice Device(long id)
    {
        return Target(id) as NativeDevice;
    }

    internal static IntPtr Alloc(object target)
    {
        IntPtr block = Marshal.AllocHGlobal(sizeof(long));
        lock (_lock)
        {
            *(long*)block = ++_lastId;
            _handles.Add(_lastId, target);
            _blocks.Add(block);
        }
        return block;
    }

    public static void Release(void* block)
    {
        if (block == null)
            return;
        // The block itself stays allocated: a wrapper released twice (Dispose, then its finalizer)
        // or read late by a poll finds id 0 rather than freed memory. A block this module did not
        // hand out is left alone.
        lock (_lock)
        {
            if (!_blocks.Contains((IntPtr)block))
                return;
            _handles.Remove(*(long*)block);
            *(long*)block = 0;
        }
    }

    /// <summary>A native object that can keep a copy of its values and put them back.</summary>
    internal interface IKeepsState
    {
        void StoreState();

        void RestoreState();
    }

    /// <summary>Keeps a copy of the values of the controller behind the handle.</summary>
    public static void StoreState(long handle)
    {
        ((IKeepsState)Target(handle)).StoreState();
    }

    /// <summary>Puts back the values StoreState kept, if any.</summary>
    public static void RestoreState(long handle)
    {
        ((IKeepsState)Target(handle)).RestoreState();
    }

    public static IntPtr CreateCoreDevice(string serialNo)
    {
        return Alloc(Device(serialNo));
    }

    public static IntPtr OpenDeviceInfo(string serialNo)
    {
        return Alloc(Device(serialNo));
    }

    /// <summary>Gives null on success, else a native exception record.</summary>
    public static IntPtr Connect(long handle, string functionName)
    {
        NativeDevice device = Device(handle);
        if (device == null || !IsListed(device.SerialNo))
        {
            string deviceID = device?.SerialNo ?? "";
            Log(0x2, deviceID, "Device not found");
            return Error(deviceID, functionName, "Device not found");
        }
        device.Connected = true;
        Log(0x8, device.SerialNo, "Device connected");
        return IntPtr.Zero;
    }

    public static void Disconnect(long handle)
    {
        NativeDevice device = Device(handle);
        if (device != null && device.Connected)
        {
            device.Connected = false;
            Log(0x8, device.SerialNo, "Device disconnected");
        }
    }

    /// <summary>The device flashes its front panel LED; the stand-in logs the request.</summary>
    public static void Identify(long handle)
    {
        Log(0x8, Device(handle).SerialNo, "Device identified");
    }

    /// <summary>The part number of the stage the device reads from its stage; null when the line names none.</summary>
    public static string StageName(long handle)
    {
        return Device(handle).Stage;
    }

    private static IntPtr Error(string deviceID, string functionName, string message)
    {
        var exception = (CDeviceException*)Marshal.AllocHGlobal(sizeof(CDeviceException));
        exception->DeviceID = (char*)Marshal.StringToHGlobalUni(deviceID);
        exception->FunctionName = (char*)Marshal.StringToHGlobalUni(functionName);
        exception->Message = (char*)Marshal.StringToHGlobalUni(message);
        return (IntPtr)exception;
    }

    public static NativeHardwareInfo GetHardwareInfo(long handle)
    {
        NativeDevice device = Device(handle);
        uint serialNumber;
        uint.TryParse(device.SerialNo, out serialNumber);
        return new NativeHardwareInfo
        {
            SerialNumber = serialNumber,
            Name = StandardName(device.TypeId),
            Notes = StandardName(device.TypeId),
            FirmwareVersion = 0x010000,
            SoftwareVersion = 0x010000,
            HardwareVersion = 1,
            NumChannels = (ushort)device.Channels,
            DeviceDependantData = new byte[12]
        };
    }

    public static void InitializeSimulations()
    {
        Simulating = true;
    }

    public static void UninitializeSimulations()
    {
        Simulating = false;
    }

    internal static void SetMasks(uint loggingMask)
    {
        lock (_lock)
        {
            _loggingMask = loggingMask;
        }
    }

    public static void AddLogCallback(LogCallback callback)
    {
        lock (_lock)
        {
            _logCallbacks.Add(callback);
        }
    }

    public static void RemoveLogCallback(LogCallback callback)
    {
        lock (_lock)
        {
            _logCallbacks.Remove(callback);
        }
    }

    /// <summary>
    /// Hands each collector an entry of its own, if the logging mask has the entry's category bit
    /// (0x2 error, 0x8 information, ...).
    /// </summary>
    internal static void Log(int category, string deviceID, string message)
    {
        LogCallback[] callbacks;
        lock (_lock)
        {
            if ((category & _loggingMask) == 0)
                return;
            callbacks = _logCallbacks.ToArray();
        }
        var entry = new NativeLogEntry { Category = category, ID = deviceID, Message = message, Time = DateTime.Now };
        foreach (LogCallback callback in callbacks)
        {
            callback((void*)Alloc(entry));
        }
    }

    public static NativeLogEntry LogEntry(long handle)
    {
        return Target(handle) as NativeLogEntry;
    }
}

public sealed class NativeDevice
{
    internal readonly IntPtr SerialText;
    internal readonly IntPtr NameText;

    internal NativeDevice(string serialNo)
    {
        SerialNo = serialNo;
        TypeId = NativeModule.TypeIdOf(serialNo);
        Channels = 1;
        SerialText = Marshal.StringToHGlobalUni(serialNo);
        NameText = Marshal.StringToHGlobalUni(NativeModule.StandardName(TypeId));
    }

    public string SerialNo { get; }

    public int TypeId { get; }

    public short Channels { get; internal set; }

    public bool IsMotor { get; internal set; }

    public string Stage { get; internal set; }

    public bool Connected { get; internal set; }
}

public sealed class NativeHardwareInfo
{
    public uint SerialNumber;
    public string Name;
    public string Notes;
    public uint FirmwareVersion;
    public uint SoftwareVersion;
    public ushort HardwareVersion;
    public ushort ModState;
    public ushort NumChannels;
    public byte[] DeviceDependantData;
}

public sealed class NativeLogEntry
{
    public int Category;
    public string ID;
    public string Message;
    public DateTime Time;
    public Dictionary<string, object> Properties = new Dictionary<string, object>();
}
