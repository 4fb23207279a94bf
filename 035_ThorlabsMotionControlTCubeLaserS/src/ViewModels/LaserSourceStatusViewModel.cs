/*
 * Turns LaserSourceStatus snapshots into bindable values for a laser status panel. UpdateStatus
 * swaps the snapshot, raises change events for the properties derived from it, and then
 * UpdateDisplay rebuilds the power, current and tooltip text. Connection changes also trigger
 * UpdateDisplay through the StateChanged subscription made in the first constructor, so a
 * disconnected device shows the connection text instead of readings. The display-mode and
 * LaserEnabled setters leave the snapshot alone and send commands to the device. The bound values
 * change only after a later status arrives through UpdateStatus.
 */
namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using System;
    using System.Timers;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;
    using Thorlabs.MotionControl.TCube.LaserSourceUI.Model;

    //Status
    /// <summary>
    /// Laser Status Control View Model
    /// </summary>
    public class LaserSourceStatusViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Every status property reads this snapshot. It is replaced only in UpdateStatus and in
        /// the constructors.
        /// </summary>
        private LaserSourceStatus _status;
        private string _displayPower;
        private string _displayCurrent;
        private string _displayTooltips;
        private readonly ConnectionState _connectionState;
        private readonly TCubeLaserSourceModel _laserSource;

        #endregion

        #region Constructors


        /// <summary>
        /// Starts from a fresh LaserSourceStatus, which UpdateStatus compares against each incoming
        /// snapshot.
        /// </summary>
        public LaserSourceStatusViewModel(TCubeLaserSourceModel laserSource, ConnectionState connectionState)
        {

            _connectionState = connectionState;
            _connectionState.StateChanged += delegate { UpdateDisplay(); };
            _status = new LaserSourceStatus();
            _laserSource = laserSource;
        }

        /// <summary>
        /// This constructor leaves the connection state and laser source null, so UpdateDisplay
        /// always shows the readings and the setters that use the laser source cannot be called on
        /// such an instance.
        /// </summary>
        public LaserSourceStatusViewModel(LaserSourceStatus status)
        {
            _status = status;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when the new snapshot Equals the stored one, so repeated identical polls
        /// cause no UI work. Otherwise the derived properties are re-raised before the text is
        /// rebuilt.
        /// </summary>
        public virtual void UpdateStatus(LaserSourceStatus status)
        {
            if (!status.Equals(_status))
            {
                _status = status;
                RaisePropertyChanged(() => Status);
                RaisePropertyChanged(() => DisplayMode);

                RaisePropertyChanged(() => IsMilliAmps);
                RaisePropertyChanged(() => IsMilliDB);
                RaisePropertyChanged(() => IsMilliWatts);

                RaisePropertyChanged(() => IsInError);

                RaisePropertyChanged(() => IsActive);
                RaisePropertyChanged(() => ActualCurrent);
                RaisePropertyChanged(() => ActualPower);
                RaisePropertyChanged(() => SetPower);
                RaisePropertyChanged(() => SafetyInterlockEnabled);
                RaisePropertyChanged(() => KeyEnabled);
                RaisePropertyChanged(() => LaserEnabled);
                RaisePropertyChanged(() => ClosedLoop);

                UpdateDisplay();
              
            }
        }


        public void UpdateDisplay()
        {

            // When disconnected, the power field carries the connection text and the current field
            // is cleared. The tooltip keeps its last value.
            if (_connectionState != null && !_connectionState.Connected)
            {
                DisplayPower = _connectionState.ConnectionText;
                DisplayCurrent = "";
            }
            else
            {
                char micorChar = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Micro);
                // The character from UnicodeHelper sits in the custom format between the number
                // and the unit. A current of 12.3 gives "12.30", then that character, then "mA".
                DisplayCurrent = _status.ActualCurrent.ToString(string.Format("0.00{0}mA", micorChar));

                // Zero power is handled separately because Math.Log10(0) is negative infinity,
                // which cannot be cast to decimal.
                if (_status.ActualPower != decimal.Zero)
                {
                    // Converts mW to dBm as 10*log10(P). For example, 2 mW gives 10 * 0.30103,
                    // about 3.01 dBm, and 0.5 mW gives about -3.01 dBm.
                    decimal decibels = (decimal)10 * (decimal)Math.Log10((double)_status.ActualPower);

                    // Only the dBm mode shows decibels. The mW and mA modes both show power in mW
                    // here.
                    DisplayPower = (_status.DisplayMode == LaserSourceCLI.DisplayModeSettings.ControlDisplayModes.dBm) ? 
                                    decibels.ToString(string.Format("0.00{0}dBm", micorChar)) :
                                    _status.ActualPower.ToString(string.Format("0.00{0}mW", micorChar));

                    // Format slots are {0} newline, {1} the UnicodeHelper character, {2} target,
                    // {3} power, {4} current and {5} decibels, giving a four-line tooltip.
                    DisplayTooltip = string.Format("Target: {2:0.00}{1}mW{0}Power: {3:0.00}{1}mW{0}Current: {4:0.00}{1}mA{0}Decibels: {5:0.00}{1}dBm",
                                        Environment.NewLine,
                                        micorChar,
                                        _status.SetPower,
                                        _status.ActualPower,
                                        _status.ActualCurrent,
                                        decibels);
                }
                else
                {
                    // At zero power the dBm reading and the tooltip show the placeholder -.--
                    // instead of a number, while the mW form still prints 0.00.
                    string dBString = "-.--";
                    DisplayPower = (_status.DisplayMode == LaserSourceCLI.DisplayModeSettings.ControlDisplayModes.dBm) ? 
                                        string.Format("-.--{0}dBm", micorChar) :
                                        _status.ActualPower.ToString(string.Format("0.00{0}mW", micorChar));

                    DisplayTooltip = string.Format("Target: {2:0.00}{1}mW{0}Power: {3:0.00}{1}mW{0}Current: {4:0.00}{1}mA{0}Decibels: {5}{1}dBm",
                                        Environment.NewLine,
                                        micorChar,
                                        _status.SetPower,
                                        _status.ActualPower,
                                        _status.ActualCurrent,
                                        dBString);

                }            
            }
        }

        #endregion // Methods

        #region Properties

        public ConnectionState State
        {
            get { return _connectionState; }
        }

        public string DisplayPower
        {
            get
            {
                return _displayPower;
            }
            set
            {
                _displayPower = value;
                RaisePropertyChanged(() => DisplayPower);
            }
        }

        public string DisplayCurrent
        {
            get
            {
                return _displayCurrent;
            }
            set
            {
                _displayCurrent = value;
                RaisePropertyChanged(() => DisplayCurrent);
            }
        }

        public string DisplayTooltip
        {
            get
            {
                return _displayTooltips;
            }
            set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }
        
        public uint Status
        {
            get
            {
                return _status.Status;
            }
        }


        /// <summary>
        /// The cast to int drops the fractional milliamps, so 12.7 becomes 12. DisplayCurrent still
        /// keeps two decimals.
        /// </summary>
        public int ActualCurrent
        {
            get
            {
                return (int)_status.ActualCurrent;
            }
        }

        public decimal ActualPower
        {
            get
            {
                return _status.ActualPower;
            }
        }


        public decimal SetPower
        {
            get
            {
                return _status.SetPower;
            }
        }

        /// <summary>
        /// Returns false for every snapshot.
        /// </summary>
        public bool IsInError
        {
            get
            {
                return false;
            }
        }

        public bool ClosedLoop
        {
            get
            {
                return _status.ClosedLoop;
            }
        }

        public bool KeyEnabled
        {
            get
            {
                return _status.KeyEnabled;
            }
        }

        public bool SafetyInterlockEnabled
        {
            get
            {
                return _status.SafetyInterlockEnabled;
            }
        }

       
        /// <summary>
        /// The setter ignores the assigned value and toggles the laser. It sends SetOff when the
        /// snapshot says the laser is enabled, and SetOn otherwise.
        /// </summary>
        public bool LaserEnabled
        {
            get
            {
                return _status.LaserEnabled;
            }
            set
            {
                if (_status.LaserEnabled)
                {
                    _laserSource.Device.SetOff();
                }
                else
                {
                    _laserSource.Device.SetOn();
                }
            }
        }



        public DisplayModeSettings.ControlDisplayModes DisplayMode
        {
            get
            {
                return _status.DisplayMode;
            }
        }

        /// <summary>
        /// Active only when the interlock, key and laser flags are all set in the current snapshot.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return SafetyInterlockEnabled && KeyEnabled && LaserEnabled;
            }
        }

        /// <summary>
        /// Sends a unit change only when the mode differs from the snapshot and a connected device
        /// exists. _laserSource is checked first, so an instance without a model never reads the
        /// absent connection state.
        /// </summary>
        private void UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes mode)
        {
            if (_status.DisplayMode != mode && (_laserSource != null && _connectionState.Connected))
            {
                _laserSource.Device.SetDisplayUnits(mode);
            }
        }


        /// <summary>
        /// Radio-style setter: assigning false does nothing, and assigning true requests mA mode.
        /// IsMilliWatts and IsMilliDB below work the same way.
        /// </summary>
        public bool IsMilliAmps
        {
            get
            {
                return (_status.DisplayMode == DisplayModeSettings.ControlDisplayModes.mA);
            }
            set
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.mA);
                }
            }
        }

        public bool IsMilliWatts
        {
            get
            {
                return (_status.DisplayMode == DisplayModeSettings.ControlDisplayModes.mW);
            }
            set
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.mW);
                }
            }
        }

        public bool IsMilliDB
        {
            get
            {
                return (_status.DisplayMode == DisplayModeSettings.ControlDisplayModes.dBm);
            }
            set
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.dBm);
                }
            }
        }

        #endregion // Properties
    }
}
