/*
 * Simulates a four-channel inertial motor T-cube on top of InertialMotor. It registers one
 * per-channel parameter for channels 1 to 4 and a single TCubeInertialMotorSimulator at the
 * channel-base destination. InitializeCommandHandlers adds nothing beyond the base handlers.
 * Simulation reports one actuator named after the device type.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class TCubeInertialMotor : InertialMotor
    {
        #region Constructor

        public TCubeInertialMotor(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, deviceID, serialNumber, DeviceTypeName)
        {

            // Channel numbers run from 1 to ChannelCount, which is 1 to 4 here, read during
            // construction from the override below. The single parameter that follows yields four
            // pairs, each keyed by IndextoID of its channel.
            List<byte> channels = new List<byte>();
            for (byte index = 1; index <= ChannelCount; ++index)
            {
                channels.Add(index);
            }

            //-------------------------------- Parameters
            List<Pair<DeviceConstants.SubParameters, byte>> subParameters = new List<Pair<DeviceConstants.SubParameters, byte>>();

            //Tcube Inertial Motor
            subParameters.AddRange(channels.Select(index => new Pair<DeviceConstants.SubParameters, byte>(DeviceConstants.SubParameters.Parameter9, InertialMotorSimulator.IndextoID(index))));           //HardStopDirection

            //SubStore using IDs instead of Enum to store the channel number.
            ParameterStore2.AppendSubStore(subParameters);

        }

        #endregion


        #region Properties

        public override int ChannelCount { get { return 4; } }

        public static int DeviceTypeID { get { return 0x41; } }

        public static string DeviceTypeName { get { return "TIM101 4 Ch Inertial Motor"; } }

        public override int DeviceType { get { return DeviceTypeID; } }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            // Only the base handlers are registered; no device-specific commands are added.
            base.InitializeCommandHandlers();
        }

        public override GenericModules.XmlSimulation Simulation()
        {
            var sim = base.Simulation();

            // Replaces the base actuator list with one entry named after the device type.
            sim.Actuators = new List<XmlActuator> { new XmlActuator { ActuatorName = DeviceTypeName } };

            return sim;
        }

        protected override bool InitializeSimulators()
        {
            TCubeInertialMotorSimulator sim = new TCubeInertialMotorSimulator(DeviceID, DeviceType, (byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, this);
            sim.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, (uint)DeviceID, "TIM101", 0x0000, new GenericModules.DeviceVersion((byte)HardwareVersion, 0x00, 0x01), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x1);
            // The simulator is registered only when initialization with the device ID and name
            // succeeds. The return below checks the resulting count.
            if (sim.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, sim);
            }
            // True only when exactly one simulation is registered.
            return SimulatorCount == 1;
        }
        #endregion
    }
}
