namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.Interfaces
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionLookup
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceCore
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.DeviceManagerCLI.Helpers
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    public static class NamespaceInfo
    {
    }
}
