/*
 * Simulates a single-channel stepper-driven long travel stage that is built from a construction
 * definition and a hardware version. It adds handlers for the stage ID and stage axis parameter
 * messages to those of GenericMotorDevice. During InitializeSimulators, the model string placed in
 * both headers is cut from the channel 0 actuator name. The motor generation is chosen from the
 * hardware version. A core simulator and a channel 1 stepper simulator are each registered only if
 * their initialisation succeeds.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class LongTravelStage : GenericMotorDevice
    {
        public static int DeviceTypeID => (int) DeviceConstants.DeviceTypeIDs.LONGTRAVELSTAGE;
        public static string DeviceTypeName => "LTS Series Motorised Stage";

        /// <summary>
        /// The caller supplies the hardware version, unlike the T-Cube devices, which pass a fixed
        /// 1.
        /// </summary>
        public LongTravelStage(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion) :
                               base(definition, DeviceConstants.MotorTypes.STEPPER_MOTOR, DeviceConstants.ModelTypes.OTHER, simulationTypeID,
                                    DeviceTypeName, deviceID, serialNumber, (int)DeviceConstants.NumMotors.SINGLE_CHANNEL, 1, hardwareVersion)
        { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // These handlers are registered per channel, so stage ID and axis parameter queries
            // are answered for channel 1.
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_PMDSTAGEID, DeviceConstants.Setters.MOT_SET_PMDSTAGEID, DeviceConstants.Requests.MOT_REQ_PMDSTAGEID);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_PMDSTAGEAXISPARAMS, DeviceConstants.Setters.MOT_SET_PMDSTAGEAXISPARAMS, DeviceConstants.Requests.MOT_REQ_PMDSTAGEAXISPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            var actuatorName = ConstructionDefinition.Channels[0].ActuatorName;
            // Takes six characters starting at the first "LTS", for example "LTS150/M" gives
            // "LTS150". If "LTS" is absent, IndexOf returns -1 and Substring throws. It also
            // throws if fewer than six characters follow.
            var type = actuatorName.Substring(actuatorName.IndexOf("LTS"), 6);

            CoreDeviceSimulator cds = new CoreDeviceSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.SOURCE_PC, this);
            cds.PopulateHeader((byte)DeviceConstants.IDConstants.SOURCE_PC, (uint)DeviceID,
                type, DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                (ushort)HardwareVersion, 0, (int)DeviceConstants.StageID.DEFAULT_STAGE_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);
            if (cds.InitializeSimulation(DeviceID)) AddSimulation((byte)DeviceConstants.IDConstants.SOURCE_PC, cds);

            // Motor Channel 1 Handler
            var motor = new StepperMotorSimulator(DeviceID, DeviceType, (byte)DeviceConstants.IDConstants.CHANNEL_1, this);
            motor.PopulateHeader((byte)DeviceConstants.IDConstants.CHANNEL_1, (uint)DeviceID,
                type, DeviceConstants.HW_TYPE_LINEAR, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                (ushort)HardwareVersion, 0, (int)DeviceConstants.StageID.DEFAULT_STAGE_ID, (UInt16)DeviceConstants.NumChannels.SINGLE_CHANNEL);

            // The version is chosen by a threshold. Hardware version 2 selects Stepper_V1, while 3
            // or higher selects Stepper_V2.
            var devType = HardwareVersion >= 3 ? MotorSimulator.MotorVersion.Stepper_V2 : MotorSimulator.MotorVersion.Stepper_V1;
            // The motor receives the full actuator name, not the six-character model string used
            // in the headers.
            if (motor.InitializeSimulation(DeviceID, actuatorName, devType)) AddSimulation((byte)DeviceConstants.IDConstants.CHANNEL_1, motor);

            // The result is true only when both simulators were added. A failed initialisation
            // leaves the count short.
            return SimulatorCount == 2;
        }
    }
}
