/*
 * An empty placeholder class that has no state and no behavior.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    public class ManagedHelper
    {
        public ManagedHelper()
        {
        }
    }
}
