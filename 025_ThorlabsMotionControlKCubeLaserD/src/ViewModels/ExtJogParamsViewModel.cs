using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// ViewModel for the jog step parameters.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.Tools.WPF.ObservableObject" />
    public class ExtJogParamsViewModel : ObservableObject
    {
        #region Fields

        #region Public Fields

        /// <summary>
        /// The set command
        /// </summary>
        private ICommand _getSetCommand;

        /// <summary>
        /// The reset command
        /// </summary>
        private ICommand _getResetCommand;
        private bool _isOpen1;
        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// The current step size
        /// </summary>
        private decimal _currentStepSize;
        private decimal _stepSize;
        private decimal _minStepSize;
        private decimal _maxStepSize;

        /// <summary>
        /// Whether the step size is given in power units
        /// </summary>
        private bool _constP;

        /// <summary>
        /// The device configuration
        /// </summary>
        private LaserDiodeConfiguration _deviceConfiguration;

        /// <summary>
        /// The laser diode
        /// </summary>
        private KCubeLaserDiodeModel _laserDiode;

        private string _jogStepStr;

        private bool _isStepSizeInvalid;
 
        private DeviceSettingsFactory _createSettingsFactory;

        #endregion Private Fields

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Gets the click set.
        /// </summary>
        /// <value>
        /// The click set.
        /// </value>
        public ICommand ClickSetCommand
        {
            get { return _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set)); }
        }

        /// <summary>
        /// Gets the click reset.
        /// </summary>
        /// <value>
        /// The click reset.
        /// </value>
        public ICommand ClickResetCommand
        {
            get { return _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset)); }

        }
        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="laserDiode">The laser diode.</param>
        /// <param name="deviceConfiguration">The device configuration.</param>
        public void Initialize(KCubeLaserDiodeModel laserDiode, LaserDiodeConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            // The popup starts in current mode (mA) until RefreshParameters says otherwise.
            _constP = false;
            _laserDiode = laserDiode;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;

            // Without a connected controller the step size stays at its previous value, 0 on first
            // use.
            if (_laserDiode != null && _laserDiode.Controller.IsConnected)
            {
                SetJogStepSize(_laserDiode.Device.GetJogStepSize());
            }
        }

        public void RefreshParameters(bool constP, decimal stepSize)
        {
            _constP = constP;
            // The mode is stored even when disconnected, so Units and the limits follow it at the
            // next refresh.
            if (_laserDiode.Controller.IsConnected)
            {
                SetJogStepSize(stepSize);
            }

        }
        /// <summary>
        /// Set the step size and update the page settings.
        /// </summary>
        /// <param name="pars">The pars.  Pars = "1" keeps the popup open</param>
        private void Set(string pars)
        {
            
                
            if (_laserDiode.Controller.IsConnected)
            {
                
                _laserDiode.Device.SetJogStepSize(StepSize);
            }
            var deviceSettings = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsLaserDiodeSettings;
            if (deviceSettings != null)
            {
                if (_laserDiode.Controller.IsConnected)
                {
                    // The step is stored in the field for the active mode: the mW step when
                    // _constP is true, otherwise the mA step.
                    if (_constP)
                        deviceSettings.Control.MWattStepSize = StepSize;
                    else
                        deviceSettings.Control.MAmpStepSize = StepSize;
                }
                
                
            }

            // The applied value becomes the new baseline, so StepSizeModified turns false and
            // Apply is disabled until the next edit.
            SetJogStepSize(StepSize);
            // Any argument other than "1", including null or empty, closes the popup after the
            // action.
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;

            }
        }

        /// <summary>
        /// Reset the module.
        /// </summary>
        /// <param name="pars">The pars.  Pars = "1" keeps the popup open</param>
        private void Reset(string pars)
        {
            ResetJogParameters();
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;
            }
        }

        public bool IsOpen1
        {
            get { return _isOpen1; }
            set
            {
                _isOpen1 = value;
                RaisePropertyChanged(() => IsOpen1);
            }
        }
        /// <summary>
        /// Sets the current step size and UI.
        /// </summary>
        /// <param name="stepSize">Size of the step.</param>
        protected void SetJogStepSize(decimal stepSize)
        {
            _currentStepSize = stepSize;
            // The limits and text are refreshed before StepSize is reset to the baseline, so the
            // editor gets the right range for the mode.
            ResetJogParameters();

        }

        /// <summary>
        /// Resets the jog parameters.
        /// </summary>
        public void ResetJogParameters()
        {
            RefreshDisplay();
            StepSize = _currentStepSize;
        }

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        public void RefreshDisplay()
        {
             // Power mode allows finer steps: 0.0001 to 1.0 mW, against 0.01 to 1.0 mA in current
             // mode.
             if (_constP)
             {
                 MaxStepSize = 1.0M;
                 MinStepSize = 0.0001M;
             }
             else
             {
                 MaxStepSize = 1.0M;
                 MinStepSize = 0.01M;
             }
             // Shows the applied step, not the value being edited; for example, 0.05 in current
             // mode reads "0.05 mA".
             JogStepStr = _currentStepSize.ToString() + " " + Units;            
             RaisePropertyChanged(() => StepSizeModified);
             RaisePropertyChanged(() => Modified);
             RaisePropertyChanged(() => Units);
             RaisePropertyChanged(() => CanApply);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the step size.
        /// </summary>
        /// <value>
        /// The step size.
        /// </value>
        public decimal StepSize
        {
            get { return _stepSize; }
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
                RaisePropertyChanged(() => StepSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        /// <summary>
        /// Gets or sets the minimum step size.
        /// </summary>
        /// <value>
        /// The minimum step size.
        /// </value>
        public decimal MinStepSize
        {
            get { return _minStepSize; }
            set
            {
                _minStepSize = value;
                RaisePropertyChanged(() => MinStepSize);
            }
        }

        public decimal MaxStepSize
        {
            get { return _maxStepSize; }
            set
            {
                _maxStepSize = value;
                RaisePropertyChanged(() => MaxStepSize);
            }
        }

        /// <summary>
        /// Gets or sets the step display.
        /// </summary>
        /// <value>
        /// The step display.
        /// </value>
        public string JogStepStr
        {
            get { return _jogStepStr; }
            set
            {
                _jogStepStr = value;
                RaisePropertyChanged(() => JogStepStr);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [step size modified].
        /// </summary>
        /// <value>
        /// <c>true</c> if [step size modified]; otherwise, <c>false</c>.
        /// </value>
        public bool StepSizeModified
        {
            // Compares the value being edited with the last applied or loaded step.
            get { return _stepSize != _currentStepSize; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ExtJogParamsViewModel"/> is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        public bool Modified
        {
            get
            {
                return StepSizeModified;
            }
        }

        /// <summary>
        /// Gets the step size invalid.
        /// </summary>
        /// <value>
        /// The step size invalid.
        /// </value>
        public bool IsStepSizeInvalid
        {
            get { return _isStepSizeInvalid; }
            set
            {
                _isStepSizeInvalid = value;
                RaisePropertyChanged(() => IsStepSizeInvalid);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is change valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is change valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsChangeValid
        {
            get { return !IsStepSizeInvalid; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can apply.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can apply; otherwise, <c>false</c>.
        /// </value>
        public bool CanApply
        {
            // Apply needs both a change and a valid step; setting IsStepSizeInvalid raises
            // CanApply again so the button reacts.
            get { return Modified && IsChangeValid; }
        }

        public string Units
        {
            get
            {
                if (_constP)
                {
                    return "mW";
                    
                }
                return "mA";
            }
        }

        #endregion Properties
    }
}
