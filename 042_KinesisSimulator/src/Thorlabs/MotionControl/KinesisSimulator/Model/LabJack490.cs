/*
 * Simulates a single-channel motorised labjack on top of the LabJack base class, which receives
 * the device type name and a channel count of 1. InitializeSimulators builds two simulators that
 * share one device ID and one set of header fields: a core simulator at the PC source address and
 * a stepper motor simulator on channel 1. Each simulator is registered only if its own
 * InitializeSimulation call succeeds. The method reports success only when SimulatorCount equals
 * 2, so if either initialisation fails it returns false.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class LabJack490 : LabJack
    {
        /// <summary>
        /// This fixed name is what the channel 1 motor simulator is initialised with. No actuator
        /// name is read from the construction definition.
        /// </summary>
        public override string ActuatorName => "L490MZ Labjack";
        public static int DeviceTypeID => (int) DeviceConstants.DeviceTypeIDs.LABJACK_490;
        public static string DeviceTypeName => "L490MZ Motorised Labjack";
        public LabJack490(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1)
        {
        }

        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// Adds no handlers of its own, so this device answers exactly the commands the LabJack
        /// base class registers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }

        protected override bool InitializeSimulators()
        {
            CoreDeviceSimulator cds = new CoreDeviceSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.SOURCE_PC, this);
            // The header uses the default stage ID and a single channel. The hardware version is
            // cast to byte for DeviceVersion and to UInt16 for the header field.
            cds.PopulateHeader((byte)DeviceConstants.IDConstants.SOURCE_PC, (UInt32)DeviceID,
                               "L490MZ", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                               (UInt16)HardwareVersion, 0, (int)DeviceConstants.StageID.DEFAULT_STAGE_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            if (cds.InitializeSimulation(DeviceID)) AddSimulation((byte)DeviceConstants.IDConstants.SOURCE_PC, cds);

            // Motor Channel 1 Handler
            var motor = new StepperMotorSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.CHANNEL_1, this);
            motor.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                                 "L490MZ", DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                 (UInt16)HardwareVersion, 0, (int)DeviceConstants.StageID.DEFAULT_STAGE_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            // The motor version is always Stepper_V1, whatever the hardware version.
            if (motor.InitializeSimulation(DeviceID, ActuatorName, MotorSimulator.MotorVersion.Stepper_V1)) AddSimulation((byte)DeviceConstants.IDConstants.CHANNEL_1, motor);
            // The count only reaches 2 if both the core and motor initialisations returned true.
            return SimulatorCount == 2;
        }
    }
}
