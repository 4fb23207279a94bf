namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// Adds no members; it groups test client device view models under IOutputViewOwner.
    /// </summary>
    public interface ITestClientDeviceViewModel : IOutputViewOwner
    {
    }
}
