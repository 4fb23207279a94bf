/*
 * Two-paddle polarizer: passes its device name and a paddle count of 2 to Polarizer, and sets the
 * product name for the header.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
	using GenericModules;

	public class Polarizer2 : Polarizer
	{
        public static string DeviceTypeName
        {
            get { return "MPC220 Polarizer"; }
        }

        public Polarizer2(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
			base(simulationTypeID, deviceID, "MPC220 Polarizer", serialNumber, 2)
		{
			// Set after the base constructor runs and used as header text by InitializeSimulators.
			ProductName = "MPC220";
		}
	}
}
