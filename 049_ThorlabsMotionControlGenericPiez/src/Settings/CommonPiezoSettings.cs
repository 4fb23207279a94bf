/*
 * Capability interfaces for piezo device settings. Each exposes one settings group read-only, so a
 * settings class opts into the groups it supports by implementing those interfaces.
 * ICommonPiezoDeviceSettings combines the base device settings with the display group and adds a
 * writable internal version number.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    using System;

    using Thorlabs.MotionControl.DeviceManagerCLI;

    public interface ICommonPiezoDeviceSettings : IDeviceSettingsBase, IDisplayDeviceSettings
    {
        Int32 InternalVersion { get; set; }
    }

    public interface IDisplayDeviceSettings
    {
        DisplaySettings Display { get; }
    }

    public interface IControlDeviceSettings
    {
        ControlSettings Control { get; }
    }

    public interface IHubInputSourceDeviceSettings
    {
        HubInputSourceSettings HubInputSource { get; }
    }

    public interface IForceCalibrationSettings
    {
        ForceCalibrationSettings ForceCalibration { get; }
    }

    public interface IInputSourceDeviceSettings
    {
        InputSourceSettings InputSource { get; }
    }

    public interface IFeedbackLoopDeviceSettings
    {
        FeedbackLoopSettings FeedbackLoop { get; }
    }

    public interface IVoltageRangeDeviceSettings
    {
        OutputVoltageRangeSettings OutputVoltageRange { get; }
    }
}
