/*
 * Provides one lazily created SimulationManager; the private constructor means that Instance is
 * the only way to get one.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public partial class SimulationManager
    {
        private static SimulationManager _instance;

        private SimulationManager()
        {
        }

        public static SimulationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SimulationManager();
                }
                return _instance;
            }
        }
    }
}
