/*
 * Function parameters holding one read-write operating mode, typed by the operating modes nested
 * in NanoTrakStatus.
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
  public interface ISetTrackingModeFunction : Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.IFunctionParameters
  {
    Thorlabs.MotionControl.GenericNanoTrakCLI.NanoTrakStatus.OperatingModes Mode { get; set; }
  }
}
