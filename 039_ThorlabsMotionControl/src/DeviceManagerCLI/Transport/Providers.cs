namespace Thorlabs.MotionControl.DeviceManagerCLI.Transport
{
    /// <summary>
    /// The communications provider a transport goes through.
    /// </summary>
    public enum Providers
    {
    }
}
