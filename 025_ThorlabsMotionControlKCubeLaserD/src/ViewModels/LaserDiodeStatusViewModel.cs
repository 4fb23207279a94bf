/*
 * Turns laser diode status snapshots into bindable flags, readings and formatted display strings
 * for the laser panel. UpdateStatus swaps in a new snapshot, raises change notifications for the
 * status-derived properties when the Status word differs, and then rebuilds the display strings
 * through UpdateDisplay. UpdateDisplay also reruns when the connection state changes and when the
 * power unit is switched between dBm and mW. The ConstP, ConstI and LaserEnabled setters store
 * nothing: they send commands to the device through the model, and their getters change only when
 * a later snapshot reaches UpdateStatus.
 */
using System;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class LaserDiodeStatusViewModel : ObservableObject
    {
        /// <summary>
        /// Used only by the ConstP, ConstI and LaserEnabled setters to send commands to the device.
        /// </summary>
        readonly KCubeLaserDiodeModel _laserDiode;

        /// <summary>
        /// Latest snapshot that every read-only property reads through; it is replaced only in
        /// UpdateStatus.
        /// </summary>
        LaserDiodeStatus _status;

        private string _displayPower = null;
        private string _displayLaserDiodeCurrent = null;
        private string _displayPhotoCurrent = null;
        private string _displayVoltage = null;
        private string _displayTooltips = null;

        /// <summary>
        /// Null when the status-only constructor is used, and UpdateDisplay then formats readings
        /// as if connected.
        /// </summary>
        private readonly ConnectionState _connectionState;

        public LaserDiodeStatusViewModel(KCubeLaserDiodeModel laserDiode, ConnectionState connectionState)
        {

            _connectionState = connectionState;
            // Reformats on every connection change, so a disconnect replaces the readings with the
            // connection text straight away.
            _connectionState.StateChanged += (e, aa) =>
            {
                UpdateDisplay();
            };
            PowerUnits = LaserDiodeStatus.PowerUnits.mW;

            // An empty snapshot gives UpdateStatus something to compare the first real status
            // against, so no null check is needed there.
            _status = new LaserDiodeStatus();
            _laserDiode = laserDiode;
            
        }

        /// <summary>
        /// This constructor leaves the connection state and device model unset, so UpdateDisplay
        /// always shows the readings and the ConstP, ConstI and LaserEnabled setters need the
        /// other constructor.
        /// </summary>
        public LaserDiodeStatusViewModel(LaserDiodeStatus status)
        {
            PowerUnits = LaserDiodeStatus.PowerUnits.mW;
            _status = status;
        }

        /// <summary>
        /// The status argument must not be null, because Equals is called on it. An identical
        /// snapshot returns false and leaves the display untouched. Otherwise the display is
        /// rebuilt, and the result is true only when the control mode (ConstP) or TIARange changed.
        /// </summary>
        public virtual bool UpdateStatus(LaserDiodeStatus status)
        {
            if (status.Equals(_status))
            {
                return false;
            }

            // Computed before _status is replaced, because it compares the old snapshot with the
            // new one.
            var raisePowerUpdate = ((status.ConstP != _status.ConstP) || (status.TIARange != _status.TIARange));
            var oldStatus = _status.Status;
            _status = status;
            // The property notifications below fire only when the Status word changes. A snapshot
            // that differs only in its readings still refreshes the Display strings through
            // UpdateDisplay.
            if (oldStatus != _status.Status)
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
                RaisePropertyChanged(() => ConstP);
                RaisePropertyChanged(() => ConstI);
                RaisePropertyChanged(() => OpenCircuit);
                RaisePropertyChanged(() => CurrentLimitReached);
                RaisePropertyChanged(() => TIA_UnderLimit);
                RaisePropertyChanged(() => TIA_OverLimit);
            }

            UpdateDisplay();
            return raisePowerUpdate;

        }

        public void UpdateDisplay()
        {
            // While disconnected, the power field shows the connection text and the other readings
            // are blanked. Only DisplayPower keeps any content.
            if (_connectionState != null && !_connectionState.Connected)
            {
                DisplayPower = _connectionState.ConnectionText;
                DisplayVoltage = "";
                DisplayPhotoCurrent = "";
                DisplayLaserDiodeCurrent = "";
                return;
            }

            // These characters are placed inside the custom numeric format strings, where .NET
            // copies them as literal text between the number and the unit.
            var microSymbol = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Mu);
            var omegaSymbol = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Omega_Lower);
            // A voltage of 3.456 is rounded to two decimals, giving 3.46 followed by the symbol
            // and V.
            DisplayVoltage = _status.ActualVoltage.ToString(string.Format("0.00{0}V", microSymbol));
            DisplayLaserDiodeCurrent = _status.ActualCurrent.ToString(string.Format("0.0000{0}mA", microSymbol));

            // In constant-current mode, power and photocurrent are shown as dashes in the unit
            // currently selected. The readings are not shown.
            if (_status.ConstI)
            {
                DisplayPower = IsDb ? string.Format("-.--{0}dBm", microSymbol) : string.Format("-.--{0}mW", microSymbol);
                DisplayPhotoCurrent = string.Format("-.-{0}{1}A", microSymbol, omegaSymbol);
                return;
            }

            // A negative photocurrent is shown as the infinity sign with "lim" in both the
            // photocurrent and power fields. No number is formatted.
            if (_status.PhotoCurrent < 0)
            {
                var positiveInfinity = UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.PositiveInfinity);
                DisplayPhotoCurrent = string.Format("{0} lim", positiveInfinity);
                DisplayPower = string.Format("{0} lim", positiveInfinity);
                return;
            }

            DisplayPhotoCurrent = _status.PhotoCurrent.ToString(string.Format("0.0{0}{1}A", microSymbol, omegaSymbol));

            var power = _status.ActualPower;
            // Converts mW to dBm as 10·log10(P). For example, 1 mW gives 0.0000 and 2.5 mW gives
            // 3.9794. Zero or negative power has no logarithm, so dashes are shown instead.
            if (IsDb)
            {
                if (_status.ActualPower > 0)
                {
                    var dbPower = 10 * (decimal)Math.Log10((double) Math.Abs(power));
                    DisplayPower = dbPower.ToString(string.Format("0.0000{0}dBm", microSymbol));
                }
                else
                {
                    DisplayPower = string.Format("-.--{0}dBm", microSymbol);
                }
            }
            else
            {
                // In mW the power is shown with four decimals, so 2.5 becomes 2.5000.
                DisplayPower = power.ToString(string.Format("0.0000{0}mW", microSymbol));
            }
        }


        public ConnectionState State { get { return _connectionState; } }

        /// <summary>
        /// A plain auto-property: assigning it directly neither notifies nor reformats, unlike the
        /// IsDb and IsWatts setters.
        /// </summary>
        public LaserDiodeStatus.PowerUnits PowerUnits { get; set; }

        /// <summary>
        /// The Display setters notify on every assignment, even when the text is unchanged.
        /// </summary>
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

        public uint Status { get { return _status.Status; } }
        /// <summary>
        /// The int casts drop any fraction, so a reading of 12.9 appears here as 12. The Display
        /// strings keep the decimals.
        /// </summary>
        public int ActualCurrent { get { return (int)_status.ActualCurrent; } }
        public int ActualVoltage { get { return (int)_status.ActualVoltage; } }
        public int PhotoCurrent { get { return (int)_status.PhotoCurrent; } }
        public decimal ActualPower { get { return _status.ActualPower; } }
        public decimal LaserSetPoint { get { return _status.LaserSetPoint; } }

        public bool IsInError { get { return _status.IsError; }}
        /// <summary>
        /// Only a request for true while in constant-current mode sends SetConstP. False, or a
        /// request while already in ConstP, does nothing.
        /// </summary>
        public bool ConstP { get { return _status.ConstP; } set 
            { 
                if (value && _status.ConstI)
                {
                    _laserDiode.Device.SetConstP();
                }
            }
        }
        /// <summary>
        /// Mirrors ConstP: only a request for true while in constant-power mode sends SetConstI.
        /// </summary>
        public bool ConstI { get { return _status.ConstI; } set
            {
                if (value && _status.ConstP)
                {
                    _laserDiode.Device.SetConstI();
                }
            }
        }

        public bool KeyEnabled {
            get { return _status.KeyEnabled; }
        }

        public bool SafetyInterlockEnabled { get { return _status.SafetyInterlockEnabled; } }
        public bool CurrentLimitReached { get { return _status.CurrentLimitReached; } }

        public bool OpenCircuit { get { return _status.LaserOpenCircuit; } }
        public bool TIA_UnderLimit { get { return _status.TIA_UnderLimit; } }
        public bool TIA_OverLimit { get { return _status.TIA_OverLimit; } }
        /// <summary>
        /// The assigned value is ignored: the device is switched off if the last snapshot says
        /// enabled and switched on otherwise. Binding true while already on therefore turns the
        /// laser off.
        /// </summary>
        public bool LaserEnabled { get { return _status.LaserEnabled; } set
            {
                if (_status.LaserEnabled)
                {
                    _laserDiode.Device.SetOff();
                }
                else
                {
                    _laserDiode.Device.SetOn();
                }
            } 
        }


        /// <summary>
        /// True only when the interlock, the key and the laser enable flags are all set in the
        /// current snapshot.
        /// </summary>
        public bool IsActive { get { return SafetyInterlockEnabled && KeyEnabled && LaserEnabled; } }


        /// <summary>
        /// Assigning false is ignored. Switching back to mW happens only by setting IsWatts to
        /// true, and both flags are re-notified whichever one changes.
        /// </summary>
        public bool IsDb
        {
            get { return PowerUnits == LaserDiodeStatus.PowerUnits.Db; }
            set
            {
                if (value)
                {
                    PowerUnits = LaserDiodeStatus.PowerUnits.Db;
                    RaisePropertyChanged(() => IsDb);
                    RaisePropertyChanged(() => IsWatts);
                    UpdateDisplay();
                }
            }
        }

        public bool IsWatts
        {
            get { return PowerUnits == LaserDiodeStatus.PowerUnits.mW; }
            set
            {
                if (value)
                {
                    PowerUnits = LaserDiodeStatus.PowerUnits.mW;
                    RaisePropertyChanged(() => IsDb);
                    RaisePropertyChanged(() => IsWatts);
                    UpdateDisplay();
                }
            }
        }
    }
}
