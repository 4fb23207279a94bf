/*
 * Provides the shared base for benchtop stepper drives. It fixes the motor and model type passed
 * to GenericMotorDevice and extends the inherited command table with channel-aware trigger and PID
 * loop parameter handlers. Device identity and simulators are left to subclasses.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class BenchtopStepperMotor : GenericMotorDevice
    {
        protected BenchtopStepperMotor(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, string deviceName, 
            long deviceID, string serialNumber, int bays, int channels, int hardwareVersion)
            : base(definition, MotorTypes.STEPPER_MOTOR, ModelTypes.BENCHTOP, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion)
        { }

        protected override void InitializeCommandHandlers()
        {
            // Base registrations run first, so these two trios are added on top of the generic
            // motor set.
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(Getters.MOT_GET_TRIGGER_PARAMS, Setters.MOT_SET_TRIGGER_PARAMS, Requests.MOT_REQ_TRIGGER_PARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_PID_LOOP_PARAMS, Setters.MOT_SET_PID_LOOP_PARAMS, Requests.MOT_REQ_PID_LOOP_PARAMS);
        }
    }
}
