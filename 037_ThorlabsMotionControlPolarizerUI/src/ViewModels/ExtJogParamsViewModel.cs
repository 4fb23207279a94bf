/*
 * Edits the jog size of one polarizer paddle in a pop-up editor and writes it to the connected
 * device. Initialize stores the device model, the paddle and the settings sources, then reads the
 * device parameters into _currentJogSize. JogSize holds the edited value, and JogSizeModified,
 * Modified and CanApply compare the two. The Set command writes JogSize into the device parameters
 * for the chosen paddle, takes the written values as current and closes the editor, while Reset
 * discards the edit. Initialize must run before RefreshParameters or either command, since they
 * read _polarizer directly.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class ExtJogParamsViewModel : ObservableObject
    {
        #region Fields

        private bool _isOpen;

        /// <summary>
        /// _currentJogSize is the value last read from or written to the device, and _jogSize is
        /// the user's edit; the two are equal after every reset.
        /// </summary>
        private decimal _currentJogSize;
        private decimal _jogSize;

        /// <summary>
        /// Slider bounds; RefreshDisplay sets them to 0.2 and 90 on each call.
        /// </summary>
        private decimal _minJogSize;
        private decimal _maxJogSize;

        private string _units;
        private string _jogSizeStr;

        private bool _isJogSizeInvalid;

        #endregion


        #region Instance Variables

        private PolarizerPaddles _paddle;
        private PolarizerModel _polarizer;

        private PolarizerConfiguration _deviceConfiguration;

        private DeviceSettingsFactory _createSettingsFactory;

        #endregion


        #region Ctor

        /// <summary>
        /// Unlike RefreshParameters, this tolerates a null model. When the model is null or
        /// disconnected, the current and edited jog sizes keep their previous values, which are
        /// zero on a new instance.
        /// </summary>
        public void Initialize(PolarizerModel polarizer, PolarizerPaddles paddle, PolarizerConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _polarizer = polarizer;
            _paddle = paddle;

            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;

            if (_polarizer != null && _polarizer.IsConnected)
            {
                SetJogParameters(_polarizer.Polarizer.GetPolParams());
            }
        }

        /// <summary>
        /// Re-reading the device parameters also discards any unapplied edit, because
        /// SetJogParameters ends with a reset.
        /// </summary>
        public void RefreshParameters()
        {
            if (_polarizer.IsConnected)
            {
                SetJogParameters(_polarizer.Polarizer.GetPolParams());
            }
        }

        #endregion

        #region IExtJogParams

        private ICommand _getSetCommand;
        public ICommand ClickSetCommand { get { return _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set)); } }

        private void Set(string pars)
        {
            if (_polarizer.IsConnected)
            {
                // The full parameter set is fetched so that the other paddles' jog sizes and all
                // other fields go back to the device unchanged. A paddle value outside the three
                // cases leaves the set unmodified but still writes it.
                var polParams = _polarizer.Polarizer.GetPolParams();

                switch (_paddle)
                {
                    case PolarizerPaddles.Paddle1:
                        polParams.JogSize1 = JogSize;
                        break;
                    case PolarizerPaddles.Paddle2:
                        polParams.JogSize2 = JogSize;
                        break;
                    case PolarizerPaddles.Paddle3:
                        polParams.JogSize3 = JogSize;
                        break;
                }

                _polarizer.Polarizer.SetPolParams(polParams);

                // The written values become the current ones, so JogSizeModified and CanApply turn
                // false after an apply.
                SetJogParameters(polParams);
            }

            // The same jog size also goes into the Parameters of the settings the factory returns
            // for this configuration. This step is skipped if the cast yields null or the device
            // is disconnected.
            var settings = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsPolarizerSettings;
            if (null != settings && _polarizer.IsConnected)
            {
                var ps = settings.Parameters;
                switch (_paddle)
                {
                    case PolarizerPaddles.Paddle1:
                        ps.JogSize1 = JogSize;
                        break;
                    case PolarizerPaddles.Paddle2:
                        ps.JogSize2 = JogSize;
                        break;
                    case PolarizerPaddles.Paddle3:
                        ps.JogSize3 = JogSize;
                        break;
                }
            }

            // Don't close window if the pars parameter is "1".
            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen = false;
            }
        }

        private ICommand _getResetCommand;
        public ICommand ClickResetCommand { get { return _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset)); } }

        /// <summary>
        /// Reset closes the editor by the same rule as Set. A null or empty argument, or any value
        /// other than "1", closes it; for example "0" closes it and "1" keeps it open.
        /// </summary>
        private void Reset(string pars)
        {
            ResetJogParameters();

            if (string.IsNullOrEmpty(pars) || pars != "1")
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// Takes the chosen paddle's jog size as the current value and notifies CurrentJogSize,
        /// which has no setter. It then resets the edit to that value.
        /// </summary>
        protected void SetJogParameters(PolarizerParams pars)
        {
            switch (_paddle)
            {
                case PolarizerPaddles.Paddle1:
                    _currentJogSize = pars.JogSize1;
                    break;
                case PolarizerPaddles.Paddle2:
                    _currentJogSize = pars.JogSize2;
                    break;
                case PolarizerPaddles.Paddle3:
                    _currentJogSize = pars.JogSize3;
                    break;
            }
            RaisePropertyChanged(() => CurrentJogSize);

            ResetJogParameters();
        }

        public void ResetJogParameters()
        {
            // Assigning through the property raises the change events, so bindings see JogSize
            // equal to the current value.
            JogSize = _currentJogSize;
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            // The 0.2 to 90 range is the same range the jog size editors use in
            // ParameterSettingsViewModel.
            MaxJogSize = (decimal)90.0;
            MinJogSize = (decimal)0.2;

            // This shows the current device value, not the edit; a current jog size of 2.5 gives
            // "2.5" followed by the degree sign.
            JogSizeStr = string.Format("{0}{1}", _currentJogSize, UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign));

            RaisePropertyChanged(() => JogSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }

        #region Input Box

        public decimal JogSize
        {
            get { return _jogSize; }
            set
            {
                _jogSize = value;
                RaisePropertyChanged(() => JogSize);
                RaisePropertyChanged(() => JogSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }

        }

        public decimal CurrentJogSize
        {
            get { return _currentJogSize; }
        }

        #endregion

        #region Location Slider

        public decimal MinJogSize
        {
            get { return _minJogSize; }
            set
            {
                _minJogSize = value;
                RaisePropertyChanged(() => MinJogSize);
            }
        }

        public decimal MaxJogSize
        {
            get { return _maxJogSize; }
            set
            {
                _maxJogSize = value;
                RaisePropertyChanged(() => MaxJogSize);
            }
        }

        #endregion

        public string JogSizeStr
        {
            get { return _jogSizeStr; }
            set
            {
                _jogSizeStr = value;
                RaisePropertyChanged(() => JogSizeStr);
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

        /// <summary>
        /// Example: a current value of 5 with an edit of 7.5 gives true, and CanApply then depends
        /// only on IsJogSizeInvalid.
        /// </summary>
        public bool JogSizeModified
        {
            get { return (_jogSize != _currentJogSize); }
        }

        public bool Modified
        {
            get { return JogSizeModified; }
        }

        #endregion


        /// <summary>
        /// Set from outside this class. A true value makes CanApply false even when the jog size is
        /// modified.
        /// </summary>
        public bool IsJogSizeInvalid
        {
            get { return _isJogSizeInvalid; }
            set
            {
                _isJogSizeInvalid = value;
                RaisePropertyChanged(() => IsJogSizeInvalid);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public bool IsChangeValid
        {
            get
            {
                return !IsJogSizeInvalid;
            }
        }

        public bool CanApply
        {
            get { return Modified && IsChangeValid; }
        }

        #region IControlViewModel

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        #endregion
    }
}
