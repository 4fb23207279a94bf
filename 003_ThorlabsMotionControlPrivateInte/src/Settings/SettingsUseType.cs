using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Settings that can be used from within a <see cref="DeviceSettings"/> instance.
    /// </summary>
    public enum SettingsUseType
    {
        /// <summary>
        /// Numbering starts at 1. UseEitherSettings (3) is the sum of the other two values, but the
        /// enum is not marked [Flags].
        /// </summary>
        [StringValue("Must use settings from device")]
        OnlyUseDeviceSettings = 1,
        [StringValue("Must use settings from file")]
        OnlyUseFileSettings = 2,
        [StringValue("Can use stored or device settings")]
        UseEitherSettings = 3
    }
}
