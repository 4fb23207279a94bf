namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// Where calibration files named without a folder are looked for.
    /// </summary>
    public static class CalibrationSettingsModel
    {
        public static string DefaultFilePath { get; set; }
    }
}
