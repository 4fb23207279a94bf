namespace Thorlabs.MotionControl.GenericMotorCLI.Internal
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    public static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.GenericMotorCLI.Helpers
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    public static class NamespaceInfo
    {
    }
}
