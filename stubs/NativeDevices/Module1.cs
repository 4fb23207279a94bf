// Stand-in for the native entry points that the DeviceManagerCLI code calls through Module1
// (core device state, static device information, logging); each takes the id read from a handle block.
// A log entry's category is its logging mask bit.
public static unsafe partial class Module1
{
    // The device families, by the type prefixes the CLI libraries register.
    private static readonly int[] PiezoTypes = { 29, 41, 44, 51, 59, 71, 81, 84, 92, 95 };
    private static readonly int[] DCMotorTypes = { 27, 28, 43, 67, 73, 79, 83, 101, 103, 105 };
    private static readonly int[] StepperMotorTypes = { 26, 40, 45, 49, 50, 55, 70, 80 };
    private static readonly int[] LaserTypes = { 56, 64, 86, 98 };
    private static readonly int[] OtherTypes = { 22, 24, 37, 38, 52, 57, 65, 68, 69, 74, 77, 82, 85, 87, 89, 97, 111, 112 };

    private static bool IsOf(long handle, int[] types)
    {
        return System.Array.IndexOf(types, NativeModule.Device(handle).TypeId) >= 0;
    }

    public static void dow()
    {
        NativeModule.BuildDeviceList();
    }

    public static bool dph(long handle)
    {
        NativeDevice device = NativeModule.Device(handle);
        return device != null && device.Connected && NativeModule.IsListed(device.SerialNo);
    }

    public static bool dpo(long handle)
    {
        return NativeModule.Device(handle) != null && NativeModule.Simulating;
    }

    public static int dpf(long handle)
    {
        return NativeModule.Device(handle)?.TypeId ?? 0;
    }

    public static void dpm(long handle)
    {
    }

    public static bool dpp(long handle, short bay)
    {
        NativeDevice device = NativeModule.Device(handle);
        return device != null && bay >= 1 && bay <= device.Channels;
    }

    public static char* dnt(long handle)
    {
        return (char*)NativeModule.Device(handle).SerialText;
    }

    public static char* dns(long handle)
    {
        return (char*)NativeModule.Device(handle).NameText;
    }

    public static char* dnr(long handle)
    {
        return (char*)NativeModule.Device(handle).NameText;
    }

    /// <summary>The wake-up time in ms: a rack's bays report in turn, 100 ms apart; a single device is awake at once.</summary>
    public static short dnq(long handle)
    {
        NativeDevice device = NativeModule.Device(handle);
        return (short)(device.Channels > 1 ? 100 * device.Channels : 0);
    }

    /// <summary>The product id is the device type.</summary>
    public static ulong dnp(long handle)
    {
        return (ulong)NativeModule.Device(handle).TypeId;
    }

    public static ulong dno(long handle)
    {
        return (ulong)NativeModule.Device(handle).TypeId;
    }

    public static bool dnn(long handle)
    {
        return NativeModule.Device(handle).TypeId > 0;
    }

    public static bool dnm(long handle)
    {
        return NativeModule.Device(handle).IsMotor;
    }

    public static bool dnl(long handle)
    {
        return IsOf(handle, PiezoTypes);
    }

    public static bool dnk(long handle)
    {
        return IsOf(handle, DCMotorTypes);
    }

    public static bool dnj(long handle)
    {
        return IsOf(handle, StepperMotorTypes);
    }

    public static bool dni(long handle)
    {
        return IsOf(handle, LaserTypes);
    }

    /// <summary>A custom type is one that none of the lists above names.</summary>
    public static bool dnh(long handle)
    {
        return dnn(handle) && !dnl(handle) && !dnk(handle) && !dnj(handle) && !dni(handle) && !IsOf(handle, OtherTypes);
    }

    public static bool dng(long handle)
    {
        return NativeModule.Device(handle).Channels > 1;
    }

    public static int dnf(long handle)
    {
        return NativeModule.Device(handle).Channels;
    }

    public static ushort dne(long handle)
    {
        return (ushort)((1 << NativeModule.Device(handle).Channels) - 1);
    }

    public static int dny(long handle)
    {
        return NativeModule.LogEntry(handle).Category;
    }

    public static int doa(long handle)
    {
        return NativeModule.LogEntry(handle).Category;
    }

    public static void dob(uint loggingMask, uint outputDebugStringMask)
    {
        NativeModule.SetMasks(loggingMask);
    }

    public static void dod(uint loggingMask, uint outputDebugStringMask)
    {
        NativeModule.SetMasks(loggingMask);
    }

    public static void cky(void* destination, void* source)
    {
        System.Buffer.MemoryCopy(source, destination, 24, 24);
    }

    public static void ckb(void* buffer)
    {
        *(long*)buffer = 0;
    }
}
