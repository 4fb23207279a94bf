namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Short-backed; values 0 to 3 are the device codes.
    /// </summary>
    public enum InputSourceType : short
    {
        /// <summary>
        /// Software trigger is 0, the default.
        /// </summary>
        MOT_TrigSoftware = 0,   // User presses computer to trigger motor
        /// <summary>
        /// Port numbers match their values.
        /// </summary>
        MOT_TrigPort1   = 1,    // User presses physical button 1 on QTrem-MMI to trigger motor
        /// <summary>
        /// Port 2.
        /// </summary>
        MOT_TrigPort2   = 2,    // User presses physical button 2 on QTrem-MMI to trigger motor
        /// <summary>
        /// Port 3.
        /// </summary>
        MOT_TrigPort3   = 3    // User presses physical button 3 on QTrem-MMI to trigger motor
    }
}
