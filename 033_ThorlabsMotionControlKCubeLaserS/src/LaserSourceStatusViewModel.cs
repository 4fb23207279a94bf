/*
 * Turns laser source status snapshots into bound display properties and formatted power, current
 * and tooltip text, and switches the laser through the device model. UpdateStatus is the entry
 * point for new readings: when a snapshot differs from the stored one, it replaces it, notifies
 * every derived property and calls UpdateDisplay. UpdateDisplay also runs on each connection state
 * change and on each unit switch, so the text follows the latest status, connection and unit
 * choice. The unit flag setters keep milliwatts and dBm from both being true, and selecting
 * milliamps clears both power units.
 */
namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using Model;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.KCube.LaserSourceCLI;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.WPF;

    public class LaserSourceStatusViewModel : ObservableObject
    {
        private readonly KCubeLaserSourceModel _laserSource;
        private LaserSourceStatus _status;
        private string _displayPower;
        private string _displayCurrent;
        private string _displayTooltips;
        /// <summary>
        /// Only the three unit setters below change these flags, and none of them leaves milliwatts
        /// and dBm both true.
        /// </summary>
        private bool _isMilliAmps;
        private bool _isMilliWatts;
        private bool _isMilliDB;
        private readonly ConnectionState _connectionState;


        public LaserSourceStatusViewModel(KCubeLaserSourceModel laserSource, ConnectionState connectionState)
        {
            // Assigned before the unit setters run, because each setter calls UpdateDisplay, which
            // reads the connection state and _status.
            _connectionState = connectionState;
            // Re-renders on each connection change, so a lost connection replaces the power text
            // with the connection text.
            _connectionState.StateChanged += (e, x) => UpdateDisplay();
            // A default status gives UpdateDisplay something to format before the first
            // UpdateStatus call.
            _status = new LaserSourceStatus();
            _laserSource = laserSource;
            // Setting milliwatts and then milliamps leaves milliamps true and both power flags
            // false, so power is shown in mW until dBm is chosen.
            IsMilliWatts = true;
            IsMilliAmps = true;
        }

        /// <summary>
        /// This constructor sets neither the connection state nor the device, so UpdateDisplay
        /// always shows the readings and the LaserEnabled setter needs the other constructor.
        /// </summary>
        public LaserSourceStatusViewModel(LaserSourceStatus status)
        {
            _status = status;
        }

        public virtual void UpdateStatus(LaserSourceStatus status)
        {
            // Equals on the snapshot gates all notifications, so a repeated identical reading
            // causes no UI update.
            if (!status.Equals(_status))
            {
                _status = status;
                RaisePropertyChanged(() => Status);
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
            // Applies only when a connection state exists and reports disconnected; the current
            // text is cleared and the tooltip keeps its last value.
            if (_connectionState != null && !_connectionState.Connected)
            {
                DisplayPower = _connectionState.ConnectionText;
                DisplayCurrent = "";
                return;
            }

            // The character from UnicodeHelper sits between number and unit in each string below,
            // and letters such as m, A, W, d and B are copied literally by the custom numeric
            // format.
            char unicodeChar = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MathMu);
            // Current always uses two decimals, e.g. 12.345 becomes 12.35 followed by the unit,
            // whatever unit flag is set.
            DisplayCurrent = _status.ActualCurrent.ToString($"0.00{unicodeChar}mA");
            // Zero is split off because Math.Log10(0) is negative infinity, which cannot be
            // converted to decimal.
            if (_status.ActualPower != 0)
            {
                // Converts mW to dBm: 2.5 mW gives 10 * log10(2.5) = 3.98 dBm, and 1 mW gives 0.00
                // dBm.
                decimal db = 10 * ((decimal)Math.Log10((double)_status.ActualPower));
                DisplayPower = IsMilliDB ? db.ToString($"0.00{unicodeChar}dBm") : _status.ActualPower.ToString($"0.00{unicodeChar}mW");
                DisplayTooltip = $"Target: {_status.SetPower:0.00}{unicodeChar}mW" + Environment.NewLine +
                                 $"Power: {_status.ActualPower:0.00}{unicodeChar}mW" + Environment.NewLine +
                                 $"Current: {_status.ActualCurrent:0.00}{unicodeChar}mA" + Environment.NewLine +
                                 $"Decibels: {db:0.00}{unicodeChar}dBm";
            }
            else
            {
                // With zero power the dBm value is undefined, so dashes replace the number in both
                // the display and the tooltip.
                DisplayPower = IsMilliDB ? $"-.--{unicodeChar}dBm" : _status.ActualPower.ToString($"0.00{unicodeChar}mW");
                DisplayTooltip = $"Target: {_status.SetPower:0.00}{unicodeChar}mW" + Environment.NewLine +
                                 $"Power: {_status.ActualPower:0.00}{unicodeChar}mW" + Environment.NewLine +
                                 $"Current: {_status.ActualCurrent:0.00}{unicodeChar}mA" + Environment.NewLine +
                                 $"Decibels: {"-.--"}{unicodeChar}dBm";
            }
        }

        public ConnectionState State => _connectionState;

        public string DisplayPower
        {
            get => _displayPower;
            set
            {
                _displayPower = value;
                RaisePropertyChanged(() => DisplayPower);
            }
        }

        public string DisplayCurrent
        {
            get => _displayCurrent;
            set
            {
                _displayCurrent = value;
                RaisePropertyChanged(() => DisplayCurrent);
            }
        }

        public string DisplayTooltip
        {
            get => _displayTooltips;
            set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        public uint Status => _status.Status;

        /// <summary>
        /// The cast truncates toward zero, so 12.7 mA reads as 12.
        /// </summary>
        public int ActualCurrent => (int)_status.ActualCurrent;

        public decimal ActualPower => _status.ActualPower;

        public decimal SetPower => _status.SetPower;

        public bool IsInError => false;

        public bool ClosedLoop => _status.ClosedLoop;
        public bool KeyEnabled => _status.KeyEnabled;
        public bool SafetyInterlockEnabled => _status.SafetyInterlockEnabled;
        public bool LaserEnabled
        {
            get
            {
                return _status.LaserEnabled;
            }
            set
            {
                // The assigned value is not read: the setter sends SetOff when the last status
                // reports the laser on and SetOn otherwise, and the getter changes only after the
                // next UpdateStatus.
                if (_status.LaserEnabled)
                    _laserSource.Device.SetOff();
                else
                    _laserSource.Device.SetOn();
            }
        }

        /// <summary>
        /// True only while interlock, key and laser enable are all reported set.
        /// </summary>
        public bool IsActive => SafetyInterlockEnabled && KeyEnabled && LaserEnabled;

        public bool IsMilliAmps
        {
            get => _isMilliAmps;
            set
            {
                if (value)
                {
                    // Choosing milliamps clears both power units.
                    _isMilliAmps = true;
                    _isMilliDB = false;
                    _isMilliWatts = false;
                }
                else
                {
                    _isMilliAmps = false;
                    // Leaving milliamps falls back to milliwatts unless dBm was already selected,
                    // in which case dBm stays.
                    _isMilliWatts = !_isMilliDB;
                }

                RaisePropertyChanged(() => IsMilliWatts);
                RaisePropertyChanged(() => IsMilliDB);
                RaisePropertyChanged(() => IsMilliAmps);
                UpdateDisplay();
            }
        }

        public bool IsMilliWatts
        {
            get => _isMilliWatts;
            set
            {
                // Milliwatts and dBm are set as opposites, and either assignment clears milliamps,
                // even when the value is false.
                _isMilliWatts = value;
                _isMilliDB = !value;
                _isMilliAmps = false;
                RaisePropertyChanged(() => IsMilliWatts);
                RaisePropertyChanged(() => IsMilliDB);
                RaisePropertyChanged(() => IsMilliAmps);
                UpdateDisplay();
            }
        }

        public bool IsMilliDB
        {
            get => _isMilliDB;
            set
            {
                _isMilliDB = value;
                _isMilliWatts = !value;
                _isMilliAmps = false;
                RaisePropertyChanged(() => IsMilliWatts);
                RaisePropertyChanged(() => IsMilliDB);
                RaisePropertyChanged(() => IsMilliAmps);
                UpdateDisplay();
            }
        }
    }
}
