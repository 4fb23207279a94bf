/*
 * Simulates the two-channel PPC102 precision piezo, whose per-channel stage comes from the
 * actuator names in a ConstructionDefinition. BenchtopPrecisionPiezo holds the name-to-stage
 * table. InitializeSimulators looks up each channel's actuator name there and turns the stage into
 * a maximum travel and a header stage ID. It then builds one PrecisionPiezoSimulator per bay
 * beside a core controller. DoOnSet refreshes a card's feedback source after an IO set, and
 * Simulation writes the actuator names into the persisted model.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopPrecisionPiezo
    {
        /// <summary>
        /// Maps actuator names, including their _M and E variants, to a stage ID. The "Other" entry
        /// gives default(StageDefinitionIDs), which is 0 and matches no named member.
        /// </summary>
        public static Dictionary<string, StageDefinitionIDs> StageDefinitions = new Dictionary<string, StageDefinitionIDs>()
        {
            {"PFM450", StageDefinitionIDs.PFM450},
            {"PFM450_M", StageDefinitionIDs.PFM450},
            {"PFM450E", StageDefinitionIDs.PFM450},
            {"PFM450E_M", StageDefinitionIDs.PFM450},

            {"LPS710", StageDefinitionIDs.LPS710},
            {"LPS710_M", StageDefinitionIDs.LPS710},
            {"LPS710E", StageDefinitionIDs.LPS710},
            {"LPS710E_M", StageDefinitionIDs.LPS710},
            {"PGM1S", StageDefinitionIDs.PGM1S},
            {"PGM1S_M", StageDefinitionIDs.PGM1S},
            {"PGM1SE", StageDefinitionIDs.PGM1S},
            {"PGM1SE_M", StageDefinitionIDs.PGM1S},
            {"Other", default(StageDefinitionIDs)},
        };

        /// <summary>
        /// PGM1S_X and PGM1S_Y are absent from the table; InitializeSimulators derives them from
        /// PGM1S according to the bay.
        /// </summary>
        public enum StageDefinitionIDs
        {
            PGM1S = 100,
            PGM1S_X = 101,
            PGM1S_Y = 102,
            LPS710 = 710,
            PFM450 = 450,
        }
    }

    public class BenchtopPrecisionPiezo102 : BenchtopPiezo
    {
        #region Construction

        /// <summary>
        /// Bay count 2 and hardware version 3 are fixed. The definition must list at least two
        /// channels, because InitializeSimulators reads Channels[0] and Channels[1].
        /// </summary>
        public BenchtopPrecisionPiezo102(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, 2, 3)
        {
            ConstructionDefinition = definition;
        }

        public ConstructionDefinition ConstructionDefinition { get; protected set; }

        public static int DeviceTypeID => 0x5F;
        public static string DeviceTypeName => "PPC102 Precision Piezo";
        public override int DeviceType => DeviceTypeID;

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).AckStatus(cmd);
            });

            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd);
            });

            // Reset parameters goes to CommandSink instead of to a simulator.
            AddAction(DeviceConstants.Commands.PZ_RESET_PARAMETERS, (cmd, destination, bytes) =>
            {
                return CommandSink(cmd, destination);
            });

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_IOSETTINGS, DeviceConstants.Setters.PZ_SET_IOSETTINGS, DeviceConstants.Requests.PZ_REQ_IOSETTINGS);

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_TPZ_DISPSETTINGS, DeviceConstants.Setters.PZ_SET_TPZ_DISPSETTINGS, DeviceConstants.Requests.PZ_REQ_TPZ_DISPSETTINGS);
        }

        protected override bool InitializeSimulators()
        {
            var simulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x11, (uint)DeviceID, "PPC102", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 2);
            if (simulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, simulator);

            // For bays 0x21 and 0x22, bay - 0x20 gives the simulator channel 1 or 2, and bay -
            // 0x21 gives index 0 or 1 into the channel list.
            for (byte bay = 0x21; bay <= 0x22; ++bay)
            {
                PiezoSimulator motor = new PrecisionPiezoSimulator(DeviceID, DeviceType, (byte)(bay-0x20), bay, this);
                var channelID = ConstructionDefinition.Channels[bay - 0x21].ActuatorName;
                // A name not in the table falls back to default(StageDefinitionIDs), the same 0
                // that "Other" maps to.
                var stageID = BenchtopPrecisionPiezo.StageDefinitions.ContainsKey(channelID) ? BenchtopPrecisionPiezo.StageDefinitions[channelID] : default(BenchtopPrecisionPiezo.StageDefinitionIDs);
                // A PGM1S stage is split by bay: 0x21 becomes PGM1S_X and 0x22 becomes PGM1S_Y.
                if (stageID == BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S)
                {
                    stageID = bay == 0x21 ? BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S_X : BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S_Y;
                }
                // Travel stays 75 for stage 0 and any stage not matched below. For example,
                // "LPS710E_M" maps to LPS710, so travel is 800. "PGM1S" on bay 0x22 becomes
                // PGM1S_Y, so travel is 10.
                short maxTravel = 75;
                switch (stageID)
                {
                    case BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S:
                    case BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S_X:
                    case BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S_Y:
                        maxTravel = 10;
                        break;
                    case BenchtopPrecisionPiezo.StageDefinitionIDs.PFM450:
                        maxTravel = 450;
                        break;
                    case BenchtopPrecisionPiezo.StageDefinitionIDs.LPS710:
                        maxTravel = 800;
                        break;
                }

                // The stage ID is cast to ushort (710 for LPS710), and the actuator name is
                // appended to the card header.
                motor.PopulateHeader(bay, (uint)DeviceID, "PPC001", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), "PPC001 Precision Piezo Card", (ushort)HardwareVersion, 0, (ushort)stageID, 1, channelID);
                // 1500, the chosen travel and 25 go to the card, and a failed initialization
                // leaves that bay out of the count.
                if (motor.InitializeSimulation(DeviceID, 1500, maxTravel, 25))
                    AddSimulation(bay, motor);
            }

            // Success requires the controller plus two cards: 1 + 2 = 3 simulations.
            return SimulatorCount == 3;
        }

        #endregion

        #region Introspection

        /// <summary>
        /// For PPC_GET_IO, the card at the destination refreshes its feedback source. True is
        /// returned even when the destination is not a PrecisionPiezoSimulator, and every other
        /// getter goes to the base.
        /// </summary>
        protected override bool DoOnSet(byte destination, DeviceConstants.Getters getters)
        {
            switch (getters)
            {
                case DeviceConstants.Getters.PPC_GET_IO:
                    var sim = GetSimulator(destination) as PrecisionPiezoSimulator;
                    sim?.UpdateFeedbackSource();
                    return true;
            }

            return base.DoOnSet(destination, getters);
        }

        #region Persistence

        /// <summary>
        /// Extends the base model with one XmlActuator per construction channel, in channel order,
        /// carrying only the actuator name.
        /// </summary>
        public override XmlSimulation Simulation()
        {
            var simModel = base.Simulation();
            simModel.Actuators = ConstructionDefinition.Channels.Select(item => new XmlActuator { ActuatorName = item.ActuatorName }).ToList();
            return simModel;
        }

        #endregion Persistence

        #endregion
    }
}
