/*
 * Simulates an abstract multi-channel inertial piezo motor controller. The constructor builds one
 * sub-parameter store with one entry per channel for each of four parameter groups.
 * InitializeCommandHandlers routes incoming PZMOT commands to the InertialMotorSimulator
 * registered for the destination bay. The public helpers (zero, jog, absolute move, stop) build
 * the same byte payloads those commands carry and pass them straight to that simulator.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.Common;
using MGMSG_TX = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants.Commands;
using MGMSG_RX = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants.Responses;
using MGMSG = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class InertialMotor : GenericDeviceType3
    {
        #region Properties

        /// <summary>
        /// Read from the constructor before any derived constructor body runs, so an override must
        /// not depend on fields the derived constructor sets.
        /// </summary>
        public abstract int ChannelCount { get; }

        #endregion //Properties

        #region Constructors

        protected InertialMotor(LookupID simulationTypeID, long deviceID, string serialNumber, string deviceTypeName)
            : base(simulationTypeID, deviceTypeName, deviceID, serialNumber, 1)
        {
            var channels = new List<byte>();

            // Channel indexes are 1-based: a ChannelCount of 3 gives 1, 2, 3, and a count of 0
            // leaves the store with no per-channel entries.
            for (byte i = 0x01; i <= ChannelCount; i++)
            {
                channels.Add(i);
            }

            // Entries are grouped by parameter, then by channel. With two channels the order is
            // (5,id1), (5,id2), (7,id1), (7,id2), and so on, which is four times ChannelCount
            // entries in all.
            var list = new List<Pair<MGMSG.SubParameters, byte>>();
            // Each 1-based index is converted by IndextoID, so the store is keyed by the channel
            // ID that messages carry, not by the raw index.
            list.AddRange(channels.Select(index => new Pair<MGMSG.SubParameters, byte>(MGMSG.SubParameters.Parameter5, InertialMotorSimulator.IndextoID(index))));
            list.AddRange(channels.Select(index => new Pair<MGMSG.SubParameters, byte>(MGMSG.SubParameters.Parameter7, InertialMotorSimulator.IndextoID(index))));
            list.AddRange(channels.Select(index => new Pair<MGMSG.SubParameters, byte>(MGMSG.SubParameters.Parameter11, InertialMotorSimulator.IndextoID(index))));
            list.AddRange(channels.Select(index => new Pair<MGMSG.SubParameters, byte>(MGMSG.SubParameters.Parameter13, InertialMotorSimulator.IndextoID(index))));

            ParameterStore2.CreateSubStore(list);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Sets up the command handlers for the Abstract Motor.
        /// </summary>
        /// <remarks>
        /// derived class Initializing functions should call this function first.
        /// </remarks>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // The simulator is looked up by the message destination each time a message arrives.
            // The third lambda argument is the message payload; only the move handlers forward it.
            AddAction(MGMSG_TX.PZMOT_ACK_PZSTATUSUPDATE, (c, destination, b) => GetSimulation<InertialMotorSimulator>(destination).AckStatus(c));
            AddAction(MGMSG_TX.PZMOT_SET_EEPROMPARAMS, (c, d, b) => GetSimulation<InertialMotorSimulator>(d).EEPROMParams(c));
            AddAction(MGMSG_TX.PZMOT_MOVE_ABSOLUTE, (c, d, b) => GetSimulation<InertialMotorSimulator>(d).MoveAbsolute(c, b));
            AddAction(MGMSG_TX.PZMOT_MOVE_JOG, (c, d, b) => GetSimulation<InertialMotorSimulator>(d).MoveJog(c, b));
            AddAction(MGMSG_TX.PZMOT_MOVE_STOP, (c, d, b) => GetSimulation<InertialMotorSimulator>(d).MoveStop(c, b));
            AddAction(MGMSG_TX.PZMOT_MOVE_ATVELOCITY, (c, d, b) => GetSimulation<InertialMotorSimulator>(d).MoveVelocity(c, b));

            //Params
            AddSubGetterSetter(MGMSG.Getters.PZMOT_GET_PARAMS, MGMSG.Setters.PZMOT_SET_PARAMS, MGMSG.Requests.PZMOT_REQ_PARAMS);

            // Jog step sizes can be requested and reported, but no setter is registered, so
            // clients cannot change them this way.
            AddGetterSetter(MGMSG.Getters.PZMOT_GET_JOGSTEPSIZES, MGMSG.Setters.NONE, MGMSG.Requests.PZMOT_REQ_JOGSTEPSIZES);
        }

        /// <summary>
        /// return a reference to the channel Simulator
        /// </summary>
        /// <param name="bayAddress">the bay address</param>
        /// <returns>the channel simulator</returns>
        public InertialMotorSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<InertialMotorSimulator>(bayAddress);
        }

        public override bool SendChannelResponse(MGMSG_RX command, byte destination, byte channel, byte[] pars)
        {
            // With no payload, a short header message is sent instead, whose two parameter bytes
            // are 1 and 0.
            if (pars == null)
            {
                var b = new byte[] { 1, 0 };
                return WriteHeaderMessage((ushort)command, destination, b);
            }

            return WriteByteArrayMessage((ushort)command, destination, pars);
        }

        protected override bool StoreSubParameter(MGMSG.Getters command, byte bay, byte[] parameterData)
        {
            // Only a PZMOT_GET_PARAMS payload of at least four bytes whose leading short is 5
            // updates the simulator's position counter. It receives the bytes from offset 2
            // onward. Every payload is still passed to the base store afterwards.
            if (command == MGMSG.Getters.PZMOT_GET_PARAMS && parameterData.Length >= 4 && parameterData.DeserializeMsg<short>() == 5)
            {
                GetSimulator(bay).SetPositionCounter((parameterData.Subset(2, -1)));
            }

            return base.StoreSubParameter(command, bay, parameterData);
        }


        public void ZeroPosition(byte bay, int channel)
        {
            // The payload is the channel as a short followed by a serialized 0. The channel is
            // used as given here, whereas the move helpers convert it with IndextoID.
            byte[] posMessage = Utilities.SerializeMessage((short)channel);
            posMessage = Utilities.JoinWith(posMessage, Utilities.SerializeMessage(0));
            GetSimulator(bay).SetPositionCounter(posMessage);
        }

        public void Jog(byte bayAddress, int channel, TravelDirection direction)
        {
            // The payload is [channel ID, low byte of direction]. The null-conditional call makes
            // a bay with no simulator a silent no-op.
            GetSimulation<InertialMotorSimulator>(bayAddress)?.MoveJog(MGMSG.Commands.PZMOT_MOVE_JOG, new byte[] { InertialMotorSimulator.IndextoID((byte)channel), (byte)(ushort)direction });
        }

        public void MoveAbsolute(byte bayAddress, int channel, int position)
        {
            var sim = GetSimulation<InertialMotorSimulator>(bayAddress);
            if (sim != null)
            {
                // The payload is the channel ID as a short followed by the position. For example,
                // channel 1 and position 1000 serialize the ID of channel 1, then 1000.
                byte[] posMessage = Utilities.SerializeMessage((short)InertialMotorSimulator.IndextoID((byte)channel));
                posMessage = Utilities.JoinWith(posMessage, Utilities.SerializeMessage(position));
                sim.MoveAbsolute(MGMSG.Commands.PZMOT_MOVE_ABSOLUTE, posMessage);
            }
        }

        public void MoveStop(byte bayAddress, short channel)
        {
            // The payload is [channel ID, 0], sent with the MOT_MOVE_STOP command code; an unknown
            // bay is ignored.
            GetSimulation<InertialMotorSimulator>(bayAddress)?.MoveStop(MGMSG.Commands.MOT_MOVE_STOP, new byte[] { InertialMotorSimulator.IndextoID((byte)channel), 0 });
        }

        #endregion //Methods

    }
}
