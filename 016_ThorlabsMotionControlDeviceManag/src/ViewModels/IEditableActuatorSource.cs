/*
 * An editable source that also exposes its actuator name and serial number.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public interface IEditableActuatorSource : IEditableSource
    {
        string ActuatorName { get; }
        string SerialNumber { get; }
    }
}
