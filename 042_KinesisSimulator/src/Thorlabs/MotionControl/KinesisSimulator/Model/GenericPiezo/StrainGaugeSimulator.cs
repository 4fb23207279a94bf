/*
 * Simulates one strain gauge channel. It keeps a StrainGaugeStatus, mirrors it into the owning
 * GenericStrainGaugeDevice's data store and raises StatusUpdated for listeners.
 * InitializeSimulation seeds the stored settings and starts an OutputSimulator, whose
 * OutputUpdated events feed new readings into the status. The message-handling methods change
 * display mode, zero state, enable state and output targets, then push the status again. Every
 * write of the status into the device goes through UpdateStatus(bool) under _lockObject.
 * InitializeSimulation must run before SetZero, SetTargetOutput or SetTargetLimits, which use
 * _outputSimulator without a null check.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class StrainGaugeSimulator : SimulatorBase
    {
        #region Constants

        /// <summary>
        /// Written as a ushort into the status on every reading; 42941 fits the 0 to 65535 range,
        /// so the cast keeps it unchanged.
        /// </summary>
        public const decimal CalibrationCoefficient = 42941M;

        public const decimal MaxTravel = 20M;

        #endregion Constants

        #region Events

        public event StatusUpdatedDelegate StatusUpdated;

        #endregion Events

        #region Fields

        private readonly object _lockObject = new object();
        protected OutputSimulator _outputSimulator;

        #endregion Fields

        /// <summary>
        /// Written into the stored IO settings by InitializeSimulation and replaced from them by
        /// SimulateDisplayMode.
        /// </summary>
        public uint ForceCalibration { get; set; } = 30000u;

        #region Constructors

        public StrainGaugeSimulator(long deviceID, int deviceType, byte deviceAddress, GenericStrainGaugeDevice genericStrainGauge) : base(deviceID, deviceType, deviceAddress, genericStrainGauge)
        {
            // The status starts in voltage mode, matching the TSG_Voltage display mode that
            // InitializeSimulation stores.
            Status = new StrainGaugeStatus();
        }

        #endregion Constructors

        #region Properties

        protected object LockObject => _lockObject;

        protected GenericStrainGaugeDevice GenericStrainGauge => GenericDevice as GenericStrainGaugeDevice;

        protected StrainGaugeStatus Status { get; private set; }

        #endregion Properties

        #region Methods

        public override void InitializeSimulator()
        {
            // The null-conditional call makes this do nothing until InitializeSimulation has
            // created the output simulator.
            _outputSimulator?.RequestUpdate();
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Both the output simulator disposal and the base disposal are skipped once Disposed
            // is set.
            if (!Disposed)
            {
                _outputSimulator?.Dispose();
                base.Dispose(disposing);
            }
        }

        #region Setup methods

        public virtual bool InitializeSimulation(long deviceID)
        {
            // The final true matches the initialUpdate flag that UpdateStatus(bool) passes in the
            // same position.
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.TSG_SET_AVAILABLE_CHANNELS, DeviceAddress, (byte)1, true);
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.TSG_MAX_SUPPORTED_POINTS, DeviceAddress, (ushort)0, true);
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.TSG_GET_TRAVEL_RANGE, DeviceAddress, (short)200, true);
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.TSG_GET_MAX_TRAVEL, DeviceAddress, (short)75, true);
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS, DeviceAddress, new StrainGaugeTPZIO()
            {
                HubInput = HubInputs.External_SMA,
                DisplayMode = TSG_Display_Modes.TSG_Voltage,
                ForceCalib = ForceCalibration,
                Unused = 0
            }, true);
            // Publishes the default status before any reading exists, so the status entries are in
            // the store before the first output update.
            UpdateStatus(true);

            _outputSimulator = new OutputSimulator(0, OutputSimulator.SinSim, 10, short.MinValue, short.MaxValue);
            // Target 0 with limits 16384 and 256 is set before the handler is attached and the
            // timer started, so the first update already uses them.
            _outputSimulator.SetTargetOutput(0);
            _outputSimulator.SetTargetLimits(16384, 256);
            _outputSimulator.OutputUpdated += OnOutputUpdate;
            _outputSimulator.Start(100); //MPZ001 strain gauge updates at 10Hz
            return true;
        }

        /// <summary>
        /// Stops updates and detaches the handler but keeps the output simulator; only Dispose
        /// releases it.
        /// </summary>
        public void ShutDown()
        {
            if (_outputSimulator != null)
            {
                _outputSimulator.Stop();
                _outputSimulator.OutputUpdated -= OnOutputUpdate;
            }
        }

        protected void OnOutputUpdate(int id, int outputValue)
        {
            // UpdateStatus(bool) takes the same lock again on this thread, which a C# lock allows,
            // so the reading and the pushed status stay consistent.
            lock (_lockObject)
            {
                // The Int16 cast keeps outputValue unchanged only while it lies within the short
                // range.
                Status.Reading = (Int16)outputValue;
                Status.CalibrationCoefficient = (ushort)CalibrationCoefficient;
                UpdateStatus(null, null);
            }
        }

        /// <summary>
        /// Writes the status to the store, then passes the same Status instance to subscribers;
        /// when called from OnOutputUpdate this runs with _lockObject held.
        /// </summary>
        public void UpdateStatus(OutputSimulator.SimulationData data, TSG_Display_Modes? displayode)
        {
            UpdateStatus(false);
            StatusUpdated?.Invoke(Status, data, displayode);
        }

        /// <summary>
        /// Copies the current reading, calibration coefficient and status word into two structs and
        /// writes three entries: the full status update, the status bits alone and the reading.
        /// Returns PZ_GET_STATUSUPDATE through GetUpdateStatusGetter.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            // update the GenericDevice status somehow...
            lock (_lockObject)
            {
                var sgs = new StrainGaugeReadingStruct()
                {
                    Reading = Status.Reading,
                    CalibrationCoefficient = Status.CalibrationCoefficient
                };
                var status = new StrainGaugeStatusStruct()
                {
                    Reading = Status.Reading,
                    CalibrationCoefficient = Status.CalibrationCoefficient,
                    Status = Status.Status,
                };
                GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_STATUSUPDATE, DeviceAddress, status, initialUpdate);
                GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_STATUSBITS, DeviceAddress, status.Status, initialUpdate);
                GenericStrainGauge.UpdateData(DeviceConstants.Getters.TSG_GET_READING, DeviceAddress, sgs, initialUpdate);
            }
            return GetUpdateStatusGetter();
        }

        protected DeviceConstants.Getters GetUpdateStatusGetter()
            => DeviceConstants.Getters.PZ_GET_STATUSUPDATE;

        #endregion Setup methods

        #region Message handling

        public void SetDisplayMode(TSG_Display_Modes displayMode)
        {
            // RetrieveData gives a nullable struct, so tsgIO is a copy and must be written back
            // with UpdateData for the mode change to be kept.
            var tsgio = GenericStrainGauge.RetrieveData<StrainGaugeTPZIO>(DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS, DeviceAddress);
            if (tsgio != null)
            {
                var tsgIO = tsgio.Value;
                tsgIO.DisplayMode = displayMode;

                GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS, DeviceAddress, tsgIO, false);

                // At most one mode flag ends up set; a display mode outside the three leaves all
                // three clear.
                Status.IsVoltageMode = displayMode == TSG_Display_Modes.TSG_Voltage;
                Status.IsPositionMode = displayMode == TSG_Display_Modes.TSG_Position;
                Status.IsForceMode = displayMode == TSG_Display_Modes.TSG_Force;

                UpdateStatus(null, tsgIO.DisplayMode);
            }
        }

        public bool SimulateDisplayMode()
        {
            // Mirrors the stored display mode and force calibration into the status and
            // ForceCalibration without writing the settings back.
            var output = GenericStrainGauge.RetrieveData<StrainGaugeTPZIO>(DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS, DeviceAddress);

            if (output != null)
            {
                Status.IsVoltageMode = output.Value.DisplayMode == TSG_Display_Modes.TSG_Voltage;
                Status.IsPositionMode = output.Value.DisplayMode == TSG_Display_Modes.TSG_Position;
                Status.IsForceMode = output.Value.DisplayMode == TSG_Display_Modes.TSG_Force;
                ForceCalibration = output.Value.ForceCalib;

                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Set Display Mode: " + output.Value.DisplayMode);
                UpdateStatus(null, output.Value.DisplayMode);
            }

            // Returns true even when no IO settings are stored and nothing changed.
            return true;
        }

        /// <summary>
        /// Ignores cmd. It moves the output target back to 0 with limits 0x00A3 and 0x04 and
        /// reports the channel as zeroed at once, leaving IsZeroing clear.
        /// </summary>
        public bool SetZero(DeviceConstants.Commands cmd)
        {
            _outputSimulator.SetTargetOutput(0);
            _outputSimulator.SetTargetLimits(0x00A3, 0x04);
            Status.IsZeroing = false;
            Status.IsZeroed = true;
            UpdateStatus(_outputSimulator.CurrentSimulationData, null);

            return true;
        }

        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // The base result is discarded; only the payload length decides the return value.
            base.EnableChannel(cmd, destination, bytes);
            if (bytes.Length == 2)
            {
                // Only a second byte of exactly 1 enables; any other value disables. A payload of
                // any other length changes nothing here and returns false.
                SetChannelEnabled(bytes[1] == 1);
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        public void SetChannelEnabled(bool enabled)
        {
            Status.ChannelEnabled = enabled;
            UpdateStatus(null, null);
        }

        protected override void OnUpdateTimer()
        {
            // Each timer tick sends a status update response carrying the short value 1.
            GenericStrainGauge.SendResponse(DeviceConstants.Getters.PZ_GET_STATUSUPDATE, DeviceAddress, (short)1);
        }

        public void SetTargetOutput(short targetOutput)
        {
            _outputSimulator.SetTargetOutput(targetOutput);
        }

        public void SetTargetLimits(short targetRange, short targetNoise)
        {
            _outputSimulator.SetTargetLimits(targetRange, targetNoise);
        }

        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            // Logs the request and returns false without storing anything.
            return false;
        }

        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.DeviceMessage, "StrainGauge Status Ack received", Cmd(cmd));
            return true;
        }

        #endregion Message handling

        #endregion Methods

        #region Nested types, enums, delegates

        /// <summary>
        /// displayode is null for updates that are not a display mode change, and data is null
        /// except after SetZero.
        /// </summary>
        public delegate void StatusUpdatedDelegate(StrainGaugeStatus status, OutputSimulator.SimulationData data, TSG_Display_Modes? displayode);

        #endregion Nested types, enums, delegates
    }
}
