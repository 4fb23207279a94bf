namespace Thorlabs.MotionControl.Kinesis.Common
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.Utils
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Device
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Generic
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Annotations
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.SequenceCollection
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.ViewInterfaces
{
    /// <summary>Holds the namespace that first-commit files import; they call nothing in it.</summary>
    internal static class NamespaceInfo
    {
    }
}
