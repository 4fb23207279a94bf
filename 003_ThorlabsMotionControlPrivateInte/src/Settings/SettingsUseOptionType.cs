/*
 * Chooses device or locally stored settings. StringValue attributes carry display text, and zero
 * has no member.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    public enum SettingsUseOptionType
    {
        [StringValue("Use settings from device")]
        UseDeviceSettings = 1,
        [StringValue("Use settings stored locally")]
        UseFileSettings = 2
    }
}
