/*
 * Three-paddle polarizer: passes its device name and a paddle count of 3 to Polarizer, and sets
 * the header product name.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
	using GenericModules;

	public class Polarizer3 : Polarizer
	{
        public static string DeviceTypeName
        {
            get { return "MPC320 Polarizer"; }
        }

        public Polarizer3(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) : base(simulationTypeID, deviceID, "MPC320 Polarizer", serialNumber, 3)
		{
			ProductName = "MPC320";
		}
	}
}
