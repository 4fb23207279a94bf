/*
 * Models a benchtop precision piezo with one simulated channel. The constructor stores the
 * ConstructionDefinition. InitializeCommandHandlers wires piezo commands to the simulation found
 * at each message's destination. InitializeSimulators builds a single PrecisionPiezoSimulator at
 * address 0x50. The first channel's actuator name picks a stage id from
 * BenchtopPrecisionPiezo.StageDefinitions, and that id sets both the default maximum output
 * voltage and the stage field of the header the simulator reports. Simulation() copies every
 * channel's actuator name into the XML form.
 */
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Model for PPC001 Precision Piezo
    /// </summary>
    public class BenchtopPrecisionPiezo001 : BenchtopPiezo
    {
        #region PublicProperties
        /// <summary>
        /// Set once in the constructor; InitializeSimulators and Simulation both read its Channels
        /// list.
        /// </summary>
        public ConstructionDefinition ConstructionDefinition { get; protected set; }

        #endregion

        #region ConstructorsInitializers

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopPrecisionPiezo001"/> class.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="simulationTypeID">The simulation type identifier.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public BenchtopPrecisionPiezo001(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 3)
        {
            ConstructionDefinition = definition;
        }

        #endregion

        #region PublicProperties
        public static int DeviceTypeID
        {
            get
            {
                return 44;
            }
        }

        public static string DeviceTypeName
        {
            get
            {
                return "PPC001 Precision Piezo";
            }
        }

        /// <summary>
        /// Instance view of the static DeviceTypeID, so code with or without an instance gets the
        /// same id.
        /// </summary>
        public override int DeviceType
        {
            get
            {
                return DeviceTypeID;
            }
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Initializes the command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Base handlers are registered first, and the entries below are added on top of them.
            base.InitializeCommandHandlers();

            // Each of these handlers resolves the PiezoSimulator registered at the message's
            // destination and passes it only the command; the payload bytes are not used.
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<PiezoSimulator>(destination).AckStatus(cmd));
            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) => GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd));
            // Reset-parameters goes to CommandSink with its destination rather than to a simulator
            // method.
            AddAction(DeviceConstants.Commands.PZ_RESET_PARAMETERS, (cmd, destination, bytes) => CommandSink(cmd, destination));
            // Output voltage and status bits are registered as channel-aware get, set and request
            // triples.
            AddGetterSetterWithChannel(Getters.PZ_GET_OUTPUTVOLTS, Setters.PZ_SET_OUTPUTVOLTS, Requests.PZ_REQ_OUTPUTVOLTS);
            AddGetterSetterWithChannel(Getters.PZ_GET_PZSTATUSBITS, Setters.PZ_SET_PZSTATUSBITS, Requests.PZ_REQ_PZSTATUSBITS);
        }

        #endregion

        #region Simulator Initializers
        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The single simulator uses address 0x50 and receives this device as its owner.
            PiezoSimulator simulator = new PrecisionPiezoSimulator(DeviceID, DeviceType, 1, 0x50, this);
            // Only the first channel's actuator is used; Channels must hold at least one entry, or
            // the index throws.
            string actuatorName = ConstructionDefinition.Channels[0].ActuatorName;
            // An actuator name missing from StageDefinitions yields default(StageDefinitionIDs)
            // instead of throwing.
            var stageId = BenchtopPrecisionPiezo.StageDefinitions.ContainsKey(actuatorName) ? BenchtopPrecisionPiezo.StageDefinitions[actuatorName] : default(BenchtopPrecisionPiezo.StageDefinitionIDs);

            // The remap runs before the voltage switch and before PopulateHeader, so both of them
            // see the remapped id.
            if (stageId == BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S)
            {
                // there is no PPC1GM SN but its is a PPC101 SN
                stageId = BenchtopPrecisionPiezo.StageDefinitionIDs.PGM1S_X;
            }

            // The voltage limit depends on the stage id. The first listed id gives 4500 and the
            // second gives 8000. Every other id keeps 75. For example, an actuator that maps to
            // the second id starts with defaultMaxVoltage 8000.
            short maxOutputVoltage = 75;
            switch (stageId)
            {
                case BenchtopPrecisionPiezo.StageDefinitionIDs.PFM450:
                    maxOutputVoltage = 4500;
                    break;
                case BenchtopPrecisionPiezo.StageDefinitionIDs.LPS710:
                    maxOutputVoltage = 8000;
                    break;
                default:
                    break;
            }

            // The resolved stage id is cast to ushort and sent in the header together with the
            // actuator name.
            simulator.PopulateHeader(0x50, (uint)DeviceID, "PPC001", 0x0012, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                (ushort)HardwareVersion, 0, (ushort)stageId, 1, actuatorName);

            // The simulator is registered at 0x50 only when InitializeSimulation succeeds.
            if (simulator.InitializeSimulation(DeviceID, maxTravel: 1500, defaultMaxVoltage: maxOutputVoltage, integrationFactor: 25))
            {
                AddSimulation(0x50, simulator);
            }
            // True only when SimulatorCount equals 1, so a failed InitializeSimulation makes this
            // method return false.
            return SimulatorCount == 1;
        }
        #endregion

        /// <summary>
        /// Return the xml serialization class for this simulation - only used on the simulationhost side
        /// </summary>
        /// <returns></returns>
        public override XmlSimulation Simulation()
        {
            var xmlSimulation = base.Simulation();
            // Builds one XmlActuator per channel, in list order, and replaces whatever Actuators
            // the base returned; an empty Channels list gives an empty list.
            xmlSimulation.Actuators = ConstructionDefinition.Channels.Select(item => new XmlActuator { ActuatorName = item.ActuatorName }).ToList();
            return xmlSimulation;
        }

    }
}
