/*
 * Extends the brushless simulator's setup for this stage by running the base initialization first
 * and then seeding three more values into the motor's data store: LCD move parameters, an input
 * trigger configuration byte of 2, and default trigger IO configuration parameters.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class BBD30XSimulator : BrushlessMotorSimulator
    {
        public BBD30XSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor)
        {
        }

        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            // If the base setup fails, for example because the actuator has no stage parameters,
            // none of the three extra values are written.
            if (!base.InitializeSimulation(deviceID, actuator, motorVersion))
                return false;

            GenericMotor.UpdateData<LCDMoveParameters>(DeviceConstants.Getters.MOT_GET_LCDDISPLAYMOVEPARAMS, DeviceAddress, DeviceSettingsExt.LCDMoveParams(), true);
            GenericMotor.UpdateData<byte>(DeviceConstants.Getters.MOT_GET_INPUTTRIGGERCONFIG, DeviceAddress, 2, true);
            GenericMotor.UpdateData<TriggerIOConfigParameters>(DeviceConstants.Getters.MOT_GET_TRIGIOCONFIG, DeviceAddress, DeviceSettingsExt.TriggerIOConfigParameters(), true);
            
            return true;
        }

    }
}
