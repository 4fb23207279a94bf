/*
 * Backs a popup for editing the jog step size of a TEC device. Two values are kept:
 * _currentStepSize is the committed step, read from the device or last applied, and StepSize is
 * the value being edited; StepSizeModified, Modified and CanApply all come from comparing them.
 * Initialize must run first to supply the model, configuration and settings factory that
 * RefreshParameters and Set use. Set pushes StepSize to the device and settings and then commits
 * it, Reset discards the edit, and RefreshDisplay updates range, units and summary text for a
 * sensor type.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class ExtJogParamsViewModel : ObservableObject
    {

        private decimal _currentStepSize;
        private decimal _stepSize;
        private decimal _minStepSize;
        private decimal _maxStepSize;
        private string _units;
        private string _jogStepStr;
        private bool _isStepSizeInvalid;
        private TECConfiguration _deviceConfiguration;
        private Model.TCubeTECModel _tec;
        private DeviceSettingsFactory _createSettingsFactory;
        private ICommand _getSetCommand;
        private ICommand _getResetCommand;

        public ICommand ClickSetCommand
        {
            // Both commands are created on first access and then reused; each takes the string
            // command parameter that decides whether the popup stays open.
            get { return _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set)); }
        }
        
        public ICommand ClickResetCommand
        {
            get { return _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset)); }
        }

        public void Initialize(Model.TCubeTECModel tec, TECConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _tec = tec;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;

            // The device is read only when a connected model is supplied; otherwise the committed
            // step keeps its previous value.
            if (_tec != null && _tec.IsConnected)
            {
                SetJogStepSize(_tec.GetJogStepSize());
            }
        }

        public void RefreshParameters()
        {
            if (_tec.IsConnected)
            {
                SetJogStepSize(_tec.GetJogStepSize());
            }
        }

        private void Set(string pars)
        {
            if (_tec.IsConnected)
            {
                _tec.SetJogStepSize(StepSize);
            }

            // The factory's settings object gets the same step only when it is a
            // ThorlabsTECSettings and the device is connected; a failed cast yields null and skips
            // this.
            ThorlabsTECSettings settings = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsTECSettings;
            if (settings != null && _tec.IsConnected)
            {
                settings.Control.JogStep = StepSize;
            }

            // Commits StepSize as the new _currentStepSize, which clears StepSizeModified and
            // rebuilds JogStepStr.
            SetJogStepSize(StepSize);

            // close the popup unless called with parameter "1"
            if (String.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;
            }
        }

        private void Reset(string pars)
        {
            ResetJogParameters();

            // close the popup unless called with parameter "1"
            if (String.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;
            }
        }

        private bool _isOpen1;

        public bool IsOpen1
        {
            get { return _isOpen1; }
            set
            {
                _isOpen1 = value;
                RaisePropertyChanged(() => IsOpen1);
            }
        }

        protected void SetJogStepSize(decimal stepSize)
        {
            // Sets the committed value first, then ResetJogParameters copies it into StepSize,
            // discarding any pending edit.
            _currentStepSize = stepSize;

            ResetJogParameters();
        }

        public void ResetJogParameters()
        {
            StepSize = _currentStepSize;

            RefreshDisplay();
        }

        /// <summary>
        /// Each argument is optional and handled on its own. When jogStep is given, SetJogStepSize
        /// calls back into this method with no arguments, so the text and notifications run twice;
        /// the nested call cannot go deeper because both arguments are null there.
        /// </summary>
        public void RefreshDisplay(TECLimits.SensorTypes? sensorType = null, decimal? jogStep = null)
        {
            if (sensorType != null)
            {
                MaxStepSize = TECLimits.MaxStepValue(sensorType.Value);
                MinStepSize = TECLimits.MinStepValue(sensorType.Value);
                Units = TECLimits.Units(sensorType.Value);
            }

            if (jogStep != null)
            {
                SetJogStepSize(jogStep.Value);
            }
            
            // Keeps the decimal's own scale: with _currentStepSize 0.250m the text starts "0.250
            // ", followed by Units, which stays as last set when no sensor type has been given.
            JogStepStr = $"{_currentStepSize} {Units}";

            RaisePropertyChanged(() => StepSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }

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

        public string JogStepStr
        {
            get { return _jogStepStr; }
            set
            {
                _jogStepStr = value;
                RaisePropertyChanged(() => JogStepStr);
            }
        }

        public string Units
        {
            get { return _units; }
            set
            {
                _units = value;
                RaisePropertyChanged(() => Units);
            }
        }

        public bool StepSizeModified
        {
            get { return (_stepSize != _currentStepSize); }
        }

        public bool Modified
        {
            get { return (StepSizeModified); }
        }

        /// <summary>
        /// Its setter raises Modified and CanApply as well, since CanApply depends on this flag
        /// through IsChangeValid.
        /// </summary>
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

        public bool IsChangeValid
        {
            get { return (!IsStepSizeInvalid); }
        }

        /// <summary>
        /// True only when the edit differs from the committed step and is not flagged invalid; for
        /// example, committed 0.5 and edited 0.5 gives false even when valid.
        /// </summary>
        public bool CanApply
        {
            get { return Modified && IsChangeValid; }
        }
    }
}
