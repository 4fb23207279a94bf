/*
 * Models a one-channel inertial motor cube on top of InertialMotor. The constructor registers
 * extra sub-parameters in ParameterStore2. It stores one entry per channel for each of eight
 * sub-parameters, keyed by the channel id that InertialMotorSimulator.IndextoID derives from the
 * channel index. It then registers three more sub-parameters without a channel id. Relative move
 * and home commands go to the KCubeInertialMotorSimulator at the message's destination.
 * InitializeSimulators registers a single simulator at address 0x50, and Simulation adds one
 * actuator entry named after the device type.
 */
using System.Linq;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
    using Thorlabs.MotionControl.Tools.Common;

    public class KCubeInertialMotor_1Ch : InertialMotor
    {
        #region Constructors
        public KCubeInertialMotor_1Ch(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(simulationTypeID, deviceID, serialNumber, DeviceTypeName)
        {

            // Channel indices run from 1 up to ChannelCount inclusive. With ChannelCount = 1 the
            // list is [1]. ChannelCount is an override that returns a constant, so it is valid to
            // read here in the constructor.
            var channelInfos = new List<byte>();

            for (byte i = 1; i <= ChannelCount; i++)
            {
                channelInfos.Add(i);
            }

            // Parameter B
            var subList = new List<Pair<DeviceConstants.SubParameters, byte>>();
            // Each Select pairs the sub-parameter with the channel id for every index. With one
            // channel the eight AddRange calls give eight pairs in total.
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterB, InertialMotorSimulator.IndextoID(index))));
            // Parameter F
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterF, InertialMotorSimulator.IndextoID(index))));
            // Parameter15
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter15, InertialMotorSimulator.IndextoID(index))));
            // Parameter19
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter19, InertialMotorSimulator.IndextoID(index))));
            // Parameter2D
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter2D, InertialMotorSimulator.IndextoID(index))));
            // Parameter30
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter30, InertialMotorSimulator.IndextoID(index))));
            // Parameter32
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter32, InertialMotorSimulator.IndextoID(index))));
            // Parameter34
            subList.AddRange(channelInfos.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter34, InertialMotorSimulator.IndextoID(index))));
            // The channel-keyed pairs are appended to the store before the list without channel
            // ids.
            ParameterStore2.AppendSubStore(subList);

            // Parameter17
            var channelList = new List<DeviceConstants.SubParameters>()
                {
                    DeviceConstants.SubParameters.Parameter17,
                    DeviceConstants.SubParameters.Parameter2B,
                    DeviceConstants.SubParameters.Parameter38,
                };
            // This overload receives bare sub-parameters, so these three entries carry no channel
            // id.
            ParameterStore2.AppendSubStore(channelList);
        }

        #endregion

        #region Properties

        public override int ChannelCount => 1;

        #endregion

        /// <summary>
        /// The `new` keyword hides the base class's static DeviceTypeID. Code that reads it through
        /// the InertialMotor type gets the base value, while DeviceType below returns this one.
        /// </summary>
        public new static int DeviceTypeID
        {
            get { return 74; }
        }

        public static string DeviceTypeName
        {
            get { return "KIM001 1 Ch Inertial Motor"; }
        }

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        protected override void InitializeCommandHandlers()
        {
            // Base handlers are added first, then the cube-specific move commands.
            base.InitializeCommandHandlers();

            AddAction(DeviceConstants.Commands.PZMOT_MOVE_RELATIVE, (cmd, destination, bytes) => { return this.GetSimulation<KCubeInertialMotorSimulator>(destination).MoveRelative(cmd, bytes); });

            AddAction(DeviceConstants.Commands.PZMOT_MOVE_HOME, (cmd, destination, bytes) => { return this.GetSimulation<KCubeInertialMotorSimulator>(destination).MoveHome(cmd, bytes); });

            // Only the request side carries a real id here. The getter and setter slots are both
            // DUMMY_COMMAND.
            AddGetterSetter(DeviceConstants.Getters.DUMMY_COMMAND, DeviceConstants.Setters.DUMMY_COMMAND, DeviceConstants.Requests.PZMOT_REQ_POSCOUNTER);
        }

        /// <summary>
        /// Takes the base simulation description and replaces its Actuators list with a single
        /// entry carrying DeviceTypeName.
        /// </summary>
        public override XmlSimulation Simulation()
        {
            var simulation = base.Simulation();
            simulation.Actuators = new List<XmlActuator>
            {
                new XmlActuator()
                {
                     ActuatorName =  DeviceTypeName
                }
            };
            return simulation;
        }

        protected override bool InitializeSimulators()
        {
            var simulator = new KCubeInertialMotorSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader((byte)0x50, (uint)DeviceID, "KIM001", 0, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);
            // Registration happens only when initialisation succeeds, and the method reports
            // success only if exactly one simulator ended up registered.
            if (simulator.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation((byte)0x50, simulator);
            }

            return (SimulatorCount == 1);
        }
    }
}
