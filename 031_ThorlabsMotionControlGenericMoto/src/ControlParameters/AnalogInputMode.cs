/*
 * Analog input modes stored as int, each carrying a display string through StringValue.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum AnalogInputMode : int
    {
        [StringValue("Disabled")]
        Disabled = 0,

        [StringValue("Position Control")]
        PositionControl = 1
    }
}
