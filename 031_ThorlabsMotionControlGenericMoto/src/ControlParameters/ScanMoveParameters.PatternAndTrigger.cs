/*
 * Int enums for the scan move pattern and its trigger source, each value tagged with a display
 * string.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum ScanMovePattern : int
    {
        /// <summary>
        /// Zero is each enum's default, so an unset field reads as NotSpecified.
        /// </summary>
        [StringValue("Not specified")]
        NotSpecified = 0,
        
        [StringValue("Sine")]
        Sine = 0x0001,
 
        [StringValue("Triangle")]
        Triangle = 0x0002
    }

    public enum ScanMoveTrigger : int
    {
        [StringValue("Not specified")]
        NotSpecified = 0,

        [StringValue("Software")]
        Software = 0x0001,

        [StringValue("Hardware")]
        Hardware = 0x0002
    }
}
