/*
 * Base for simulated benchtop DC servo devices, fixing the motor type to DC and the model type to
 * benchtop, and adding DC PID parameter handling to the generic motor command set.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo
{
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

    public abstract class BenchtopDCServoBase : GenericMotorDevice
    {
        protected BenchtopDCServoBase(ConstructionDefinition definition, LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int channels, int hardwareVersion)
            : base(definition, DeviceConstants.MotorTypes.DC_MOTOR, DeviceConstants.ModelTypes.BENCHTOP, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion)
        {
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // Called after the base method so the DC PID get, set and request commands are added
            // to the handlers the generic motor already set up.
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_DCPIDPARAMS, DeviceConstants.Setters.MOT_SET_DCPIDPARAMS, DeviceConstants.Requests.MOT_REQ_DCPIDPARAMS);

        }
    }
}
