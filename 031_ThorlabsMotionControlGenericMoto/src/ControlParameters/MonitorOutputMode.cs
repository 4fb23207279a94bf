namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using Thorlabs.MotionControl.Tools.Common;

    // this is the same as the analog input mode.
    public enum MonitorOutputMode : int
    {
        /// <summary>
        /// Same codes 0 and 1 as AnalogInputMode.
        /// </summary>
        [StringValue("Software")]
        Software = 0,

        /// <summary>
        /// Member name differs from the shown text.
        /// </summary>
        [StringValue("Position")]
        PositionControl = 1
    }
}
