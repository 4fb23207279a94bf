namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// A horizontal and vertical position in NanoTrak units (0 to 10).
    /// </summary>
    public struct HVPosition
    {
        public double HPosition;

        public double VPosition;

        public HVPosition(double hPosition, double vPosition)
        {
            HPosition = hPosition;
            VPosition = vPosition;
        }

        public bool op_Equality(ref HVPosition source)
        {
            return (source.HPosition == HPosition) && (source.VPosition == VPosition);
        }

        public bool op_Inequality(ref HVPosition source)
        {
            return !((source.HPosition == HPosition) && (source.VPosition == VPosition));
        }
    }

    /// <summary>
    /// A TIA reading: the absolute signal in amps, the signal relative to the range and the range.
    /// </summary>
    public struct TIAReading
    {
        public double AbsoluteReading;

        public double RelativeReading;

        public TIARangeParameters.TIARange SelectedRange;

        public bool op_Equality(ref TIAReading source)
        {
            return (source.AbsoluteReading == AbsoluteReading) && (source.RelativeReading == RelativeReading) && (source.SelectedRange == SelectedRange);
        }

        public bool op_Inequality(ref TIAReading source)
        {
            return !((source.AbsoluteReading == AbsoluteReading) && (source.RelativeReading == RelativeReading) && (source.SelectedRange == SelectedRange));
        }
    }
}
