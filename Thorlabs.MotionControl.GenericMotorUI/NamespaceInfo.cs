namespace Thorlabs.MotionControl.GenericMotorUI
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    public static class NamespaceInfo
    {
    }
}
