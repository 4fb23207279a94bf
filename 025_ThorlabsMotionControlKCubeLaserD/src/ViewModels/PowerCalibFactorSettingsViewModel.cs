namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    using global::System;
    using global::System.Linq.Expressions;
    using global::System.Threading;
    using global::System.Windows.Input;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

    /// <summary>
    /// The power calibration factor settings view model.
    /// </summary>
    public class PowerCalibFactorSettingsViewModel : LaserSettingsViewModel
    {
        #region Fields

        /// <summary>
        /// The _power calibration factor view model
        /// </summary>
        private DecimalUpDownViewModel _powerCalibFactorViewModel;

        /// <summary>
        /// The _measured power
        /// </summary>
        private decimal _measuredPower;

        /// <summary>
        /// The _photo diode current
        /// </summary>
        private decimal _photoDiodeCurrent;

        /// <summary>
        /// The _calculated factor
        /// </summary>
        private decimal _calculatedFactor;

        /// <summary>
        /// The laser diode
        /// </summary>
        private KCubeLaserDiodeModel _laserDiode;

        /// <summary>
        /// if laser is on
        /// </summary>
        private bool _isLaserOn;

        /// <summary>
        /// is in constP Mode
        /// </summary>
        private bool _isConstP;

        /// <summary>
        /// The _dialog box open status
        /// </summary>
        private bool _isOpen;

        /// <summary>
        /// set factor relay command
        /// </summary>
        private ICommand _getSetFactorsRelayCommand;

        /// <summary>
        /// is measured power invalid
        /// </summary>
        private bool _isMeasuredPowerInvalid;

        /// <summary>
        /// timer
        /// </summary>
        private Timer _timer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerCalibFactorSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        /// <param name="laserDiode">
        /// The laser diode.
        /// </param>
        public PowerCalibFactorSettingsViewModel(IEditableSource owner, KCubeLaserDiodeModel laserDiode)
            : base(owner, false)
        {
            this._laserDiode = laserDiode;
            this.IsOpen = false;
            // The timer is created stopped; it only starts ticking when the dialog opens and
            // StartMeasuring arms it.
            this._timer = new Timer(this.TimerCallback);
        }

        #endregion

        #region Command properties

        /// <summary>
        /// Gets ClickSetFactorsCommand.
        /// </summary>
        public ICommand ClickSetFactorsCommand
        {
            get
            {
                // The relay command is created on first access and reused afterwards, so bindings
                // always see the same instance.
                return this._getSetFactorsRelayCommand
                       ?? (this._getSetFactorsRelayCommand = new RelayCommand(this.SetFactors));
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The get settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        /// <param name="settingsLoadOption">
        /// The settings load option.
        /// </param>
        public override void GetSettings(
            ILaserDiodeDeviceSettings deviceSettings, 
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Marked invalid first so the view stays disabled if the device settings carry no
            // power calibration section.
            this.IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            PowerCalibFactorSettings powerCaliFactorSettings = deviceSettings.PowerCalib;

            if (powerCaliFactorSettings != null)
            {
                // Owner updates are suspended while the editor is rebuilt, so loading a value from
                // the device does not count as a user edit.
                this._updateOwner = false;

                // The calibration factor is edited in W/A, limited to 0.00001 through 10000 with a
                // step of 1.
                this.PowerCalibFactorViewModel = new DecimalUpDownViewModel(
                    this._owner, 
                    powerCaliFactorSettings.WACalibFactor, 
                    new decimal(1, 0, 0, false, 5), 
                    new decimal(10000), 
                    Decimal.One, 
                    "W/A", 
                    string.Empty);

                this._updateOwner = true;

                this.ActiveSettings = powerCaliFactorSettings.IsActiveSettings(settingsLoadOption);
                this.IsValid = true;

                // Laser state and mode are sampled once per load; they are not refreshed while the
                // dialog is open.
                this._isLaserOn = this._laserDiode.Status.LaserEnabled;
                this._isConstP = this._laserDiode.Status.ConstP;

                // RaisePropertyChange for initial load
                this.RaisePropertyChanged(() => this.IsLaserOn);
                // IsMeasureAvailable depends on both cached flags and has no setter of its own, so
                // it must be raised here by hand.
                this.RaisePropertyChanged(() => this.IsMeasureAvailable);
            }
        }

        /// <summary>
        /// The put settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            PowerCalibFactorSettings powerCaliFactorSettings = deviceSettings.PowerCalib;
            if (powerCaliFactorSettings != null)
            {
                powerCaliFactorSettings.WACalibFactor = this._powerCalibFactorViewModel.Value;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets PowerCalibFactorViewModel.
        /// </summary>
        public DecimalUpDownViewModel PowerCalibFactorViewModel
        {
            get
            {
                return this._powerCalibFactorViewModel;
            }

            set
            {
                this._powerCalibFactorViewModel = value;
                this.RaisePropertyChanged(() => this.PowerCalibFactorViewModel);
            }
        }

        /// <summary>
        /// Gets or sets MeasuredPower.
        /// </summary>
        public decimal MeasuredPower
        {
            get
            {
                return this._measuredPower;
            }

            set
            {
                this.UpdateMeasuredPower(value, true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The update measured power.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="input">
        /// The input.
        /// </param>
        private void UpdateMeasuredPower(decimal value, bool input)
        {
            lock (this._lockObject)
            {
                this._measuredPower = value;
                this.RaisePropertyChanged(() => this.MeasuredPower);

                // Only a user-typed power recalculates the factor, and only for a positive
                // photodiode current, which avoids dividing by zero. For example, 5 mW over 250 µA
                // gives 5 / 250 × 1000 = 20 W/A.
                if (input && _photoDiodeCurrent > 0)
                {
                    this.CalculatedFactor = decimal.Round((value / this._photoDiodeCurrent) * 1000, 3);
                }
            }
        }

        /// <summary>
        /// start measuring power
        /// </summary>
        private void StartMeasuring()
        {
            lock (_lockObject)
            {
                // Opening seeds the dialog from the current factor and current, so the shown power
                // matches the present calibration. For example, 20 W/A × 250 / 1000 gives 5.
                this.PhotoDiodeCurrent = this._laserDiode.Status.PhotoCurrent;
                this.CalculatedFactor = decimal.Round(this._powerCalibFactorViewModel.Value, 3);
                decimal power = this._calculatedFactor * this._photoDiodeCurrent / 1000;
                // Passing false stops the seeded power from feeding back into the factor it was
                // just derived from.
                this.UpdateMeasuredPower(power, false);
            }
            
            // Sampling starts only after seeding is done, then repeats every second.
            _timer.Change(1000, 1000);
        }

        /// <summary>
        /// stop measuring power
        /// </summary>
        private void StopMeasuring()
        {
            // An infinite due time and period stop the timer without disposing it, so it can be
            // armed again on the next open.
            _timer.Change(-1, -1);
        }

        /// <summary>
        /// The set factors.
        /// </summary>
        private void SetFactors()
        {
            // The factor is copied only while the dialog is open and the typed power is not
            // flagged invalid; otherwise the command does nothing.
            if (this.IsOpen && !this.IsMeasuredPowerInvalid)
            {
                lock (this._lockObject)
                {
                    this.PowerCalibFactorViewModel.Value = this.CalculatedFactor;
                }

                // Closing here also stops the timer through the IsOpen setter.
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Dispatch a call.
        /// </summary>
        /// <param name="state">The state object.</param>
        private void TimerCallback(object state)
        {
            // A tick already queued when the dialog closed is dropped here.
            if (!this._isOpen)
            {
                return;
            }

            // Timer callbacks run on a pool thread, so the device read and the bound property
            // updates are marshalled to the dispatcher.
            this._wrappedDispatcher.BeginInvoke
            (
                () => 
                {
                    lock (this._lockObject)
                    {
                        this.PhotoDiodeCurrent = this._laserDiode.Status.PhotoCurrent;
                        // A zero or negative current leaves the last factor unchanged instead of
                        // dividing by it.
                        if (this.PhotoDiodeCurrent > 0)
                        {
                            this.CalculatedFactor = decimal.Round((this.MeasuredPower / this.PhotoDiodeCurrent) * 1000, 3);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Lock object.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Wrapped ViewModelDispatcher.
        /// </summary>
        private readonly ViewModelDispatcher_DEPRECATED _wrappedDispatcher = new ViewModelDispatcher_DEPRECATED();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }

            set
            {
                // Start and stop run only on a real change, so setting the same value twice cannot
                // re-seed or double-arm the timer.
                if (this._isOpen != value)
                {
                    this._isOpen = value;

                    if (_isOpen)
                    {
                        //start measuring
                        StartMeasuring();
                    }
                    else
                    {
                        //stop measuring
                        StopMeasuring();
                    }
                }

                // Raised even when unchanged, so the view always re-reads the state.
                this.RaisePropertyChanged(() => this.IsOpen);
            }
        }

        /// <summary>
        /// Gets or sets PhotoDiodeCurrent.
        /// </summary>
        public decimal PhotoDiodeCurrent
        {
            get
            {
                return this._photoDiodeCurrent;
            }

            set
            {
                this._photoDiodeCurrent = value;
                this.RaisePropertyChanged(() => this.PhotoDiodeCurrent);
            }
        }

        /// <summary>
        /// Gets or sets CalculatedFactor.
        /// </summary>
        public decimal CalculatedFactor
        {
            get
            {
                return this._calculatedFactor;
            }

            set
            {
                this._calculatedFactor = value;
                this.RaisePropertyChanged(() => this.CalculatedFactor);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsMeasuredPowerInvalid.
        /// </summary>
        public bool IsMeasuredPowerInvalid
        {
            get
            {
                return this._isMeasuredPowerInvalid;
            }

            set
            {
                this._isMeasuredPowerInvalid = value;
                this.RaisePropertyChanged(() => this.IsMeasuredPowerInvalid);
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsLaserOn.
        /// </summary>
        public bool IsLaserOn
        {
            get
            {
                return this._isLaserOn;
            }
        }

        /// <summary>
        /// Gets IsMeasureAvailable
        ///
        /// If constP is off or laser is off it's unavailable to measure power.
        /// </summary>
        public bool IsMeasureAvailable
        {
            get
            {
                // Power can only be measured while the laser is on and in constant-power mode.
                return this._isLaserOn && this._isConstP;
            }
        }
        #endregion
    }
}
