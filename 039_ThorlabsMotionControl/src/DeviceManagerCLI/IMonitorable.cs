/*
 * Monitoring contract: set parameters, start and stop monitoring, and fetch the next block.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public interface IMonitorable
    {
        MonitorBlock GetNextMonitorBlock();
        void SetMonitorParams(MonitorParams monitorParams);
        void StartMonitoring();
        void StopMonitoring();
    }
}
