namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// The kind of real-world unit a motor axis reports in.
    /// </summary>
    public enum UnitsX
    {
        Units_None = 0,
        Units_Distance = 1,
        Units_Angle = 2
    }
}
