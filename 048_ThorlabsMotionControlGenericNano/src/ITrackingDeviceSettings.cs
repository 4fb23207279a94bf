/*
 * Gives read-only access to one tracking settings group, nothing else.
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
  public interface ITrackingDeviceSettings
  {
    TrackingSettings Tracking { get; }
  }
}
