/*
 * Edits the jog step size of a laser source through a popup. StepSize holds the value being edited
 * and _currentStepSize holds the value last read from or applied to the device, and the gap
 * between them drives StepSizeModified, Modified and CanApply. Initialize must run before the
 * commands or RefreshParameters, because they use the model and the settings factory it stores.
 * ClickSetCommand writes the edited value to the device and to the settings object, then makes it
 * the new baseline. ClickResetCommand copies the baseline back into StepSize, and both commands
 * close the popup through IsOpen1 unless their parameter is "1".
 */
namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;
    using Thorlabs.MotionControl.TCube.LaserSourceUI.Model;
    using System.Windows.Input;

    /// <summary>
    /// Jog Parameters view model
    /// </summary>
    public class ExtJogParamsViewModel : ObservableObject
    {
        /// <summary>
        /// Baseline step size. StepSizeModified compares the edited _stepSize against it, and
        /// JogStepStr shows this value rather than the edited one.
        /// </summary>
        private decimal _currentStepSize;
        private decimal _stepSize;
        private decimal _minStepSize;
        private decimal _maxStepSize;
        private string _jogStepStr;
        private bool _isStepSizeInvalid;
        private LaserSourceConfiguration _deviceConfiguration;
        private TCubeLaserSourceModel _laserSource;
        private DeviceSettingsFactory _createSettingsFactory;
        private ICommand _getSetCommand;
        private ICommand _getResetCommand;

        public ICommand ClickSetCommand
        {
            get
            {
                if (_getSetCommand == null)
                {
                    _getSetCommand = new RelayCommand<string>(Set);
                }

                return _getSetCommand;
            }
        }

        public ICommand ClickResetCommand
        {
            get
            {
                if (_getResetCommand == null)
                {
                    _getResetCommand = new RelayCommand<string>(Reset);
                }

                return _getResetCommand;
            }
        }

        /// <summary>
        /// Stores the three collaborators and reads the device only when a model is given and its
        /// controller is connected. Otherwise the baseline stays at the decimal default of zero
        /// until RefreshParameters or Set runs.
        /// </summary>
        public void Initialize(TCubeLaserSourceModel laserSource, LaserSourceConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _laserSource = laserSource;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;

            if (_laserSource != null)
            {
                if (_laserSource.Controller.IsConnected)
                {
                   SetJogStepSize(_laserSource.Device.GetJogStepSize());
                }
            }
        }



        /// <summary>
        /// Re-reads the step size from a connected device and resets the edited value to it, so any
        /// edit that was not applied is lost.
        /// </summary>
        public void RefreshParameters()
        {
            if (_laserSource.Controller.IsConnected)
            {
                SetJogStepSize(_laserSource.Device.GetJogStepSize());
            }
        }

        private void Set(string pars)
        {
            if (_laserSource.Controller.IsConnected)
            {
                _laserSource.Device.SetJogStepSize(this.StepSize);
            }

            // The settings object is changed only when the factory returns a
            // ThorlabsLaserSourceSettings and the device is connected.
            var set = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsLaserSourceSettings;

            if (set != null && _laserSource.Controller.IsConnected)
            {
              set.Control.JogStepSize = this.StepSize;
            }

            // Makes the applied value the baseline even when disconnected, so StepSizeModified
            // turns false and JogStepStr shows the new value.
            SetJogStepSize(this.StepSize);
            // Same as pars != "1": a null, empty or any other parameter closes the popup, and only
            // "1" leaves it open.
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                this.IsOpen1 = false;
            }
        }

  
        private void Reset(string pars)
        {
            ResetJogParameters();
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                this.IsOpen1 = false;
            }
        }
        
        private bool _isOpen1;
        public bool IsOpen1
        {
            get
            {
                return this._isOpen1;
            }
                
            set
            {
                this._isOpen1 = value;
                base.RaisePropertyChanged(() => IsOpen1);
            }
        }






        /// <summary>
        /// Order matters here. The baseline is stored before ResetJogParameters copies it into
        /// StepSize, so afterwards StepSize equals stepSize and StepSizeModified is false.
        /// </summary>
        protected void SetJogStepSize(decimal stepSize)
        {
            _currentStepSize = stepSize;
            ResetJogParameters();
        }


        public void ResetJogParameters()
        {
            StepSize = _currentStepSize;
            RefreshDisplay();
        }



        /// <summary>
        /// Fixes the allowed range at 0.01 to 10 and formats the baseline, so 0.5 becomes "0.5 mW".
        /// The three raises refresh the flags that depend on _currentStepSize, which has no setter
        /// of its own.
        /// </summary>
        public void RefreshDisplay()
        {
            this.MaxStepSize = (decimal)(10.0);
            this.MinStepSize = (decimal)(0.01);
            this.JogStepStr = string.Format("{0} mW", this._currentStepSize);

           

            RaisePropertyChanged(() => StepSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }


        /// <summary>
        /// Every edit re-raises the derived flags because they are computed on read and raise no
        /// change events of their own.
        /// </summary>
        public decimal StepSize
        {
            get
            {
                return _stepSize;
            }
            set
            {
                _stepSize = value;

                RaisePropertyChanged(() => StepSize);
                RaisePropertyChanged(() => StepSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }




        public decimal MinStepSize
        {
            get 
            {
                return _minStepSize;
            }
            set
            {
                _minStepSize = value;
                RaisePropertyChanged(() => MinStepSize);
            }
        }

        public decimal MaxStepSize
        {
            get 
            {
                return _maxStepSize;
            }
            set
            {
                _maxStepSize = value;
                RaisePropertyChanged(() => MaxStepSize);
            }
        }



        public string JogStepStr
        {
            get
            {
                return _jogStepStr;
            }
            set
            {
                _jogStepStr = value;
                RaisePropertyChanged(() => JogStepStr);
            }
        }


        /// <summary>
        /// Decimals compare by value, so 0.5 against 0.50 counts as unchanged.
        /// </summary>
        public bool StepSizeModified
        {
            get
            {
                return ((_stepSize != _currentStepSize));
            }
        }

      
        public bool Modified
        {
            get
            {
                return StepSizeModified;
            }
        }




        /// <summary>
        /// Nothing in this class sets this flag. When it is true, CanApply is false.
        /// </summary>
        public bool IsStepSizeInvalid
        {
            get
            {
                return _isStepSizeInvalid;
            }
            set
            {
                _isStepSizeInvalid = value;

                RaisePropertyChanged(() => IsStepSizeInvalid);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }


        public bool IsChangeValid { get { return (!IsStepSizeInvalid); } }



        /// <summary>
        /// True only when the edited size differs from the baseline and IsStepSizeInvalid is false.
        /// </summary>
        public bool CanApply
        {
           get 
            {
                return (Modified && IsChangeValid);
            }

        }

    }

}
