/*
 * Simulates a position readout encoder. It keeps a status object, stores position, display and
 * status values in the owning device's data store, and reports each change both to listeners and
 * to that store. The constructor builds default display parameters and reads the display units
 * back from the store to choose metric or inch. InitializeSimulation then writes the initial
 * outputs, pulses-per-unit, display parameters and status. Position changes go through
 * SimulateOutputPosition or SimulateZero, which update the store and the status together and then
 * log the stored value.
 */
using System;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    [Serializable]
    public class PositionReadoutEncoderSimulatorException : Exception
    {
        #region Constructors

        public PositionReadoutEncoderSimulatorException(string message) : base("PositionReadoutEncoder Exception: " + message)
        {
        }

        #endregion Constructors
    }


    public class PositionReadoutEncoderSimulator : SimulatorBase
    {
        #region Fields

        private readonly object _lockObject = new object();
        private bool _isMetricDisplayUnit;

        private Timer _simulationTimer;

        private PositionReadoutEncoderStatus _status;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// DisplayParams is built here but is written to the store only in InitializeSimulation.
        /// The metric flag comes from whatever display parameters the store already holds, and
        /// defaults to metric when it holds none.
        /// </summary>
        public PositionReadoutEncoderSimulator(long deviceID, int deviceType, byte deviceAddress, PositionReadoutEncoder genericPositionReadoutEncoder) : base(deviceID, deviceType, deviceAddress, genericPositionReadoutEncoder)
        {
            _status = new PositionReadoutEncoderStatus();
            DisplayParams = new DisplayParameters{DisplayBacklight = DisplayBacklight.ENC_On,
                                DirectionalSense = DirectionalSense.ENC_DirNormal,
                                DisplayOrientation = DisplayOrientation.ENC_OriNormal,
                                DisplayUnits = DisplayUnits.ENC_MM};
            _isMetricDisplayUnit = GetDisplayParameters();
        }

        #endregion Constructors

        #region Delegates

        public delegate void StatusUpdatedDelegate(PositionReadoutEncoderStatus status);

        #endregion Delegates

        #region Events

        public event StatusUpdatedDelegate StatusUpdated;

        #endregion Events

        #region Properties

        protected PositionReadoutEncoder Device => GenericDevice as PositionReadoutEncoder;

        protected object LockObject => _lockObject;

        #endregion Properties

        #region Methods

        /// <summary>
        /// The Disposed guard means a second call neither disposes the timer again nor reaches the
        /// base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                DisposeTimer();
                base.Dispose(disposing);
            }
        }

        public virtual bool InitializeSimulation(long deviceID, string actuator)
        {
            Device.UpdateData(DeviceConstants.Getters.ENC_GET_DIGOUTPUTS, DeviceAddress, (byte)0x01, true);
            Device.UpdateData(DeviceConstants.Getters.ENC_GET_PPU, DeviceAddress, (ushort)(0x00), true);
            Device.UpdateData(DeviceConstants.Getters.ENC_SET_DISPLAY_PARAMS, DeviceAddress, DisplayParams, true);
            // Runs after the other values are stored, so the status entry is written with
            // initialUpdate true and ChannelEnabled is forced on.
            UpdateStatus(true);

            return true;
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }

        public override void InitializeSimulator()
        {
            UpdateStatus(true);
        }

        private void DisposeTimer()
        {
            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }
        }

        public virtual void ShutDown()
        {
        }

        /// <summary>
        /// Listeners get a fresh copy built by the copy constructor, so they cannot change _status.
        /// The store then receives only the position under the status-update getter, and that
        /// getter's id is also returned.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            if (initialUpdate)
            {
                _status.ChannelEnabled = true;
            }
            // Pass the status change back to the view
            if (StatusUpdated != null)
            {
                StatusUpdated(new PositionReadoutEncoderStatus(_status));
            }

            Device.UpdateData(DeviceConstants.Getters.ENC_GET_STATUSUPDATE, DeviceAddress, _status.Position, initialUpdate);
            return DeviceConstants.Getters.ENC_GET_STATUSUPDATE;
        }

        protected DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.ENC_GET_STATUSUPDATE;
        }

        protected override void OnUpdateTimer()
        {
            Device.SendResponse(GetUpdateStatusGetter(), DeviceAddress, 1);
        }

        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // The base handler runs even when the length check then fails and false is returned.
            // With exactly two bytes, a second byte of 1 enables the channel and any other value
            // disables it; for example, {0x01, 0x02} disables.
            base.EnableChannel(cmd, destination, bytes);
            // Validate the message length
            if (bytes.Length == 2)
            {
                _status.ChannelEnabled = (bytes[1] == 1);
                UpdateStatus(false);

                return true;
            }
            return false;
        }

        public bool SimulateOutputPosition(decimal position)
        {
            // Scales to tenths, truncates toward zero on the cast to int, then multiplies by
            // 100000. For example, 1.234 becomes 12.34, then 12, then 1200000, and -0.15 becomes
            // -100000.
            decimal position1 = position * 10;
            int value = 0; 
            if (_isMetricDisplayUnit)
            {
                value = ((int)position1 * 100000);
            }
            else
            {
                value = ((int)position1 * 100000);
            }
            
            // The raw value is stored first. Then _status is updated and UpdateStatus writes it
            // again with initialUpdate false and notifies listeners. The final call reads back and
            // logs the stored value.
            Device.UpdateData(DeviceConstants.Getters.ENC_GET_STATUSUPDATE, DeviceAddress, value, true);
            _status.Position = value;
            UpdateStatus(false);
            return SimulateOutputPosition();
        }
        public bool SimulateOutputPosition()
        {
            // Logs only when the store has an int under the status-update getter. With nothing
            // stored it just returns true.
            int? pos= Device.RetrieveData<int>(DeviceConstants.Getters.ENC_GET_STATUSUPDATE, DeviceAddress);
            if (pos.HasValue)
            {
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Set Output Position: " + pos.Value.ToString());
            }            
            return true;
        }

        public virtual bool SimulateZero()
        {
            Device.UpdateData(DeviceConstants.Getters.ENC_GET_STATUSUPDATE, DeviceAddress, 0, true);
            _status.Position = 0;
            UpdateStatus(false);
            SimulateOutputPosition(0.0M);
            return true;
        }

        public virtual bool SimulateCalibration()
        {
            // Blocks the calling thread for two seconds before the calibration reply is sent.
            Thread.Sleep(2000); // Simulate the delay in calibration
                                // Send the response
            Device.SendResponse(DeviceConstants.Getters.ENC_GET_CALIBRATION_PARAMS, DeviceAddress, 1);
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Calibrate success");
            return true;
        }

        public virtual bool SimulateDisplayMode()
        {
            // Re-reads the stored display units, so new display parameters must be stored before
            // this call for a unit change to take effect.
            _isMetricDisplayUnit = GetDisplayParameters();
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Display Mode Updated");
            return true;
        }

        #endregion Methods

        private DisplayParameters DisplayParams { get; set; }

        /// <summary>
        /// Returns false only for inch units. Millimetres, missing parameters and any other unit
        /// value all give true.
        /// </summary>
        private bool GetDisplayParameters()
        {
            DisplayParameters? parameters = Device.RetrieveData<DisplayParameters>(DeviceConstants.Getters.ENC_GET_DISPLAY_PARAMS, DeviceAddress);

            if (parameters.HasValue)
            {
                switch (parameters.Value.DisplayUnits)
                {
                    case DisplayUnits.ENC_MM:
                        return true;
                    case DisplayUnits.ENC_INCH:
                        return false;
                }
            }
            return true;
        }
        
    }
}
