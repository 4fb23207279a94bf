/*
 * Edits one channel's jog parameters (mode, step size, step rate and acceleration) by keeping two
 * copies. The "current" copy holds the values last read from or sent to the device, and the
 * editable copy is bound to the view. Initialize stores the channel, configuration and settings
 * factory and loads the device's jog params when connected. SetJogParameters records those params
 * as current, and ResetJogParameters copies them into the editable fields. Each editable setter
 * re-raises its own Modified flag along with Modified and CanApply. The Set and Reset commands
 * apply or discard the edits and can close the popup through IsOpen1.
 */
#region Using Directives

using System.Windows;
using System.Windows.Input;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class ExtJogParamsViewModel : ObservableObject
    {
        /// <summary>
        /// Both commands are created on first access and reused afterwards. Each passes its command
        /// parameter string to its handler.
        /// </summary>
        public ICommand ClickSetCommand => _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set));

        public ICommand ClickResetCommand => _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset));

        /// <summary>
        /// Call this before RefreshParameters or either command, since those use the stored channel
        /// without a null check. With a null or disconnected channel the editable values keep their
        /// defaults.
        /// </summary>
        public void Initialize(InertialMotorChannel inertialMotorChannel, InertialMotorConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _inertialMotorChannel = inertialMotorChannel;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;
            if (_inertialMotorChannel != null && _inertialMotorChannel.IsConnected)
            {
                SetJogParameters(_inertialMotorChannel.GetJogParams());
            }
        }

        /// <summary>
        /// Re-reads the device's jog params. Any unapplied edits are lost, because SetJogParameters
        /// resets the editable fields to the new current values.
        /// </summary>
        public void RefreshParameters()
        {
            if (_inertialMotorChannel.IsConnected)
            {
                SetJogParameters(_inertialMotorChannel.GetJogParams());
            }
        }
        /// <summary>
        /// When connected, fetches the device's JogParams, overwrites the four edited fields and
        /// sends them back. It then records them as current, so every Modified flag reads false.
        /// </summary>
        private void Set(string pars)
        {
            if (_inertialMotorChannel.IsConnected)
            {
                JogParams jogParams = _inertialMotorChannel.GetJogParams();

                jogParams.JogMode = JogMode;
                jogParams.JogStep = StepSize;
                jogParams.JogAcceleration = StepAcceleration;
                jogParams.JogRate = StepRate;
                _inertialMotorChannel.SetJogParams(jogParams);
                SetJogParameters(jogParams);
            }

            // The same four values are also copied into this channel's entry in the settings
            // object the factory returns for the configuration. This step is skipped if the cast
            // yields null or the channel is disconnected.
            ThorlabsInertialMotorSettings settings = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsInertialMotorSettings;
            if (settings != null && _inertialMotorChannel.IsConnected)
            {
                JogSettings.SettingsChannel channel = settings.Jog.Channel(_inertialMotorChannel.Status.Channel);
                channel.JogMode = JogMode;
                channel.JogStep = StepSize;
                channel.JogAcceleration = StepAcceleration;
                channel.JogRate = StepRate;
            }
            // The popup closes unless the parameter is exactly "1". A null, an empty string or any
            // other text closes it.
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen1 = false;
            }
        }

        /// <summary>
        /// Discards edits by copying the current values back into the editable fields; the device
        /// is not contacted.
        /// </summary>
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
            get => _isOpen1;
            set { _isOpen1 = value; RaisePropertyChanged(() => IsOpen1); }
        }

        /// <summary>
        /// Only step size and jog mode have public Current properties, so only they are
        /// re-announced here. The closing ResetJogParameters makes the editable values equal the
        /// current ones.
        /// </summary>
        protected void SetJogParameters(JogParams pars)
        {
            _currentStepSize = pars.JogStep;
            _currentJogMode = pars.JogMode;
            RaisePropertyChanged(() => CurrentJogMode);
            RaisePropertyChanged(() => CurrentStepSize);
            _currentAcceleration = pars.JogAcceleration;
            _currentStepRate = pars.JogRate;

            ResetJogParameters();
        }

        public void ResetJogParameters()
        {
            StepSize = _currentStepSize;
            JogMode = _currentJogMode;
            StepRate = _currentStepRate;
            StepAcceleration = _currentAcceleration;

            RefreshDisplay();
        }

        /// <summary>
        /// The step size range is fixed at 1 to 1,000,000, the same as the jog step editor in
        /// JogSettingsViewModel. JogStepStr shows the current step size, not the edited one.
        /// </summary>
        public void RefreshDisplay()
        {
            MaxStepSize = 1000000;
            MinStepSize = 1;

            JogStepStr = $"{_currentStepSize}";

            RaisePropertyChanged(() => StepSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }

        /// <summary>
        /// Like the other editable setters, this raises its own modified flag, Modified and
        /// CanApply, so the Apply state follows each edit.
        /// </summary>
        public InertialMotorJogMode JogMode
        {
            get => _jogMode;
            set
            {
                _jogMode = value;
                RaisePropertyChanged(() => JogMode);
                RaisePropertyChanged(() => JogModeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        /// <summary>
        /// True when the edited mode differs from the mode last read from or applied to the device.
        /// </summary>
        public bool JogModeModified => !(_jogMode == _currentJogMode);

        /// <summary>
        /// Changing the step size raises CanApply, like JogMode, so the Apply button
        /// state refreshes on each edit.
        /// </summary>
        public int StepSize
        {
            get => _stepSize;
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
                RaisePropertyChanged(() => StepSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public int StepRate
        {
            get => _stepRate;
            set
            {
                _stepRate = value;
                RaisePropertyChanged(() => StepRate);
                RaisePropertyChanged(() => StepRateModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public int StepAcceleration
        {
            get => _stepAcceleration;
            set
            {
                _stepAcceleration = value;
                RaisePropertyChanged(() => StepAcceleration);
                RaisePropertyChanged(() => StepAccelerationModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }


        public int CurrentStepSize => _currentStepSize;

        public InertialMotorJogMode CurrentJogMode => _currentJogMode;


        public int MinStepSize
        {
            get => _minStepSize;
            set { _minStepSize = value; RaisePropertyChanged(() => MinStepSize); }
        }

        public int MaxStepSize
        {
            get => _maxStepSize;
            set { _maxStepSize = value; RaisePropertyChanged(() => MaxStepSize); }
        }

        public string JogStepStr
        {
            get => _jogStepStr;
            set { _jogStepStr = value; RaisePropertyChanged(() => JogStepStr); }
        }

        public string Units
        {
            get => _units;
            set { _units = value; RaisePropertyChanged(() => Units); }
        }

        /// <summary>
        /// Each of the three invalid flags re-raises Modified and CanApply when set. Nothing in
        /// this class sets them.
        /// </summary>
        public bool IsStepSizeInvalid
        {
            get => _isStepSizeInvalid;
            set { _isStepSizeInvalid = value; RaisePropertyChanged(() => IsStepSizeInvalid); 
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public bool IsStepRateInvalid
        {
            get => _isStepRateInvalid;
            set
            { _isStepRateInvalid = value; RaisePropertyChanged(() => IsStepRateInvalid); 
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public bool IsStepAccInvalid
        {
            get => _isStepAccInvalid;
            set { _isStepAccInvalid = value; RaisePropertyChanged(() => IsStepAccInvalid); 
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }



        public bool StepSizeModified => !(_stepSize == _currentStepSize);

        public bool StepRateModified => !(_stepRate == _currentStepRate);
        public bool StepAccelerationModified => !(_stepAcceleration == _currentAcceleration);

        /// <summary>
        /// True only when none of the three invalid flags is set.
        /// </summary>
        public bool IsChangeValid => !IsStepSizeInvalid && !IsStepRateInvalid && !IsStepAccInvalid;

        public bool Modified => (StepSizeModified || StepRateModified || StepAccelerationModified || JogModeModified);

        /// <summary>
        /// Example: changing StepSize from a current 100 to 200, with no invalid flags, makes
        /// StepSizeModified, Modified and CanApply true. Setting it back to 100 makes all three
        /// false again.
        /// </summary>
        public bool CanApply => Modified && IsChangeValid;


        /// <summary>
        /// The _current* fields hold the last values read from or applied to the device. The
        /// editable fields below diverge from them as the user types.
        /// </summary>
        private int _currentAcceleration;
        private int _currentStepRate;
        private int _currentStepSize;
        private int _stepSize;
        private int _stepAcceleration;
        private int _stepRate;
        private int _minStepSize;
        private int _maxStepSize;
        private string _units;
        private string _jogStepStr;
        private InertialMotorJogMode _jogMode;
        private InertialMotorJogMode _currentJogMode;
     
        private InertialMotorConfiguration _deviceConfiguration;
        private InertialMotorChannel _inertialMotorChannel;
        private DeviceSettingsFactory _createSettingsFactory;
        private bool _isStepSizeInvalid;
        private bool _isStepRateInvalid;
        private bool _isStepAccInvalid;
        private ICommand _getSetCommand;
        private ICommand _getResetCommand;

        private bool _isOpen1;

    }
}
