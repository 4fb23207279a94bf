/*
 * Simulates a multi-channel board that passes motion commands on to per-channel motor simulators.
 * The two-argument InitializeSimulation stores the channel list, runs the base setup and seeds the
 * device with default parameter sets. SetSyncMoveArray decodes a table of timed positions into
 * _syncMovePositionSets. StartMultiChannelMoveArray later drives each enabled channel to the
 * table's final row. MoveAbsolute splits a packed body into channel/distance records and re-sends
 * each one to a single channel. Channels 1 to 3 map to list indexes 0 to 2, so the list must be
 * stored before any move call.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class MotherboardSimulator : CoreDeviceSimulator, IMoveAbsolute, IMoveStop, IEEPROMParamsSimulator
    {
        /// <summary>
        /// Set by the last SetSyncMoveArray call. It chooses which of channels 1 to 3 take part in
        /// the sync move, and which position fields are present in each decoded record.
        /// </summary>
        private ushort _syncMoveChannelsBitMap;
        /// <summary>
        /// Grows across SetSyncMoveArray calls and is cleared only when a message's first-in-array
        /// field is 0.
        /// </summary>
        private readonly List<SyncMovePositionSet> _syncMovePositionSets = new List<SyncMovePositionSet>();
        /// <summary>
        /// Assigned only by the two-argument InitializeSimulation and stays null until then. Move
        /// methods index it by channel number minus one.
        /// </summary>
        private List<MotorSimulator> _motorSimulatorChannels;

        public MotherboardSimulator(long deviceID, int deviceType, byte deviceAddress, GenericDeviceBase genericDevice)
            : base(deviceID, deviceType, deviceAddress, genericDevice)
        {
        }

        public bool InitializeSimulation(long deviceID, List<MotorSimulator> motorSimulatorChannels)
        {
            // Stored before the base setup runs, so the list is in place even when that setup
            // returns false.
            _motorSimulatorChannels = motorSimulatorChannels;

            if (!base.InitializeSimulation(deviceID))
            {
                return false;
            }

            GenericDevice.UpdateData(DeviceConstants.Getters.MOT_LCDParmsRequest, DeviceAddress, DeviceSettingsExt.LCDParameters(), true);
            GenericDevice.UpdateData(DeviceConstants.Getters.OPT_PORTCFGGetStatus, DeviceAddress, DeviceSettingsExt.IOPortConfigParameters(), true);
            GenericDevice.UpdateData(DeviceConstants.Getters.LCD_PORTCFGGetStatus, DeviceAddress, DeviceSettingsExt.AuxIOPortConfigParameters(), true);
            GenericDevice.UpdateData(DeviceConstants.Getters.HAPT_OptionsGet, DeviceAddress, DeviceSettingsExt.AnalogMonitorConfigParameters(), true);
            GenericDevice.UpdateData(DeviceConstants.Getters.RSJOY_GetIdent, DeviceAddress, DeviceSettingsExt.RasterScanMoveParameters(), true);

            return true;
        }

        public override bool InitializeSimulation(long deviceID)
        {
            // Callers must use the overload that supplies channels. That overload calls the
            // CoreDeviceSimulator version through base, so it never reaches this throw.
            throw new InvalidOperationException("please call override of this function which supplies motor simulation channels");
        }

        public virtual bool StartMultiChannelMoveArray(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // With an empty table nothing moves, but the call still returns true. Only the last
            // row is used; earlier rows and all Time values are ignored, and so are the method's
            // arguments.
            if (_syncMovePositionSets.Count > 0)
            {
                //we have a valid positions sset begin move to last postion
                var positions = _syncMovePositionSets[_syncMovePositionSets.Count - 1];
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move to final position of array for multichannel Simulation started");

                //check if channel bit map is set move if so
                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel1Enabled) != 0)
                {
                    // X goes to channel 1, Y to channel 2 and Z to channel 3. Each stored UInt32
                    // is cast to int before the move.
                    _motorSimulatorChannels[0].MoveAsPartOfMultiChannel((int)positions.XPosition);
                }
                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel2Enabled) != 0)
                {
                    _motorSimulatorChannels[1].MoveAsPartOfMultiChannel((int)positions.YPosition);
                }
                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel3Enabled) != 0)
                {
                    _motorSimulatorChannels[2].MoveAsPartOfMultiChannel((int)positions.ZPosition);
                }
            }

            return true;

        }

        public virtual bool SetSyncMoveArray(byte[] commandBody)
        {
            // Body layout: bytes 0-1 are skipped, 2-3 hold the channel bit map, 4-5 the record
            // count and 6-7 the first-in-array flag. Then come the records, each a 4-byte time
            // plus 4 bytes per enabled channel. Example: with channels 1 and 3 enabled and a count
            // of 2, each record is 12 bytes and the body is 8 + 24 = 32 bytes.
            int pos = 2;

            _syncMoveChannelsBitMap = Utilities.DeserializeMsg<UInt16>(commandBody, pos);
            pos += 2;

            UInt16 posMaskCount = Utilities.DeserializeMsg<UInt16>(commandBody, pos);
            pos += 2;

            UInt16 firstInArray = Utilities.DeserializeMsg<UInt16>(commandBody, pos);
            pos += 2;
            // A zero flag starts a new table. A non-zero flag appends to the existing one, so a
            // long table can arrive over several messages.
            if (firstInArray == 0)
            {
                _syncMovePositionSets.Clear();
            }

            // Records are gathered locally and appended only after the loop ends. If decoding
            // throws part-way, none of this message's records are added, although the clear above
            // may already have run.
            List<SyncMovePositionSet> positionSets = new List<SyncMovePositionSet>();

            for (int i = 0; i < posMaskCount; i++)
            {
                var syncMovePositionSet = new SyncMovePositionSet();

                syncMovePositionSet.Time = Utilities.DeserializeMsg<UInt32>(commandBody, pos);
                pos += 4;
                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel1Enabled) != 0)
                {
                    syncMovePositionSet.XPosition = Utilities.DeserializeMsg<UInt32>(commandBody, pos);
                    pos += 4;
                }

                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel2Enabled) != 0)
                {
                    syncMovePositionSet.YPosition = Utilities.DeserializeMsg<UInt32>(commandBody, pos);
                    pos += 4;
                }

                if ((_syncMoveChannelsBitMap & (ushort)DeviceConstants.ChannelsEnabledBits.Channel3Enabled) != 0)
                {
                    syncMovePositionSet.ZPosition = Utilities.DeserializeMsg<UInt32>(commandBody, pos);
                    pos += 4;
                }

                positionSets.Add(syncMovePositionSet);
            }

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Sync move array is set");

            _syncMovePositionSets.AddRange(positionSets);
            return true;
        }

        /// <summary>
        /// Logs only; the body is not read and the stored table is unchanged.
        /// </summary>
        internal bool SetSyncMoveParams(byte[] commandBody)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Sync move array parameters are set");
            return true;
        }

        public virtual bool MoveStop(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Sync move stop recieved");
            return true;
        }

        public virtual bool MoveAbsolute(DeviceConstants.Commands cmd, byte[] commandBody)
        {
            // The body is a run of 6-byte records, each a 2-byte channel then a 4-byte distance. A
            // 12-byte body gives two records. A record whose channel is 0 or 4 and above is
            // skipped.
            int pos = 0;
            while (pos < commandBody.Length)
            {
                // A fresh buffer is used for each record. Bytes 0-1 stay zero and bytes 2-5 get
                // the distance low byte first. For example, 0x00012345 becomes 45 23 01 00.
                byte[] bytes = new byte[6];
                var cmdChannel = Utilities.DeserializeMsg<UInt16>(commandBody, pos);
                pos += 2;
                var distance = Utilities.DeserializeMsg<UInt32>(commandBody, pos);
                pos += 4;

                if (cmdChannel != 0
                    && cmdChannel < 4
                   )
                {
                    int pos1 = 2;
                    bytes[pos1++] = (byte)((distance & 0x000000ff));
                    bytes[pos1++] = (byte)((distance & 0x0000ff00) >> 8);
                    bytes[pos1++] = (byte)((distance & 0x00ff0000) >> 16);
                    bytes[pos1++] = (byte)((distance & 0xff000000) >> 24);

                    // Channel 1 maps to index 0, channel 3 to index 2.
                    _motorSimulatorChannels[cmdChannel - 1].MoveAbsolute(DeviceConstants.Commands.MOT_MoveAbsolute, bytes);
                }
            }
            return true;
        }

        /// <summary>
        /// Logs the request and returns false; nothing is stored.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters on motherboard", Cmd(cmd));
            return false;
        }
    }

    /// <summary>
    /// One row of the sync-move table. A position for a channel not enabled in the bit map stays 0.
    /// </summary>
    public class SyncMovePositionSet
    {
        public UInt32 Time;

        public UInt32 XPosition;

        public UInt32 YPosition;

        public UInt32 ZPosition;
    }
}
