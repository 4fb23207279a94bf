/*
 * Simulates a two-position filter flipper that moves between position 1 and position 2. A jog
 * command chooses a target, and when the target differs from the current position, the status
 * shows position 0 (in transit) until a one-shot timer fires after the stored transit time and
 * sets the target. UpdateStatus works out the limit, motion and homed flags from the position,
 * raises StatusUpdated and writes the status bits to the device. Errors during jog handling are
 * logged and returned as false instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// Prefixes every message with a fixed tag. InvokeFunction logs this exception under its own
    /// category.
    /// </summary>
    [Serializable]
    public class FilterFlipperSimulatorException : Exception
    {
        public FilterFlipperSimulatorException(string message)
            : base("FilterFlipper Exception: " + message)
        { }
    }

    public class FilterFlipperSimulator : SimulatorBase
    {
        #region Event Delegates
        public delegate void StatusUpdatedDelegate(FilterFlipperStatus status);
        #endregion

        #region Events
        public event StatusUpdatedDelegate StatusUpdated;
        #endregion

        #region Backing Fields
        /// <summary>
        /// Holds 1 or 2 once a jog has set it. UpdateStatus reads it while the position is 0 to
        /// choose the direction flags, and the timer callback copies it into the position.
        /// </summary>
        private int _targetPosition;

        /// <summary>
        /// Is non-null only while a move is in transit. MoveJog uses this to reject a second jog.
        /// </summary>
        private Timer _simulationTimer;

        private FilterFlipperStatus _status;

        /// <summary>
        /// Uses a packed sequential layout. It is stored on the device under MOT_GET_MFF_OPERPARAMS
        /// and read back by MoveJog, which uses TransitTime as the timer delay in milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct OperationParams
        {
            public int TransitTime;

            public int TransitTimeADC;

            public short DigIO1OperMode;

            public short DigIO1SigMode;

            public int DigIO1PulseWidth;

            public short DigIO2OperMode;

            public short DigIO2SigMode;

            public int DigIO2PulseWidth;

            public long Unused;

            /// <summary>
            /// Only TransitTime comes from the argument. All other fields get fixed defaults.
            /// </summary>
            public OperationParams(int transitTime)
            {
                this.TransitTime = transitTime;
                this.TransitTimeADC = 508;
                this.DigIO1OperMode = 1;
                this.DigIO1SigMode = 1;
                this.DigIO1PulseWidth = 200;
                this.DigIO2OperMode = 1;
                this.DigIO2SigMode = 1;
                this.DigIO2PulseWidth = 200;
                this.Unused = 0;
            }
        }

        private OperationParams Options { get; set; }

        private readonly object _lockObject = new object();
        #endregion

        #region Protected Properties
        protected object LockObject {
            get {
                return this._lockObject;
            }
        }
        protected FilterFlipper Device {
            get {
                return this.GenericDevice as FilterFlipper;
            }
        }
        #endregion

        #region Constructor
        public FilterFlipperSimulator(long deviceID, int deviceType, byte deviceAddress, FilterFlipper genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor)
        {
            this._status = new FilterFlipperStatus();
            // A transit time of 500 means a jog reaches its target 500 ms after it starts.
            this.Options = new OperationParams(500);
        }
        #endregion

        #region Destructor

        /// <summary>
        /// The Disposed guard means the timer is released and base disposal runs only on the first
        /// call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.Disposed)
            {
                this.DisposeTimer();

                base.Dispose(disposing);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Stores the operating parameters on the device before any jog. MoveJog reads them back
        /// and throws if they are unavailable. The final UpdateStatus(true) enables the channel and
        /// parks the flipper at position 1.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID, string actuator)
        {
            this.Device.UpdateData(DeviceConstants.Getters.MOD_GET_CHANENABLESTATE, this.DeviceAddress, (byte)1, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOD_GET_DIGOUTPUTS, this.DeviceAddress, (ushort)0, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_MFF_OPERPARAMS, this.DeviceAddress, this.Options, true);
            this.UpdateStatus(true);
            return true;
        }

        public override void UnitializeSimulation()
        {
            this.Dispose();
        }

        public override void InitializeSimulator()
        {
            this.UpdateStatus(true);
        }

        /// <summary>
        /// Clearing the field lets the "Already in motion" check in MoveJog pass again.
        /// </summary>
        private void DisposeTimer()
        {
            if (this._simulationTimer != null)
            {
                this._simulationTimer.Dispose();
                this._simulationTimer = null;
            }
        }

        public void ShutDown()
        {
            
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Position 1 sets the reverse limit and homed flags. Position 2 sets only the forward
        /// limit. Any other value is changed to 0 and treated as in transit, with the direction
        /// flags taken from _targetPosition. For example, with target 2 the forward moving and
        /// jogging flags become true. An initial update forces the channel enabled and the position
        /// to 1 before this logic runs.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            if (initialUpdate)
            {
                this._status.ChannelEnabled = true;
            }

            this._status.InMotionHoming = false;
            
            if (initialUpdate)
            {
                this._status.Position = 1;
            }
            switch (this._status.Position)
            {
                case 1:
                    this._status.ReverseHardwareLimit = true;
                    this._status.ForwardHardwareLimit = false;
                    this._status.InMotionMovingForward = this._status.InMotionJoggingForward = false;
                    this._status.InMotionMovingReverse = this._status.InMotionJoggingReverse = false;
                    this._status.InMotionHomed = true;
                    break;
                case 2:
                    this._status.ReverseHardwareLimit = false;
                    this._status.ForwardHardwareLimit = true;
                    this._status.InMotionMovingForward = this._status.InMotionJoggingForward = false;
                    this._status.InMotionMovingReverse = this._status.InMotionJoggingReverse = false;
                    this._status.InMotionHomed = false;
                    break;
                default:
                    this._status.Position = 0;
                    this._status.ReverseHardwareLimit = false;
                    this._status.ForwardHardwareLimit = false;
                    this._status.InMotionMovingForward = this._status.InMotionJoggingForward = this._targetPosition == 2;
                    this._status.InMotionMovingReverse = this._status.InMotionJoggingReverse = this._targetPosition == 1;
                    this._status.InMotionHomed = false;
                    break;
            }

            if (this.StatusUpdated != null)
                this.StatusUpdated(new FilterFlipperStatus(this._status));

            // The initialUpdate flag is passed through, so only initial updates are marked that
            // way on the device.
            Device.UpdateData(DeviceConstants.Getters.MOT_GET_STATUSBITS, DeviceAddress, this._status.Status, initialUpdate);
            
            return DeviceConstants.Getters.MOT_GET_STATUSBITS;
        }

        /// <summary>
        /// Virtual so that a subclass can change which getter the periodic update timer answers
        /// with.
        /// </summary>
        protected virtual DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.MOT_GET_STATUSBITS;
        }

        protected override void OnUpdateTimer()
        {
            this.Device.SendResponse(this.GetUpdateStatusGetter(), this.DeviceAddress, 1);
        }

        /// <summary>
        /// The base handler always runs first. A two-byte message enables the channel when its
        /// second byte is 1 and disables it otherwise. Any other length leaves the status unchanged
        /// and returns false.
        /// </summary>
        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            base.EnableChannel(cmd, destination, bytes);

            if (bytes.Length == 2)
            {
                this._status.ChannelEnabled = bytes[1] == 1;
                this.UpdateStatus(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only logs the request and always reports failure.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(this.DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }

        /// <summary>
        /// Returns true only if the action finishes without throwing. The specific exception types
        /// are caught before Exception, so each is logged under its own category.
        /// </summary>
        private bool InvokeFunction(Action motorFunction)
        {
            try
            {
                motorFunction.Invoke();
                return true;
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (FilterFlipperSimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Motor Simulator Error", ex.Message);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Unknown Simulator Error", ex);
            }
            return false;
        }

        /// <summary>
        /// Expects exactly two bytes. The byte at index 1 gives the direction.
        /// </summary>
        private void MoveJog(byte[] data)
        {
            if (this._simulationTimer != null)
                throw new SimulatorException("Already in motion");

            if (data == null || data.Length != 2)
                throw new SimulatorException("Invalid jog command");

            Utilities.DeserializeMsg<byte>(data);
            var operParams =
                this.Device.RetrieveData<OperationParams>(DeviceConstants.Getters.MOT_GET_MFF_OPERPARAMS, this.DeviceAddress);
            if (operParams == null)
                throw new SimulatorException("Jog parameters unavailable");

            if (data == null || data.Length != 2)
                throw new SimulatorException("direction parameters unavailable");

            // The direction byte is cast straight to TravelDirection.
            var direction = (TravelDirection)Utilities.DeserializeMsg<byte>(data, 1);

            // Forwards targets position 2 and any other direction targets 1.
            this._targetPosition = direction == TravelDirection.Forwards ? 2 : 1;

            // Example: at position 1 a forward jog targets 2, starts a 500 ms timer and shows
            // position 0 with the forward flags set. A jog toward the current position starts no
            // timer and only refreshes the status.
            if (this._targetPosition != this._status.Position)
            {
                // A period of 0 makes the timer fire once, after TransitTime.
                this._simulationTimer = new Timer(this.SimulationTimerCallback, 1, ((OperationParams) operParams).TransitTime, 0);
                this._status.Position = 0;
            }
            this.UpdateStatus(false);
        }

        /// <summary>
        /// Runs on a timer thread. Disposing first clears the in-motion guard before the final
        /// position is published.
        /// </summary>
        private void SimulationTimerCallback(object state)
        {
            this.DisposeTimer();
            this._status.Position = this._targetPosition;
            this.UpdateStatus(false);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Logs the command, then runs the jog through InvokeFunction so that errors become a false
        /// result.
        /// </summary>
        public virtual bool MoveJog(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(this.DeviceIDStr, "Move Jog Simulation received", Cmd(cmd));
            return this.InvokeFunction(() => this.MoveJog(data));
        }

        #endregion
    }
}
