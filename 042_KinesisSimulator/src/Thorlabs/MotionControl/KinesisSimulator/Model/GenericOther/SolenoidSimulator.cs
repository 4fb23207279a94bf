/*
 * Simulates a solenoid channel that is switched between inactive and active states. While active,
 * it opens and closes according to an operating mode and stored cycle parameters. State changes
 * arrive through the MOT_GET_SOL_STATE store entry: StateChanged reads it back and calls SetActive
 * or SetInactive. SetActive reads the operating mode and cycle parameters from the store and
 * starts a chain of one-shot System.Threading.Timer phases. Each phase toggles the open flag on
 * the shared SolenoidStatus and republishes it to the device store and the StatusUpdated event.
 * Timer callbacks and public calls share _status, _currentState, _operatingMode, _cycleCount and
 * _simulationTimer, and only PopulateStatusStruct takes LockObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class SolenoidSimulator : SimulatorBase
    {
        #region Event Delegates
        /// <summary>
        /// Subscribers receive a copy of the status built from its Status word, so they cannot
        /// change the simulator's own instance.
        /// </summary>
        public delegate void StatusUpdatedDelegate(SolenoidStatus status);
        #endregion

        #region Events
        public event StatusUpdatedDelegate StatusUpdated;
        #endregion

        #region Backing Fields
        /// <summary>
        /// Each phase creates a new timer with period 0, which fires once. The on/off cycle is
        /// therefore a chain of single-shot timers rather than one periodic timer.
        /// </summary>
        private Timer _simulationTimer;

        private readonly SolenoidStatus _status;

        /// <summary>
        /// Three 32-bit ints with Pack=1. This layout is what is stored and read back under
        /// MOT_GET_SOL_CYCLEPARAMS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CycleParams
        {
            public int OnTime;
            public int OffTime;
            public int CycleCount;
        }

        private CycleParams _cycleParams;

        /// <summary>
        /// Counts completed on-phases in Auto and Triggered modes, and is reset to zero by each
        /// StartSimulation.
        /// </summary>
        private int _cycleCount;

        /// <summary>
        /// Every timer due time is the stored time divided by this value, using integer division.
        /// The constructor seeds the times as divisor×1000, so the default phase lasts 1000
        /// whatever the divisor is. For example, a divisor of 4 gives OnTime 4000, and 4000/4 is
        /// 1000.
        /// </summary>
        private readonly int _cycleTimeDivisor;
        #endregion

        #region Protected Properties

        protected SolenoidDevice Device {
            get {
                return this.GenericDevice as SolenoidDevice;
            }
        }

        protected object LockObject { get; } = new object();

        #endregion

        #region Constructor
        public SolenoidSimulator(long deviceID, int deviceType, byte deviceAddress, SolenoidDevice genericMotor, int cycleTimeDivisor = 4)
            : base(deviceID, deviceType, deviceAddress, genericMotor)
        {
            this._cycleTimeDivisor = cycleTimeDivisor;
            this._status = new SolenoidStatus();
            // The defaults are 20 cycles with equal on and off times. InitializeSimulation writes
            // these to the store, and StartSimulation later reads them back.
            this._cycleParams = new CycleParams { CycleCount = 20, OnTime = this._cycleTimeDivisor * 1000, OffTime = this._cycleTimeDivisor * 1000 };
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Disposing the timer first stops any pending phase callback before the base tears down.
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

        #region Public Properties
        /// <summary>
        /// Set only by SetTrigger and cleared by StopSimulation.
        /// </summary>
        public bool IsTriggered { get; private set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// These byte values are what is written to and compared against the MOT_GET_SOL_STATE
        /// entry.
        /// </summary>
        public enum SolActiveModes : byte
        {
            Active = 0x01,
            Inactive = 0x02
        }

        /// <summary>
        /// These byte values are the stored MOT_GET_SOL_OPERATINGMODE values. Casting an unlisted
        /// byte yields a value that TriggerSimulation ignores.
        /// </summary>
        public enum SolOperatingMode : byte
        {
            Manual = 0x01,
            Single = 0x02,
            Auto = 0x03,
            Triggered = 0x04
        }

        private SolActiveModes _currentState = SolActiveModes.Inactive;
        /// <summary>
        /// This field changes only in StartSimulation. SetOperatingMode writes just the store, so a
        /// new mode takes effect at the next activation.
        /// </summary>
        private SolOperatingMode _operatingMode = SolOperatingMode.Manual;

        public bool IsEnabled {
            get {
                return this._currentState == SolActiveModes.Active;
            }
        }

        /// <summary>
        /// A trigger is accepted only when the solenoid is active and was started in Triggered
        /// mode.
        /// </summary>
        public bool CanTrigger {
            get {
                return this._currentState == SolActiveModes.Active && this._operatingMode == SolOperatingMode.Triggered;
            }
        }


        /// <summary>
        /// Seeds the channel, digital output and solenoid getters with initial values, starting
        /// inactive in Manual mode with the constructor's cycle parameters. It then publishes the
        /// initial status.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID, string actuator)
        {
            this.Device.UpdateData(DeviceConstants.Getters.MOD_GET_CHANENABLESTATE, this.DeviceAddress, (byte)1, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOD_GET_DIGOUTPUTS, this.DeviceAddress, (ushort)0, true);

            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_STATE, this.DeviceAddress, (byte)SolActiveModes.Inactive, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_OPERATINGMODE, this.DeviceAddress, (byte)SolOperatingMode.Manual, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_INTERLOCKMODE, this.DeviceAddress, (byte)1, true);
            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_CYCLEPARAMS, this.DeviceAddress, _cycleParams, true);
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

        public void ShutDown()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Forces the channel-enabled and key-enabled bits on every time it packs, so those flags
        /// always publish as set. Position and encoder count are always zero.
        /// </summary>
        private void PopulateStatusStruct(out FixedSolenoidStatus status)
        {
            lock (this.LockObject)
            {
                this._status.ChannelEnabled = true;
                this._status.IsKeyEnabled = true;
                
                status.Position = 0;
                status.EncoderCount = 0;

                status.Status = this._status?.Status ?? 0;
            }
        }

        /// <summary>
        /// Raises StatusUpdated before writing the store, and writes the packed status to both the
        /// status-update and status-bits getters.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            FixedSolenoidStatus outStatus;
            this.PopulateStatusStruct(out outStatus);

            this.StatusUpdated?.Invoke(new SolenoidStatus(this._status));

            Device.UpdateData(DeviceConstants.Getters.MOT_GET_STATUSUPDATE, DeviceAddress, outStatus, initialUpdate);
            Device.UpdateData(DeviceConstants.Getters.MOT_GET_STATUSBITS, DeviceAddress, outStatus.Status, initialUpdate);

            return DeviceConstants.Getters.MOT_GET_STATUSUPDATE;
        }

        protected virtual DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.MOT_GET_STATUSUPDATE;
        }

        protected override void OnUpdateTimer()
        {
            this.Device.SendResponse(this.GetUpdateStatusGetter(), this.DeviceAddress, 1);
        }

        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(this.DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }

        /// <summary>
        /// Logs simulator and solenoid exceptions separately and any other exception as unknown.
        /// Callers of the public setters therefore never see an exception.
        /// </summary>
        private void InvokeFunction(Action motorFunction)
        {
            try
            {
                motorFunction.Invoke();
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Simulator Error", ex.Message, null, null);
            }
            catch (SolenoidSimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Motor Simulator Error", ex.Message, null, null);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(this.DeviceIDStr, "Unknown Simulator Error", ex, null, null);
            }
        }

        /// <summary>
        /// Applies the stored state. SetActive and SetInactive do nothing when the state already
        /// matches, and any stored value other than Active or Inactive is ignored. Always returns
        /// true.
        /// </summary>
        public bool StateChanged()
        {
            var res = (SolActiveModes?)this.Device.RetrieveData<byte>(DeviceConstants.Getters.MOT_GET_SOL_STATE, this.DeviceAddress);
            if (res != null)
            {
                if (res == SolActiveModes.Inactive)
                    this.SetInactive();
                if (res == SolActiveModes.Active)
                    this.SetActive();
            }
            return true;
        }

        public void SetOperatingMode(SolOperatingMode operatingMode)
        {
            // Only the store changes here. The running simulation keeps the mode captured by
            // StartSimulation.
            this.InvokeFunction(() => this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_OPERATINGMODE, this.DeviceAddress, (byte)operatingMode, false));
        }

        public void SetActiveState(SolActiveModes state)
        {
            this.InvokeFunction(() =>
            {
                // The state is written to the store first, and StateChanged then applies it, so
                // the store stays the source of truth for the active state.
                this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_STATE, this.DeviceAddress, (byte)state, false);
                this.StateChanged();
            });
        }

        public void ToggleActiveState()
        {
            this.InvokeFunction(() =>
            {
                // Toggles from the current field value. The following StateChanged reads back what
                // was written: activating writes Active only when the operating mode could be
                // retrieved. Otherwise the store still says Inactive, and StateChanged stops the
                // simulation again.
                if (this._currentState == SolActiveModes.Active)
                    this.SetInactive();
                else
                    this.SetActive();

                this.StateChanged();
            });
        }

        public void SetTrigger(bool triggerState)
        {
            this.InvokeFunction(() =>
            {
                // Only an actual change of trigger level on an active solenoid in Triggered mode does
                // anything; repeated levels, other modes and an inactive solenoid are ignored.
                if (this.IsTriggered != triggerState && this.CanTrigger)
                {
                    this.IsTriggered = triggerState;
                    this.TriggerSimulation();
                    this.UpdateStatus(false);
                }
            });
        }

        /// <summary>
        /// The timer is disposed first so that no further phase is scheduled. The solenoid is then
        /// closed, marked inactive in both field and store, has its trigger cleared, and is
        /// published.
        /// </summary>
        private void StopSimulation()
        {
            this.DisposeTimer();
            this._status.IsOpen = false;
            this._currentState = SolActiveModes.Inactive;
            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_STATE, this.DeviceAddress, (byte)this._currentState, false);
            this.IsTriggered = false;
            this.UpdateStatus(false);
        }

        /// <summary>
        /// Manual opens and stays open with no timer. Single, Auto and Triggered with the trigger
        /// high open the solenoid and schedule the end of the on-phase, state 1, after
        /// OnTime/divisor. Triggered with the trigger low cancels the timer and closes. Any other
        /// mode returns without change.
        /// </summary>
        private void TriggerSimulation()
        {
            switch (this._operatingMode)
            {
                case SolOperatingMode.Manual:
                    this._status.IsOpen = true;
                    break;
                case SolOperatingMode.Single:
                    this._status.IsOpen = true;
                    this._simulationTimer = new Timer(this.SimulationTimerCallback, 1, this._cycleParams.OnTime / this._cycleTimeDivisor, 0);
                    break;
                case SolOperatingMode.Auto:
                    this._status.IsOpen = true;
                    this._simulationTimer = new Timer(this.SimulationTimerCallback, 1, this._cycleParams.OnTime / this._cycleTimeDivisor, 0);
                    break;
                case SolOperatingMode.Triggered:
                    if (this.IsTriggered)
                    {
                        this._status.IsOpen = true;
                        this._simulationTimer = new Timer(this.SimulationTimerCallback, 1, this._cycleParams.OnTime / this._cycleTimeDivisor, 0);
                    }
                    else
                    {
                        this.DisposeTimer();
                        this._status.IsOpen = false;
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Captures the mode and resets the cycle count, then loads the cycle parameters from the
        /// store. If that read yields nothing, the previous values are kept. Activation is written
        /// to the store before the first phase starts.
        /// </summary>
        private void StartSimulation(SolOperatingMode mode)
        {
            this._operatingMode = mode;
            this._currentState = SolActiveModes.Active;
            this._cycleCount = 0;

            var cycleParams = this.Device.RetrieveData<CycleParams>(DeviceConstants.Getters.MOT_GET_SOL_CYCLEPARAMS, this.DeviceAddress);
            if (cycleParams != null)
                this._cycleParams = (CycleParams)cycleParams;

            this.Device.UpdateData(DeviceConstants.Getters.MOT_GET_SOL_STATE, this.DeviceAddress, (byte)this._currentState, false);

            this.TriggerSimulation();
            this.UpdateStatus(false);
        }

        private void DisposeTimer()
        {
            if (this._simulationTimer != null)
            {
                this._simulationTimer.Dispose();
                this._simulationTimer = null;
            }
        }

        /// <summary>
        /// State 1 marks the end of an on-phase and state 2 the end of an off-phase. Manual and
        /// Single stop after the first phase. Auto and Triggered count each completed on-phase and
        /// stop when the count reaches CycleCount. With 20 cycles, that gives 20 open phases and 19
        /// off phases, and a CycleCount of 0 or less stops after the first.
        /// </summary>
        private void SimulationTimerCallback(object state)
        {
            if ((int)state == 1)
                switch (this._operatingMode)
                {
                    case SolOperatingMode.Manual:
                    case SolOperatingMode.Single:
                        this.StopSimulation();
                        return;
                    case SolOperatingMode.Auto:
                    case SolOperatingMode.Triggered:
                        if (++this._cycleCount >= this._cycleParams.CycleCount)
                        {
                            this.StopSimulation();
                            return;
                        }
                        this._status.IsOpen = false;
                        this.UpdateStatus(false);
                        this._simulationTimer = new Timer(SimulationTimerCallback, 2, _cycleParams.OffTime / this._cycleTimeDivisor, 0);
                        break;
                }
            else
            {
                switch (this._operatingMode)
                {
                    case SolOperatingMode.Manual:
                    case SolOperatingMode.Single:
                        this.StopSimulation();
                        break;
                    case SolOperatingMode.Auto:
                    case SolOperatingMode.Triggered:
                        this._status.IsOpen = true;
                        this.UpdateStatus(false);
                        this._simulationTimer = new Timer(SimulationTimerCallback, 1, _cycleParams.OnTime / this._cycleTimeDivisor, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing if the solenoid is already active. If the stored operating mode cannot be
        /// retrieved, the state is left Active with no simulation started and nothing written to
        /// the store.
        /// </summary>
        private void SetActive()
        {
            if (this._currentState == SolActiveModes.Active)
                return;

            this._currentState = SolActiveModes.Active;

            var stateMode = (SolOperatingMode?)this.Device.RetrieveData<byte>(DeviceConstants.Getters.MOT_GET_SOL_OPERATINGMODE, this.DeviceAddress);
            if (stateMode != null)
                this.StartSimulation((SolOperatingMode)stateMode);
        }

        /// <summary>
        /// Does nothing if the solenoid is already inactive; otherwise StopSimulation closes it and
        /// writes Inactive to the store.
        /// </summary>
        private void SetInactive()
        {
            if (this._currentState == SolActiveModes.Inactive)
                return;

            this.StopSimulation();
        }
        #endregion
    }
}
