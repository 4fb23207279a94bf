// Stand-in for the native entry points that the DeviceManagerCLI code calls through Module1
// (core device state, static device information, logging); each takes the id read from a handle block.
// A log entry's category is its logging mask bit.
public static unsafe partial class Module1
{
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

    public static short dnq(long handle)
    {
        return 0;
    }

    public static ulong dnp(long handle)
    {
        return 0;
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
        return false;
    }

    public static bool dnk(long handle)
    {
        return false;
    }

    public static bool dnj(long handle)
    {
        return false;
    }

    public static bool dni(long handle)
    {
        return false;
    }

    public static bool dnh(long handle)
    {
        return false;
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
