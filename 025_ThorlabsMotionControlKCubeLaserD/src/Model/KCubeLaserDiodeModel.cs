namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.Model
{
    using System;
    using System.Threading;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.Joystick.Model.ActionManager;

    /// <summary>
    /// Class KCube Laser Diode Model
    /// </summary>
    public class KCubeLaserDiodeModel : GenericDeviceModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// Field LaserDiode
        /// </summary>
        private readonly KCubeLaserDiode _laserDiode;

        /// <summary>
        /// Repeat step when jogging
        /// </summary>
        private decimal _repeatJogStep;

        /// <summary>
        /// Fine Jog state variable for joystick
        /// </summary>
        private bool _fineJog;

        /// <summary>
        /// repeat jog command count to increase step speed
        /// </summary>
        private int _repeatJogCount;

        /// <summary>
        /// The current index in the repeat steps
        /// </summary>
        private int _repeatJogIndex;

        /// <summary>
        /// Timer used to manage jog repeat
        /// </summary>
        private Timer _repeatTimer;

        /// <summary>
        /// Direction to jog during a repeat command
        /// </summary>
        private LaserDiodeJogBySettings.LaserDiodeJogDirection _repeatDirection;

        /// <summary>
        /// The required position for the jog
        /// </summary>
        private decimal _nextJogPosition;

        /// <summary>
        /// The disposed flag
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Set while a timer callback runs. A tick that finds it set returns at once, so ticks that
        /// arrive during a slow device call are dropped rather than overlapping.
        /// </summary>
        private bool _busy;

        /// <summary>
        /// The mutex object
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// An array of steps repeat commands can use
        /// </summary>
        private readonly decimal[] _repeatSteps = { 0.01M, 0.02M, 0.05M, 0.1M, 0.2M, 1.0M };

        /// <summary>
        /// Store the jog step during repeat commands from the joystick.
        /// </summary>
        private decimal _storedJogStep = 0.1M;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeLaserDiodeModel"/> class.
        /// </summary>
        /// <param name="laserDiode">The laserDiode.</param>
        public KCubeLaserDiodeModel(KCubeLaserDiode laserDiode)
        {
            this._laserDiode = laserDiode;
        }

        #endregion Constructor

        #region IDisposable Members

        /// <summary>
        /// Only the repeat timer is released. The disposed flag makes later calls do nothing,
        /// whether they come from Dispose or the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (this._repeatTimer != null)
                {
                    this._repeatTimer.Dispose();
                }

                this.disposed = true;

                if (disposing)
                {
                    // Only on an explicit Dispose; after that the finalizer no longer runs.
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Dispose(true);
            }
        }

        /// <summary>
        /// Reached only when Dispose was never called.
        /// </summary>
        ~KCubeLaserDiodeModel()
        {
            this.Dispose(false);
        }

        #endregion IDisposable Members

        #region Public Events

        /// <summary>
        /// Raised after every jog, including from timer callbacks on thread-pool threads, so
        /// handlers may run off the UI thread. Event args are always null.
        /// </summary>
        public event EventHandler JogUpdate;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Enable/disable max. current adjust with POT
        /// </summary>
        public void EnableMaxCurrentAdjust(bool enableAdjust, bool enableDiode)
        {
            // DeviceExceptions here and in the wrappers below go to ReportDeviceExceptions rather
            // than to the caller.
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.EnableMaxCurrentAdjust(enableAdjust, enableDiode);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Sets the maximum current.
        /// </summary>
        /// <param name="maxCurrent">The maximum current.</param>
        public void SetMaxCurrent(short maxCurrent)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.SetMaxCurrent(maxCurrent);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Gets the maximum current.
        /// </summary>
        /// <returns>System.Int16.</returns>
        public short GetMaxCurrent()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetMaxCurrent();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                // After a device error the value is 0, which callers cannot tell from a real zero
                // reading. The other numeric getters below do the same.
                return 0;
            }
        }

        /// <summary>
        /// Sets the step size to be applied when jogging.
        /// </summary>
        /// <param name="stepSize">Size of the step.</param>
        public void SetJogStepSize(decimal stepSize)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.SetJogStepSize(stepSize);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Sets the laser set point.
        /// </summary>
        /// <param name="setPoint">The set point.  This will change depending on the set point mode.  (CC = %, APC = V) </param>
        public void SetLaserSetPoint(decimal setPoint)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.SetLaserSetPoint(setPoint);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Returns the device set point, the same value GetLaserSetPoint reads.
        /// </summary>
        public decimal GetLaserDeviceSetPower()
        {
            try
            {       
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetLaserSetPoint();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }

        /// <summary>
        /// Enables or disables TIA gain level adjust.
        /// </summary>
        /// <param name="enable">Enable: False = automatically</param>
        public void EnableTIAGainAdjust(bool enable)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.EnableTIAGainAdjust(enable);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Activates the automatic gain control method.
        /// </summary>
        /// <param name="startStop">Start or stop</param>
        public void FindTIAGain(bool startStop)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                this.Device.FindTIAGain(startStop);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Gets the laser set point.
        /// </summary>
        /// <returns>System.Decimal.</returns>
        public decimal GetLaserSetPoint()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetLaserSetPoint();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets the calibration factor.
        /// </summary>
        /// <returns>System.Decimal.</returns>
        public decimal GetWACalibFactor()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetWACalibFactor();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets the polarity mode.
        /// </summary>
        /// <returns>LaserDiodeStatus.PolarityModes.</returns>
        public LaserDiodeStatus.PolarityModes GetPolarity()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetLaserPolarity();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                // On a device error CommonAnode is returned as a default, indistinguishable from a
                // real common-anode reading.
                return LaserDiodeStatus.PolarityModes.CommonAnode;
            }
        }

        /// <summary>
        /// Gets the maximum power.
        /// </summary>
        /// <param name="factor">The factor.</param>
        /// <returns>System.Decimal.</returns>
        public decimal GetMaxPower(decimal factor)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetMaxPower(factor);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets the maximum set point.
        /// </summary>
        /// <returns>System.Decimal.</returns>
        public decimal GetMaxSetPoint()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return Device.GetMaxSetPoint();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }
       
        /// <summary>
        /// Gets the laser diode current.
        /// </summary>
        /// <returns>System.Decimal.</returns>
        public decimal GetLaserDiodeCurrent()
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                return this.Device.GetLaserDiodeCurrent();
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return 0;
            }
        }  

        /// <summary>
        /// Sets the device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="persist">if set to <c>true</c> the settings are persisted.</param>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                // Settings are written before the actors are updated from the same object. If
                // SetSettings throws, UpdateActors does not run.
                this.Device.SetSettings(deviceSettings, persist);
                this.Device.UpdateActors(deviceSettings);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Gets the laser diode configuration.
        /// </summary>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="startupSettingsMode">The startup settings mode.</param>
        /// <returns>LaserDiodeConfiguration.</returns>
        public LaserDiodeConfiguration GetLaserDiodeConfiguration(string deviceID, DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // This and the property getters below use VerifyDevice rather than
                // VerifyDeviceConnected. On a device error the result is null, or false for
                // IsSettingsKnown.
                this.VerifyDevice(this.GetCurrentMethod());
                return this.Device.GetLaserDiodeConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
                return null;
            }
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Gets the laserDiode settings.
        /// </summary>
        /// <value>The laserDiode settings.</value>
        public ThorlabsLaserDiodeSettings LaserDiodeDeviceSettings
        {
            get
            {
                try
                {
                    this.VerifyDevice(this.GetCurrentMethod());
                    return this.Device.LaserDiodeDeviceSettings;
                }
                catch (DeviceException ex)
                {
                    this.ReportDeviceExceptions(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public LaserDiodeStatus Status
        {
            get
            {
                try
                {
                    this.VerifyDevice(this.GetCurrentMethod());
                    return this.Device.Status;
                }
                catch (DeviceException ex)
                {
                    this.ReportDeviceExceptions(ex);
                    return null;
                }
                
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device settings are known.
        /// </summary>
        /// <value>True if device settings are known.</value>
        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    this.VerifyDevice(this.GetCurrentMethod());
                    return this.Device.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    this.ReportDeviceExceptions(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the base device object.  Used for API calls common to all devices.
        /// </summary>
        public override IGenericDeviceCLI BaseDevice { get { return this.Device; } }

        /// <summary>
        /// Gets the device object.  Used for API calls common to all devices.
        /// </summary>
        /// <value>The device object.</value>
        public ILaserDiode Device { get { return this._laserDiode; } }

        /// <summary>
        /// Gets the KCube LaserDiode object.  Used for API calls specific to the KCube LaserDiode.
        /// </summary>
        /// <value>The KCube LaserDiode object.</value>
        public KCubeLaserDiode LaserDiode { get { return this._laserDiode; } }

        /// <summary>
        /// Gets the typed generic core device controller.
        /// </summary>
        /// <value>The generic device controller.</value>
        public override IGenericCoreDeviceCLI Controller { get { return this._laserDiode; } }

        #endregion Properties

        #region SetDeviceInfo Functions

        /// <summary>
        /// Fetches the device information.
        /// </summary>
        public override void FetchDeviceInfo()
        {
            // A device info object of another type becomes null through the as-cast before the
            // serial number check.
            this.DeviceInfo = this.GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            this.VerifyDeviceInfoSerialNo(this.DeviceInfo);
        }

        /// <summary>
        /// Gets the device information.
        /// </summary>
        public SingleDeviceInfo DeviceInfo { get; private set; }

        #endregion

        #region Jog Functions

        /// <summary>
        /// Jogs the back.
        /// </summary>
        public void JogBack()
        {
            // Steps by the device's stored jog step. Unlike the wrappers above, device exceptions
            // are not caught here and reach the caller.
            this._laserDiode.Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse);
            if (this.JogUpdate != null)
            {
                this.JogUpdate(this, null);
            }
        }

        /// <summary>
        /// Jogs the forward.
        /// </summary>
        public void JogForward()
        {
            this._laserDiode.Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward);
            if (this.JogUpdate != null)
            {
                this.JogUpdate(this, null);
            }
        }

        /// <summary>
        /// Checks if is jogging.
        /// </summary>
        private bool IsJogging()
        {
            // A single timer serves both the held-button and the stick repeats, so either counts
            // as jogging.
            return this._repeatTimer != null;
        }

        /// <summary>
        /// Starts the jogging either forward or back.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public bool StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection direction)
        {
            return this.StartJogging(direction, this.RepeatJoggingCallback);
        }

        /// <summary>
        /// Starts the jogging using the specified timer callback.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <param name="timerCallback">The timer callback.</param>
        private bool StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection direction, TimerCallback timerCallback)
        {
            // Only one repeat runs at a time. A second start returns false and leaves the first
            // running in its original direction.
            if (this._repeatTimer != null) return false;
            
            this._repeatDirection = direction;
            // Step and start value are read once. The set point is then tracked in
            // _nextJogPosition, so changes made elsewhere during the repeat are overwritten on the
            // next tick.
            this._repeatJogStep = this._laserDiode.GetJogStepSize();
            this._nextJogPosition = this._laserDiode.GetLaserSetPoint();

            this._repeatJogCount = 0;
            this._repeatJogIndex = 0;

            // First tick after 500 ms, then every 200 ms. Holding for 2 s gives ticks at 500, 700,
            // ... 1900 ms, eight in all. Neither callback reads the state argument.
            this._repeatTimer = new Timer(timerCallback, this._repeatJogStep, 500, 200);

            return true;
        }

        /// <summary>
        /// Stops the jogging.
        /// </summary>
        public bool StopJogging()
        {
            if (this._repeatTimer == null) return true;

            // Timer.Dispose does not wait for a callback already running, so one last tick can
            // still apply after this returns.
            this._repeatTimer.Dispose();
            this._repeatTimer = null;
            return true;
        }

        /// <summary>
        /// Repeats the jogging callback.
        /// </summary>
        /// <param name="state">The state.</param>
        private void RepeatJoggingCallback(object state)
        {
            if (this._busy) return;

            this._busy = true;

            try
            {
            // Forward from 10.00 with step 0.01 sends 10.01, 10.02, 10.03 on successive ticks;
            // reverse subtracts the same step.
            this._nextJogPosition += (this._repeatDirection == LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward) ? this._repeatJogStep : -this._repeatJogStep;
            this._laserDiode.SetLaserSetPoint(this._nextJogPosition);
            
            if (this.JogUpdate != null)
            {
                this.JogUpdate(this, null);
            }

            // True on ticks 9, 19, 29 and so on. With a 200 ms period the first escalation comes
            // 2.1 s after the press (500 + 8 × 200 ms).
            if ((++this._repeatJogCount % 10) == 9)
            {
                // Moves the index past every ladder entry not above the current step and stops at
                // the first larger one or at the last entry. From 0.01 the step becomes 0.02, then
                // 0.05, 0.1, 0.2 and 1.0, where it stays.
                while (this._repeatJogIndex < this._repeatSteps.Length - 1)
                {
                    if (this._repeatJogStep >= this._repeatSteps[this._repeatJogIndex])
                    {
                        this._repeatJogIndex++;
                    }
                    else
                    {
                        break;
                    }
                }

                this._repeatJogStep = this._repeatSteps[this._repeatJogIndex];
            }
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
            finally
            {
                this._busy = false;
            }
        }

        /// <summary>
        /// Repeat callback for the stick. The step is re-read under the lock on every tick, so
        /// changing the deflection alters the step without restarting the timer.
        /// </summary>
        private void StoredRepeatJoggingCallback(object state)
        {
            if (this._busy) return;

            this._busy = true;

            try
            {
                this.VerifyDeviceConnected(this.GetCurrentMethod());
                decimal tempJogStep;

                lock (this._lockObject)
                {
                    // Fine jog divides the step by ten: a stored 0.1 is sent as 0.01.
                    tempJogStep = this._fineJog ? this._storedJogStep / 10 : this._storedJogStep; //fineJog needs send values x10 smaller
                }
                
                this.Device.Jog(tempJogStep, this._repeatDirection);
                if (this.JogUpdate != null)
                {
                    this.JogUpdate(this, null);
                }
            }
            catch (DeviceException ex)
            {
                this.ReportDeviceExceptions(ex);
            }
            finally
            {
                // Cleared even after a device error so later ticks still run.
                this._busy = false;
            }
        }

        #endregion Jog Functions

        #region HID Handlers

        private bool SetLaserState(bool on)
        {
            if (on)
            {
                this.Device.SetOn();
            }
            else
            {
                this.Device.SetOff();
            }

            return true;
        }

        /// <summary>
        /// True selects constant power, false constant current. Like SetLaserState, it returns true
        /// whenever the device call returns.
        /// </summary>
        private bool SetLaserMode(bool closedLoop)
        {
            if (closedLoop)
            {
                this.Device.SetConstP();
            }
            else
            {
                this.Device.SetConstI();
            }

            return true;
        }

        private bool JogForwardEx()
        {
            this.JogForward();
            return true;
        }

        private bool JogBackwardEx()
        {
            this.JogBack();
            return true;
        }

        private bool JogByValue(decimal value)
        {
            // Zero deflection stops any repeat, including one started by a held button, because
            // both share one timer.
            if (value == 0)
            {
                return this.StopJogging();
            }

            lock (this._lockObject)
            {
                // Deflection maps to a step by mode: 50 gives 0.1 in constant power and 1.0 in
                // constant current. The sign only sets the direction.
                this._storedJogStep = this.Status.ConstP ? Math.Abs(value * 0.2M / 100.0M) : Math.Abs(value * 2.0M / 100.0M);
            }

            // If a repeat is already running only the step changes. The direction stays as first
            // set until the stick returns to zero.
            return this.IsJogging() || this.StartJogging((value > 0) ? LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward : LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse, this.StoredRepeatJoggingCallback);
        }

        /// <summary>
        /// Sets the joystick jog step to fine.
        /// </summary>
        /// <param name="fineJog">if set to <c>true</c> then fine <c>false</c> normal.</param>
        private bool SetFineJog(bool fineJog)
        {
            // Affects only the stick repeat; held-button and fire jogs ignore it.
            this._fineJog = fineJog;
            return true;
        }

        /// <summary>
        /// Populates the HID inputs.
        /// </summary>
        /// <param name="deviceID">The device unique identifier.</param>
        public override void PopulateHidInputs(string deviceID)
        {
            // Base mappings are added first, then the device-specific ones.
            base.PopulateHidInputs(deviceID);

            HidActionManager actions = HidActionManager.Instance();
            actions.AddAction(new FireAction(deviceID, "Set Laser On", () => SetLaserState(true)), "Fire 4");
            actions.AddAction(new FireAction(deviceID, "Set Laser Off", () => SetLaserState(false)), "Fire 5");

            actions.AddAction(new FireAction(deviceID, "Set Const P", () => SetLaserMode(true)), "Fire 6");
            actions.AddAction(new FireAction(deviceID, "Set Const I", () => SetLaserMode(false)), "Fire 7");

            //jog forwards by the set step
            actions.AddAction(new FireAction(deviceID, "Jog (forward)", this.JogForwardEx), "Fire 2");

            //jog backwards by the set step
            actions.AddAction(new FireAction(deviceID, "Jog (reverse)", this.JogBackwardEx), "Fire 3");

            //Hold down the button to increase the output
            actions.AddAction(new PressAction(deviceID, "Increase Output", () => StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward, RepeatJoggingCallback), this.StopJogging), "Hold Button 1");

            //Hold down the button to decrease the output
            actions.AddAction(new PressAction(deviceID, "Decrease Output", () => StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse, RepeatJoggingCallback), this.StopJogging), "Hold Button 2");

            //Incrementally jog the output by an amount proportional to the stick position when deflected
            actions.AddAction(new ValueAction<decimal>(deviceID, "Jog Value", JogByValue), "Delta X");

            //Hold down the button to enable finer steps when combined with the stick jog
            actions.AddAction(new PressAction(deviceID, "Fine Jog", () => SetFineJog(true), () => SetFineJog(false)), "Hold Button 3");
        }

        #endregion HID Handlers
    }
}
