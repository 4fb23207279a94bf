/*
 * Simulates a four-channel inertial motor cube on top of InertialMotor. The constructor registers
 * per-channel and device-wide parameters in ParameterStore2. InitializeCommandHandlers adds
 * relative-move and home actions that are forwarded to the KCubeInertialMotorSimulator registered
 * for the message's destination. InitializeSimulators creates and registers that single simulator
 * at the channel-base destination. Those actions look the simulator up when a command arrives, so
 * they depend on InitializeSimulators having registered it. Simulation reports the device with one
 * actuator named after the device type.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeInertialMotor_4Ch : InertialMotor
    {
        #region Constructor

        public KCubeInertialMotor_4Ch(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, deviceID, serialNumber, DeviceTypeName)
        {

            // Builds the channel numbers 1 to ChannelCount, which gives 1, 2, 3, 4 with the
            // override below returning 4. The loop reads the overridden ChannelCount during
            // construction, so changing that property changes how many per-channel entries get
            // stored.
            List<byte> channels = new List<byte>();
            for (byte index = 1; index <= ChannelCount; ++index)
            {
                channels.Add(index);
            }

            //-------------------------------- Parameters
            List<Pair<DeviceConstants.SubParameters, byte>> subParameters = new List<Pair<DeviceConstants.SubParameters, byte>>();

            //Kcube Inertial Motor
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterB, InertialMotorSimulator.IndextoID(index))));                //DriveMode
            // Each AddRange adds one pair per channel, keyed by IndextoID of the channel rather
            // than the raw index. Entries end up grouped by parameter and then by channel: eight
            // parameters times four channels gives 32 pairs, with ParameterB for channels 1 to 4
            // stored before ParameterF for channel 1.
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.ParameterF, InertialMotorSimulator.IndextoID(index))));                //PositionApproachMethod
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter15, InertialMotorSimulator.IndextoID(index))));            //Closed loop Threshold
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter19, InertialMotorSimulator.IndextoID(index))));            //Move Threshold
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter2D, InertialMotorSimulator.IndextoID(index))));            //Limit Switch Polarity
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter30, InertialMotorSimulator.IndextoID(index))));            //Drive Duty Cycle
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter32, InertialMotorSimulator.IndextoID(index))));            //Max Reverse Speed
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter34, InertialMotorSimulator.IndextoID(index))));            //Max Forward Speed	

            //SubStore using IDs instead of Enum to store the channel number.
            ParameterStore2.AppendSubStore(subParameters);


            //Parameters without sub parameters
            List<DeviceConstants.SubParameters> ledList = new List<DeviceConstants.SubParameters>
            {
                DeviceConstants.SubParameters.Parameter17,                                                      //Soft Limits
                DeviceConstants.SubParameters.Parameter2B,                                                      //Soft Limit Update Status
                DeviceConstants.SubParameters.Parameter38,                                                      //Device Limits
            };

            // These three entries carry no channel byte, so they are appended as a plain list
            // after the per-channel pairs.
            ParameterStore2.AppendSubStore(ledList);

        }

        #endregion


        #region Properties

        public override int ChannelCount { get { return 4; } }

        public static int DeviceTypeID { get { return 0x61; } }

        public static string DeviceTypeName { get { return "KIM101 4 Ch Inertial Motor"; } }

        public override int DeviceType { get { return DeviceTypeID; } }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Both actions fetch the simulator for the command's destination at call time as a
            // KCubeInertialMotorSimulator. They pass the command and its payload bytes straight
            // through.
            AddAction(DeviceConstants.Commands.PZMOT_MOVE_RELATIVE, (cmd, destination, bytes) => GetSimulation<KCubeInertialMotorSimulator>(destination).MoveRelative(cmd, bytes));
            AddAction(DeviceConstants.Commands.PZMOT_MOVE_HOME, (cmd, destination, bytes) => GetSimulation<KCubeInertialMotorSimulator>(destination).MoveHome(cmd, bytes));

            // Only the EEPROM-parameters request is supplied here; the getter and setter are the
            // default values of their enums.
            AddGetterSetter(default(DeviceConstants.Getters), default(DeviceConstants.Setters), DeviceConstants.Requests.MOT_GET_EEPROMPARAMS);
        }

        public override GenericModules.XmlSimulation Simulation()
        {
            var sim = base.Simulation();

            // Replaces any actuator list from the base result with one entry named after the
            // device type.
            sim.Actuators = new List<XmlActuator> { new XmlActuator { ActuatorName = DeviceTypeName } };

            return sim;
        }

        protected override bool InitializeSimulators()
        {
            // One simulator at the channel-base destination serves all four channels. It is
            // registered only if InitializeSimulation succeeds.
            KCubeInertialMotorSimulator sim = new KCubeInertialMotorSimulator(DeviceID, DeviceType, (byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, this);
            sim.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, (uint)DeviceID, "KIM101", 0x0000, new GenericModules.DeviceVersion((byte)HardwareVersion, 0x00, 0x04), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x1);
            if (sim.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, sim);
            }
            // True only when exactly one simulation is registered, so a failed
            // InitializeSimulation makes setup report failure.
            return SimulatorCount == 1;
        }
        #endregion
    }
}
