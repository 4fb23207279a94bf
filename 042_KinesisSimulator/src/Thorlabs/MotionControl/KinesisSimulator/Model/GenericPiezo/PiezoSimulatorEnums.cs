namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    /// <summary>
    /// What the output look-up table holds; the value type byte is 1 for voltage, 2 for position.
    /// </summary>
    public enum LUTmode : byte
    {
        Voltage = 1,
        Position = 2
    }

    /// <summary>
    /// IDs the precision piezo's output simulators report their values under.
    /// </summary>
    public enum ParameterId
    {
        SUM = 1,
        DIFFX = 2,
        DIFFY = 3
    }
}
