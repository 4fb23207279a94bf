/*
 * Abstract base for KCube motor devices. After the base handlers are registered, it adds
 * channel-aware getter, setter and request handlers for MMI parameters, trigger configuration and
 * trigger parameters. It also adds one entry that carries only a request code.
 * BrushlessMotorSimulator seeds values for these parameters only when its host derives from this
 * class.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public abstract class GenericKCubeMotor : GenericMotorDevice
    {
        #region Construction and Initialization

        protected GenericKCubeMotor(ConstructionDefinition definition, DeviceConstants.MotorTypes motorType, DeviceConstants.ModelTypes modelType, LookupID simulationTypeID, string deviceName,
                                    long deviceID, string serialNumber, int bays, int channels, int hardwareVersion = 0)
            : base(definition, motorType, modelType, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion)
        {
        }

        protected override void InitializeCommandHandlers()
        {
            // The base registration runs first, so these entries are added on top of the base set.
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_MMIPARAMS, DeviceConstants.Setters.MOT_SET_MMIPARAMS, DeviceConstants.Requests.MOT_REQ_MMIPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRIGGERCONFIG, DeviceConstants.Setters.MOT_SET_TRIGGERCONFIG, DeviceConstants.Requests.MOT_REQ_TRIGGERCONFIG);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRIGGERPARAMS, DeviceConstants.Setters.MOT_SET_TRIGGERPARAMS, DeviceConstants.Requests.MOT_REQ_TRIGGERPARAMS);
            // Passes 0x00 in place of the getter and setter codes, leaving only the
            // velocity-parameters-update request code.
            AddGetterSetterWithChannel(0x00, 0x00, DeviceConstants.Requests.MOT_SET_VELPARAMSUPDATE);
        }
        #endregion
    }
}
