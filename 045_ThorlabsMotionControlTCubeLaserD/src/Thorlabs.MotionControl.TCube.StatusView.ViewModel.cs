/*
 * Turns laser diode status snapshots into bindable values and formatted text, and forwards
 * loop-mode and on/off requests to the device. UpdateStatus swaps in a new status, notifies every
 * status property when the status word changes, and reformats the text through UpdateDisplay.
 * Connection state changes and unit switches also refresh the text. One constructor ties the view
 * to a model and connection state; the other only wraps a given status and leaves both null.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
    using Thorlabs.MotionControl.Tools.Common;
    
    /// <summary>
    /// ViewModel to display TCubeLaserDiode status.
    /// </summary>
    public class LaserDiodeStatusViewModel : ObservableObject 
    {
        /// <summary>
        /// Used only by the setters that send commands; null with the status-only constructor.
        /// </summary>
        private readonly TCubeLaserDiodeModel _laserDiode;

        private LaserDiodeStatus _status;
        private string _displayPower;
        private string _displayLaserDiodeCurrent;
        private string _displayPhotoCurrent;
        private string _displayVoltage;
        private string _displayTooltips;

        /// <summary>
        /// Null with the status-only constructor, and UpdateDisplay then skips the connection
        /// check.
        /// </summary>
        private readonly ConnectionState _connectionState;

        public LaserDiodeStatusViewModel(TCubeLaserDiodeModel laserDiode, ConnectionState connectionState)
        {
            _connectionState = connectionState;

            // Refreshes the text on every connection change, so a disconnected device shows the
            // connection text.
            _connectionState.StateChanged += (e, z) => UpdateDisplay();

            PowerUnits = LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_WATTS;
            // Starts with an empty status so the first UpdateStatus has something to compare
            // against.
            _status = new LaserDiodeStatus();
            _laserDiode = laserDiode;
        }

        public LaserDiodeStatusViewModel(LaserDiodeStatus status)
        {
            PowerUnits = LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_WATTS;

            _status = status;
        }


        /// <summary>
        /// Update the status information and the display, returns true if the closed mode or range has changed
        /// </summary>
        public virtual bool UpdateStatus(LaserDiodeStatus status)
        {
            // An equal status returns false and leaves the text and notifications as they were.
            if (!status.Equals(_status))
            {
                // Compared before _status is replaced; a change of either loop mode or TIA range
                // counts.
                bool closedModeChanged = status.ClosedLoop != _status.ClosedLoop || status.TIARange != _status.TIARange;
                
                uint lastStatus = _status.Status;
                _status = status;

                // Notifications depend on the status word only. If just measured values change,
                // the bound numbers aren't re-notified here, though the text below is.
                if (lastStatus != _status.Status)
                {
                    RaisePropertyChanged(() => Status);
                    RaisePropertyChanged(() => IsDb);
                    RaisePropertyChanged(() => IsWatts);
                    RaisePropertyChanged(() => IsInError);
                    RaisePropertyChanged(() => IsActive);

                    RaisePropertyChanged(() => ActualCurrent);
                    RaisePropertyChanged(() => PhotoCurrent);
                    RaisePropertyChanged(() => ActualVoltage);
                    RaisePropertyChanged(() => ActualPower);
                    RaisePropertyChanged(() => LaserSetPoint);

                    RaisePropertyChanged(() => SafetyInterlockEnabled);
                    RaisePropertyChanged(() => KeyEnabled);
                    RaisePropertyChanged(() => LaserEnabled);
                    RaisePropertyChanged(() => ClosedLoop);
                    RaisePropertyChanged(() => OpenLoop);
                    RaisePropertyChanged(() => OpenCircuit);
                    RaisePropertyChanged(() => CurrentLimitReached);
                    RaisePropertyChanged(() => TIA_UnderLimit);
                    RaisePropertyChanged(() => TIA_OverLimit);
                }

                UpdateDisplay();

                // Tells the caller whether loop mode or range changed, even when the status word
                // did not.
                return closedModeChanged;
            }

            return false;
        }

        /// <summary>
        /// Update the data display when updated status / units requested.
        /// </summary>
        public void UpdateDisplay()
        {
            // A missing connection state, from the status-only constructor, counts as connected.
            if (_connectionState != null && !_connectionState.Connected)
            {
                // The connection text goes in the power field; the other fields are blanked.
                DisplayPower = _connectionState.ConnectionText;
                DisplayVoltage = "";
                DisplayPhotoCurrent = "";
                DisplayLaserDiodeCurrent = "";
                return;
            }

            var muUnicode = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.GreekSmallLetterMu);
            var omegaUnicode = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.GreekCapitalLetterOmega);

            // The character in the format text is copied literally. For example, 12.3456 gives
            // 12.35 followed by that character and V.
            DisplayVoltage = _status.ActualVoltage.ToString(String.Format("0.00{0}V", muUnicode));
            DisplayLaserDiodeCurrent = _status.ActualCurrent.ToString(String.Format("0.000{0}mA", muUnicode));

            // A negative photocurrent shows the limit marker in both the photocurrent and power
            // fields.
            if (_status.PhotoCurrent < 0)
            {
                char maxUnicode = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.LeftwardsArrowFromBar);
                DisplayPhotoCurrent = String.Format("{0} lim", maxUnicode);
                DisplayPower = String.Format("{0} lim", maxUnicode);
            }
            else
            {
                DisplayPhotoCurrent = _status.PhotoCurrent.ToString(String.Format("0.00{0}{1}A", muUnicode, omegaUnicode));

                if (IsDb)
                {
                    if (_status.ActualPower > 0)
                    {
                        // Power is divided by 1000 before the log. For example, 2 gives
                        // log10(0.002) = -2.699, times 10 = -26.99.
                        decimal dB = (decimal) 10*(decimal) Math.Log10(Math.Abs((double) (_status.ActualPower)/1000));
                        DisplayPower = dB.ToString(String.Format("0.00{0}dBm", muUnicode));
                    }
                    else
                    {
                        // The log is undefined for zero or negative power, so dashes are shown.
                        DisplayPower = String.Format("-.--{0}dBm", muUnicode);
                    }
                }
                else
                {
                    DisplayPower = _status.ActualPower.ToString(String.Format("0.000{0}{1}W", muUnicode, omegaUnicode));
                }
            }
        }

        public ConnectionState State
        {
            get { return _connectionState; }
        }

        // ReSharper disable once InconsistentNaming
        public LaserDiodeCLI.LaserDiodeStatus.PowerUnits PowerUnits { get; set; }

        public string DisplayPower
        {
            get { return _displayPower; }
            set
            {
                _displayPower = value;
                RaisePropertyChanged(() => DisplayPower);
            }
        }

        public string DisplayLaserDiodeCurrent
        {
            get { return _displayLaserDiodeCurrent; }
            set
            {
                _displayLaserDiodeCurrent = value;
                RaisePropertyChanged(() => DisplayLaserDiodeCurrent);
            }
        }

        public string DisplayPhotoCurrent
        {
            get { return _displayPhotoCurrent; }
            set
            {
                _displayPhotoCurrent = value;
                RaisePropertyChanged(() => DisplayPhotoCurrent);
            }
        }

        public string DisplayVoltage
        {
            get { return _displayVoltage; }
            set
            {
                _displayVoltage = value;
                RaisePropertyChanged(() => DisplayVoltage);
            }
        }

        public string DisplayTooltip
        {
            get { return _displayTooltips; }
            set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        #region Status Properties

        public uint Status
        {
            // Raw status word; UpdateStatus uses any change in it to re-notify every status
            // property.
            get { return _status.Status;  }
        }

        public int ActualCurrent
        {
            // The cast drops the fraction toward zero, so 12.7 becomes 12. The display strings
            // keep the decimals.
            get { return (int)_status.ActualCurrent; }
        }

        public int ActualVoltage
        {
            get { return (int) _status.ActualVoltage; }
        }

        public int PhotoCurrent
        {
            get { return (int) _status.PhotoCurrent; }
        }

        public decimal ActualPower
        {
            get { return _status.ActualPower; }
        }

        public decimal LaserSetPoint
        {
            get { return _status.LaserSetPoint; }
        }

        public bool IsInError
        {
            get { return _status.IsError; }
        }

        public bool ClosedLoop
        {
            get { return _status.ClosedLoop; }
            set
            {
                // Sends a command only when switching to closed loop from open loop. Setting false
                // does nothing, so OpenLoop must be set true to switch back.
                if (value && _status.ClosedLoop == false)
                {
                    _laserDiode.Device.SetClosedLoop();
                }
            }
        }

        public bool OpenLoop
        {
            get { return !_status.ClosedLoop; }

            set
            {
                // Only switches from closed loop; a false value or an already open loop sends
                // nothing.
                if (value && _status.ClosedLoop)
                {
                    _laserDiode.Device.SetOpenLoop();
                }
            }
        }

        public bool KeyEnabled
        {
            get { return _status.KeyEnabled; }
        }

        public bool SafetyInterlockEnabled
        {
            get { return _status.SafetyInterlockEnabled; }
        }

        public bool CurrentLimitReached
        {
            get { return _status.CurrentLimitReached; }
        }

        public bool OpenCircuit
        {
            get { return _status.LaserOpenCircuit; }
        }

        public bool TIA_UnderLimit
        {
            get { return _status.TIA_UnderLimit; }
        }

        public bool TIA_OverLimit
        {
            get { return _status.TIA_OverLimit; }
        }

        public bool LaserEnabled
        {
            get { return _status.LaserEnabled; }
            set
            {
                // The value is not read: any assignment sends the opposite of the current laser
                // state.
                if (_status.LaserEnabled)
                {
                    //turn off
                    _laserDiode.Device.SetOff();
                }
                else
                {
                    //turn on
                    _laserDiode.Device.SetOn();
                }
            }
        }

        public bool IsActive
        {
            // True only when safety interlock, key and laser are all enabled.
            get { return SafetyInterlockEnabled && KeyEnabled && LaserEnabled; }
        }

        // ReSharper disable once InconsistentNaming
        public bool IsDb
        {
            // Derived from PowerUnits, so it stays in step with IsWatts.
            get { return PowerUnits == LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_DBM; }
            set
            {
                // Setting false does nothing; the radio pair is switched by setting the other
                // property true.
                if (value)
                {
                    PowerUnits =
                        LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_DBM;
                    RaisePropertyChanged(() => IsDb);
                    RaisePropertyChanged(() => IsWatts);
                    UpdateDisplay();
                }
            }
        }

        public bool IsWatts
        {
            get { return PowerUnits == LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_WATTS; }
            set
            {
                // Same rule as IsDb: only true switches units, and both flags are re-notified
                // because each depends on the same PowerUnits value.
                if (value)
                {
                    PowerUnits =
                        LaserDiodeCLI.LaserDiodeStatus.PowerUnits.POWERUNITS_WATTS;
                    RaisePropertyChanged(() => IsDb);
                    RaisePropertyChanged(() => IsWatts);
                    UpdateDisplay();
                }
            }
        }
        #endregion


    }
}
