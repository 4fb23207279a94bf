/*
 * Simulates a KVS30 vertical stage driven as a single-channel DC motor. The handler setup adds
 * per-channel jog, velocity, relative-move and general-move parameters. It also removes the
 * inherited MMI and limit-switch parameter handlers. At simulator creation, the channel's actuator
 * name is resolved through the device settings collection into an actuator code, which goes into
 * the simulator header.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using MGMSG = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Defines a motorised Vertical stage runing on a kcube 
    /// </summary>
    public class KinesisVerticalStage : GenericKCubeMotor
    {
        #region Constructors
        public static int DeviceTypeID { get { return 0x18; } }

        public static string DeviceTypeName { get { return "KVS30 Vertical Stage"; } }

        /// <summary>
        /// Maps resolved settings names to actuator codes. Any name not listed falls back to the
        /// KVS30 code.
        /// </summary>
        private readonly Dictionary<string, int> _knownActuators = new Dictionary<string, int>
        {
            {"KVS30",	(ushort)Actuator.KVS30},
            {"KVS30/M",	(ushort)Actuator.KVS30_M}
        };

        public KinesisVerticalStage(GenericModules.ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(definition, MotorTypes.DC_MOTOR, ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 0)
        {
        }
        #endregion //Constructors

        #region Methods

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // jog capabilities
            AddGetterSetterWithChannel(MGMSG.Getters.MGMSG_MOT_GET_JOGPARAMS, MGMSG.Setters.MGMSG_MOT_SET_JOGPARAMS, MGMSG.Requests.MGMSG_MOT_REQ_JOGPARAMS);

            AddGetterSetterWithChannel(MGMSG.Getters.MGMSG_MOT_GET_VELPARAMS, MGMSG.Setters.MGMSG_MOT_SET_VELPARAMS, MGMSG.Requests.MGMSG_MOT_REQ_VELPARAMS);

            AddGetterSetterWithChannel(MGMSG.Getters.MGMSG_MOT_GET_MOVERELPARAMS, MGMSG.Setters.MGMSG_MOT_SET_MOVERELPARAMS, MGMSG.Requests.MGMSG_MOT_REQ_MOVERELPARAMS);

            AddGetterSetterWithChannel(MGMSG.Getters.MOT_GET_GENMOVEPARAMS, MGMSG.Setters.MOT_SET_GENMOVEPARAMS, MGMSG.Requests.MOT_REQ_GENMOVEPARAMS);

            // Removes setter/request pairs that the base class registered, so the stage does not
            // answer KCube MMI or limit-switch parameter messages.
            RemoveGetterSetter(MGMSG.Setters.MGMSG_MOT_SET_KCUBEMMIPARAMS, MGMSG.Requests.MGMSG_MOT_REQ_KCUBEMMIPARAMS);

            RemoveGetterSetter(MGMSG.Setters.MOT_SET_LIMITSWITCHPARAMS, MGMSG.Requests.MOT_REQ_LIMITSWITCHPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            // Default actuator code, kept when the resolved name is not in _knownActuators.
            var type = (ushort)Actuator.KVS30;
            // Requires ConstructionDefinition to have at least one channel entry.
            var settingsName = ConstructionDefinition.Channels[0].ActuatorName;

            // Finds the settings entry whose ID equals this device type, then the setting named
            // after the actuator. If either is missing, or the setting has no Settings value, the
            // actuator name itself is used.
            var xmlDevice = DeviceSettings.Instance.DeviceCollection.Devices.FirstOrDefault(item => (ushort)item.ID == DeviceTypeID);
            var xmlSettingType = xmlDevice?.DeviceSettings.FirstOrDefault(item => item.Name == settingsName);

            if (xmlSettingType?.Settings != null)
            {
                settingsName = xmlSettingType.Settings;
            }

            // For example, a resolved name "KVS30/M" selects the KVS30_M code, while an unlisted
            // name keeps KVS30.
            if (_knownActuators.ContainsKey(settingsName))
            {
                type = (ushort)_knownActuators[settingsName];
            }

            var mmiSimulator = new KVSMotorSimulator(DeviceID, DeviceType, (byte)LocalChannels.Channel1, this);
            // The resolved settings name becomes the model string in the header, and the chosen
            // actuator code is passed as the type.
            mmiSimulator.PopulateHeader((byte)LocalChannels.Channel1, (uint)DeviceID, settingsName, (ushort)ControllerTypes.KCube, new DeviceVersion((byte)HardwareVersion, 0, 0), DeviceTypeName, (ushort)HardwareVersion, 0, type, 1);

            // InitializeSimulation receives the unresolved actuator name from the construction
            // definition, not settingsName.
            if (mmiSimulator.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation((byte)LocalChannels.Channel1, mmiSimulator);

            // True only when the single channel-1 simulator was initialized and added.
            return (SimulatorCount == 1);
        }

        #endregion //Methods
    }
}
