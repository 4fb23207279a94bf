/*
 * Device settings contract: a read-write integer version plus read-only GUI, input amplifier and
 * tracking settings groups.
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
  public interface INanoTrakDeviceSettings : Thorlabs.MotionControl.DeviceManagerCLI.IDeviceSettingsBase
  {
    int InternalVersion { get; set; }

    GUISettings GUI { get; }

    InputSignalAmplifierSettings InputAmplifier { get; }

    TrackingSettings Tracking { get; }

  }
}
