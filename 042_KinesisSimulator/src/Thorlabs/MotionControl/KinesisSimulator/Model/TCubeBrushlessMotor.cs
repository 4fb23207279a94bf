/*
 * Simulates a single-channel brushless servo T-Cube. Besides the generic motor handlers, it
 * answers enable-state get, set and request messages. During initialisation it registers a core
 * simulator and a channel 1 brushless motor simulator whose headers carry the generic brushless
 * stage ID. Both are initialised with the channel 0 actuator name. UpdateActuator later swaps the
 * actuator on an existing simulator: it rewrites the header, records the new name in the
 * construction definition and reinitialises the simulator.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class TCubeBrushlessMotor : GenericMotorDevice
    {
        public static int DeviceTypeID => (int) DeviceConstants.DeviceTypeIDs.T_CUBE_BRUSHLESS_MOTOR;
        public static string DeviceTypeName => "TBD001 Brushless Servo Driver";

        /// <summary>
        /// The hardware version is fixed at 1 here, so every DeviceVersion and header hardware
        /// field built below uses 1.
        /// </summary>
        public TCubeBrushlessMotor(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(definition, DeviceConstants.MotorTypes.BRUSHLESS_MOTOR,
                 DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber,
                 (int)DeviceConstants.NumMotors.SINGLE_CHANNEL, 1, 1)
        { }

        public override int DeviceType => DeviceTypeID;
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Registered per channel alongside the base handlers, so the enable state is addressed
            // through channel 1.
            AddGetterSetterWithChannel(DeviceConstants.Getters.TBD_GET_ENABLESTATE, DeviceConstants.Setters.TBD_SET_ENABLESTATE, DeviceConstants.Requests.TBD_REQ_ENABLESTATE);
        }

        protected override bool InitializeSimulators()
        {
            CoreDeviceSimulator cds = new CoreDeviceSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.SOURCE_PC, this);
            // Uses GENERIC_BRUSHLESS_MOTOR_ID rather than the default stage ID that the stepper
            // devices put in their headers.
            cds.PopulateHeader((byte)DeviceConstants.IDConstants.SOURCE_PC, (uint)DeviceID,
                               "TBD001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                               (ushort)HardwareVersion, 0, (int)DeviceConstants.StageID.GENERIC_BRUSHLESS_MOTOR_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            if (cds.InitializeSimulation(DeviceID)) AddSimulation((byte)DeviceConstants.IDConstants.SOURCE_PC, cds);

            // Motor Channel 1 Handler
            var motor = new BrushlessMotorSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.CHANNEL_1, this);
            motor.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                                 "TBD001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                 (ushort)HardwareVersion, 0, (int)DeviceConstants.StageID.GENERIC_BRUSHLESS_MOTOR_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            // The actuator name comes from the construction definition, so it reflects whatever
            // UpdateActuator last stored there.
            if (motor.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.Brushless)) AddSimulation((byte)DeviceConstants.IDConstants.CHANNEL_1, motor);

            return SimulatorCount == 2;
        }

        /// <summary>
        /// Reuses the simulator it is given. It does not add a new simulation or change
        /// SimulatorCount, and the result of InitializeSimulation is discarded.
        /// </summary>
        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            // A null simulator returns early, before the construction definition is touched, so
            // the stored actuator name stays unchanged.
            if (simulator == null)
                return;

            simulator.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                                    "TBD001", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                    (ushort)HardwareVersion, 0, (int)DeviceConstants.StageID.GENERIC_BRUSHLESS_MOTOR_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            // The name is stored before reinitialising, so a later InitializeSimulators call reads
            // the new actuator.
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.Brushless);
        }
    }
}
