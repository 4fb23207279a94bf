/*
 * Gives a static Initialize entry point that only calls Module1.dow.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using Thorlabs.MotionControl.Tools.Logging;

    public partial class DeviceManagerCLI
    {
        public static void Initialize()
        {
            Module1.dow();
        }
    }
}
