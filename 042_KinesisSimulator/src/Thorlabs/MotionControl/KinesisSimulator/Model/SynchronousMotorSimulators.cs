/*
 * Simulates benchtop DC servo controllers with one or three channels, and a K-Cube inertial motor
 * controller. Each device builds its simulators in InitializeSimulators. For each simulator it
 * fills in the header, calls InitializeSimulation, and registers the simulator with AddSimulation
 * only if that call succeeds. Success is then judged by comparing SimulatorCount with the number
 * of simulators expected. Command registration extends the base handlers: it calls the base first
 * and then adds entries, or removes entries the base put in. The inertial motor sends its move
 * commands to whichever simulator is registered at the command's destination address.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Shared base for the benchtop DC servos. It fixes the motor type to DC and the model type to
    /// benchtop, and adjusts the command table that the generic motor device builds.
    /// </summary>
    public abstract class BenchtopDCServo : GenericMotorDevice
    {
        /// <summary>
        /// Passes everything through to the base except the motor and model types, which are
        /// supplied here so subclasses cannot vary them.
        /// </summary>
        protected BenchtopDCServo(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, String deviceName,
            long deviceID, String serialNumber, int bays, int channels, int hardwareVersion)
            : base(definition, DeviceConstants.MotorTypes.DC_MOTOR, DeviceConstants.ModelTypes.BENCHTOP, 
                   simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion)
        {

        }


        /// <summary>
        /// The base handlers are registered first, so the encoder counter getter, setter and
        /// request are added on top of them per channel.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_REQ_ENCODERCOUNTER, DeviceConstants.Setters.MOT_SET_ENCCOUNTER, DeviceConstants.Requests.MOT_REQ_ENCCOUNTER);
        }

        /// <summary>
        /// The two RemoveRequest calls must run after base.AddMotorStatus, so that they drop the
        /// status update requests that the base registration put in. The DC status bits getter is
        /// then registered per channel in their place; it uses the NSO setter entry rather than a
        /// real setter.
        /// </summary>
        public override void AddMotorStatus()
        {
            base.AddMotorStatus();
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_STATUSUPDATE);
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_DCSTATUSUPDATE);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_REQ_DCSTATUSBITS, DeviceConstants.Setters.NSO, DeviceConstants.Requests.MOT_GET_DCSTATUSBITS);
        }
    } // end class

    /// <summary>
    /// Single-channel benchtop DC servo: one hardware-unit simulator plus one DC motor simulator on
    /// CHANNEL_1.
    /// </summary>
    public class BenchtopDCServo1 : BenchtopDCServo
    {

        /// <summary>
        /// Reported through the DeviceType override and passed to every simulator this device
        /// creates.
        /// </summary>
        public static Int32 DeviceTypeID { get { return 43; } }
        
        public static String DeviceTypeName { get { return "BDC101 1 Ch DC Servo Unit"; } }

        /// <summary>
        /// Fixes the layout at one bay and one channel.
        /// </summary>
        public BenchtopDCServo1(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber, int hardwareVersion)
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {
           
        }

        /// <summary>
        /// Builds two simulators in order: the core unit at GENERIC_HW_UNIT, then the motor at
        /// CHANNEL_1. Each is registered only if its own initialization succeeds.
        /// </summary>
        protected override Boolean InitializeSimulators()
        {
            CoreDeviceSimulator coreDeviceSimulator = new CoreDeviceSimulator(this.DeviceID, this.DeviceType,
                (byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT, this);

            // populate its header.
            coreDeviceSimulator.PopulateHeader(17,
                                           (uint)DeviceID,
                                           "BDC101",
                                           32,
                                           new DeviceVersion((byte)HardwareVersion, 0, 6),
                                           DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // If initialization fails, the core simulator is not registered. The failure is not
            // reported here; it shows up only in the final count check.
            if (coreDeviceSimulator.InitializeSimulation(this.DeviceID))
            {
                this.AddSimulation((byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT, coreDeviceSimulator);
            }

            MotorSimulator motorSimulator1 = new DCMotorSimulator(this.DeviceID, this.DeviceType,
                (byte)DeviceConstants.ChannelAddresses.CHANNEL_1, this);

            // populate its header.
            motorSimulator1.PopulateHeader((byte)DeviceConstants.ChannelAddresses.CHANNEL_1,
                                           (uint)DeviceID,
                                           "BDC101",
                                           32,
                                           new DeviceVersion((byte)HardwareVersion, 0, 1),
                                           DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // Takes the actuator name from the first channel definition, so the
            // ConstructionDefinition must contain at least one channel.
            if (motorSimulator1.InitializeSimulation(this.DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
            {
                this.AddSimulation((byte)DeviceConstants.ChannelAddresses.CHANNEL_1, motorSimulator1);
            }
            // Two means both the core and the channel simulator were registered. For example, if
            // only the motor simulator fails to initialize, the count is 1 and the method returns
            // false.
            return SimulatorCount == 2;
        }

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }
    } // end class

    /// <summary>
    /// Three-channel benchtop DC servo: one hardware-unit simulator plus a DC motor simulator on
    /// each of CHANNEL_1 to CHANNEL_3.
    /// </summary>
    public class BenchtopDCServo3 : BenchtopDCServo
    {


        public static Int32 DeviceTypeID { get { return 79; } }
        
        public static String DeviceTypeName { get { return "BDC103 3 Channel DC Servo"; } }
           
        /// <summary>
        /// Passes 3 bays and 1 channel, unlike the single-channel class, which passes 1 and 1.
        /// </summary>
        public BenchtopDCServo3(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber, int hardwareVersion)
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3, 1, hardwareVersion)
        {
           
        }

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        /// <summary>
        /// Registers the core simulator, then loops over the channel addresses as consecutive byte
        /// values from CHANNEL_1 through CHANNEL_3. Each address serves as the header source, the
        /// registration key and, once offset, the index into the channel definitions.
        /// </summary>
        protected override Boolean InitializeSimulators()
        {

            // create core simulator.
            CoreDeviceSimulator coreDeviceSimulator = new CoreDeviceSimulator(this.DeviceID, this.DeviceType,
                (byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT, this);

            // populate its header.
            coreDeviceSimulator.PopulateHeader(17,
                                           (uint)DeviceID,
                                           "BDC203",
                                           32,
                                           new DeviceVersion((byte)HardwareVersion, 0, 6),
                                           DeviceTypeName,(ushort)HardwareVersion,0,0,3);

            if (coreDeviceSimulator.InitializeSimulation(this.DeviceID))
            {
                this.AddSimulation((byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT, coreDeviceSimulator);
            }

            // Create one for each channel.
            for (byte ch = (byte)DeviceConstants.ChannelAddresses.CHANNEL_1;
                 ch <= (byte)DeviceConstants.ChannelAddresses.CHANNEL_3;
                 ch++)
            {
                // Each pass creates a separate DCMotorSimulator bound to the current address ch,
                // so every channel keeps its own simulated state.
                MotorSimulator motorSimulator = new DCMotorSimulator(this.DeviceID, this.DeviceType,
                                                                    ch, this);

                // populate its header.
                motorSimulator.PopulateHeader(ch, // Source
                                              (uint)DeviceID,
                                              "SCC001",
                                              16,
                                              new DeviceVersion((byte)HardwareVersion, 0, 1),
                                              "BDC101 DC Servo", (ushort)HardwareVersion, 0, 0, 1);

                // Subtracting CHANNEL_1 turns the address into a zero-based index. For example,
                // CHANNEL_3 minus CHANNEL_1 gives 2, the third channel definition. The definition
                // therefore needs at least three channels.
                if (motorSimulator.InitializeSimulation(this.DeviceID, 
                    ConstructionDefinition.Channels[ch - (byte)DeviceConstants.ChannelAddresses.CHANNEL_1].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                {
                    this.AddSimulation(ch,
                                        motorSimulator);
                }                         
            }
            // Four is the core simulator plus three channel simulators. Any failed initialization
            // lowers the count and makes the method return false.
            return SimulatorCount == 4;
        }


    } // end class

    /// <summary>
    /// K-Cube inertial motor controller. It extends the inertial motor parameter store, routes move
    /// commands to its simulator, and runs a single simulator at GENERIC_HW_UNIT.
    /// </summary>
    public class KCubeInertialMotor : InertialMotor
    {

        public static Int32 DeviceTypeID { get { return 97; } }
        
        public static String DeviceTypeName { get { return "KIM101 Inertial Motor"; } }
           

        public KCubeInertialMotor(GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber)
            : base(simulationTypeID, deviceID, serialNumber, DeviceTypeName)
        {
            // These four step-rate indices are each converted by IndextoID into the byte ID stored
            // alongside every rate sub-parameter below.
            var stepRates = new List<Byte>{ 1, 2, 3, 4 };

            // Eight sub-parameters, from ParameterB through Parameter34, are each paired with the
            // four converted IDs. That gives 8 × 4 = 32 entries, grouped by sub-parameter in the
            // order written.
            var rateParameters = new List<Pair<DeviceConstants.SubParameters, byte>>();
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterB, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterF, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter15, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter19, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter2D, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter30, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter32, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));
            rateParameters.AddRange(stepRates.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter34, Model.GenericOther.InertialMotorSimulator.IndextoID(index))));

            // The pairs are appended to the store built by the base constructor, adding to its
            // entries rather than replacing them.
            ParameterStore2.AppendSubStore(rateParameters);
            
            // non-standard settable parameters
            var settableParameters = new List<DeviceConstants.SubParameters>() { DeviceConstants.SubParameters.Parameter17, DeviceConstants.SubParameters.Parameter2B };
            // This overload takes bare sub-parameters with no per-index IDs, so these two are
            // added as single entries.
            ParameterStore2.AppendSubStore(settableParameters);
        }

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        /// <summary>
        /// Base handlers come first. The move actions added here carry the destination address,
        /// which picks the simulator.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // The simulator registered at the command's destination is fetched as a
            // KCubeInertialMotorSimulator, and its MoveRelative result becomes the action's
            // result. The same pattern serves the home command below.
            AddAction(DeviceConstants.Commands.PZMOT_MOVE_RELATIVE, (cmd, destination, bytes) =>
            {
                return GetSimulation<Model.GenericOther.KCubeInertialMotorSimulator>(destination).MoveRelative(cmd, bytes);
            });

            AddAction(DeviceConstants.Commands.PZMOT_MOVE_HOME, (cmd, destination, bytes) =>
            {
                return GetSimulation<Model.GenericOther.KCubeInertialMotorSimulator>(destination).MoveHome(cmd, bytes);
            });

            // Unlike the DC servo status bits, these are registered without a channel.
            AddGetterSetter(DeviceConstants.Getters.PZMOT_GET_STATUSBITS,
               DeviceConstants.Setters.PZMOT_SET_STATUSBITS,
               DeviceConstants.Requests.PZMOT_REQ_STATUSBITS);

        }

        /// <summary>
        /// Takes the base XML description and replaces its actuator list with one actuator named
        /// after the device type. This matches the name passed to InitializeSimulation below.
        /// </summary>
        public override XmlSimulation Simulation()
        {
            var xml = base.Simulation();
            xml.Actuators = new List<XmlActuator>() { new XmlActuator() { ActuatorName = DeviceTypeName } };

            return xml;
        }

        /// <summary>
        /// Only one simulator is created, and it sits at the hardware-unit address rather than at a
        /// channel address. As a result, move commands addressed to GENERIC_HW_UNIT reach it.
        /// </summary>
        protected override Boolean InitializeSimulators()
        {
            // create inertial motor simulator.
            var inertialMotorSimulator = new Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther.KCubeInertialMotorSimulator(this.DeviceID, this.DeviceType,
                                                            (byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT, this);
            // populate its header.
            inertialMotorSimulator.PopulateHeader((byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT,
                                                    (uint)DeviceID,
                                                    "KIM101",
                                                    0,
                                                    new DeviceVersion((byte)HardwareVersion, 0, 1),
                                                    DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);
            // The device type name also serves as the actuator name, because this device has no
            // per-channel actuator definitions.
            if (inertialMotorSimulator.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation((byte)DeviceConstants.GenericAddresses.GENERIC_HW_UNIT,
                               inertialMotorSimulator);
            }

            // Returns true only if the single inertial motor simulator was registered.
            return SimulatorCount == 1;
        }
    }
} // end namespace
