namespace Thorlabs.MotionControl.KCube.PositionAlignerCLI
{
    /// <summary>
    /// The ranges of the position aligner's values in the units the UI shows: positions in volts of
    /// the detector outputs (the +/-10 V the demand range defaults to), the loop gains and the signed
    /// feedback gains (full scale 10, the default of the position demanding settings).
    /// </summary>
    public static class PositionAlignerConverter
    {
        public const double MinPosition = -10.0;

        public const double MaxPosition = 10.0;

        public const double MaxGain = 1.0;

        public const double MaxSignalGain = 10.0;
    }
}
