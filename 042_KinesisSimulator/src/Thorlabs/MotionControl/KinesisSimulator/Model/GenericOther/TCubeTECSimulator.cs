/*
 * Adds nothing to TECSimulator. Construction and initialization, which seeds parameters and starts
 * the temperature ramp, pass straight to the base class.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class TCubeTECSimulator : TECSimulator
    {
        public TCubeTECSimulator(long deviceID, int deviceType, byte deviceAddress, GenericTECDevice tecDevice) : base(deviceID, deviceType, deviceAddress, tecDevice)
        {
        }

        public override bool InitializeSimulation(long deviceID, string actuator, TEC_DeviceTypes deviceTypeID)
        {
            return base.InitializeSimulation(deviceID, actuator, deviceTypeID);
        }
    }
}
