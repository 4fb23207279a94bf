namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Separate interface so that other types can raise monitor-block notifications without
    /// implementing the full motor contract.
    /// </summary>
    public interface IMonitorBlocksAvailable
    {
        event MonitorBlocksAvailableDelegate MonitorBlocksAvailable;
    }
}
