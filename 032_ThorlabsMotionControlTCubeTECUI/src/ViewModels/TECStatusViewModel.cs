/*
 * Turns TEC status snapshots into bindable properties and display strings for a status panel, and
 * forwards enable and display-mode choices to the device model. UpdateStatus stores a new snapshot
 * only when it differs from the current one, raises change notifications for every derived
 * property, then rebuilds the strings in SetDisplay. When built with a model and connection state,
 * connection changes also trigger SetDisplay, and a disconnected state replaces the reading with
 * the connection text. The enable and display-mode setters send commands to the model without
 * changing the stored snapshot, so the UI follows only once a later status reports the change.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class TECStatusViewModel : ObservableObject
    {
        private readonly TCubeTECModel _tec;
        private TECStatus _status;
        private string _displayString;
        private string _setDisplayString;
        private string _displayTooltips;
        private string _displayUnits;
        private readonly ConnectionState _connectionState;

        public TECStatusViewModel(TCubeTECModel tec, ConnectionState connectionState)
        {
            _connectionState = connectionState;

            // Redraws on every connection change so the panel switches between the connection text
            // and the readings without waiting for a new status.
            _connectionState.StateChanged += (e,v) =>
            {
                SetDisplay();
            };

            // Starts from a default snapshot so SetDisplay and the getters have a status to read
            // before the first UpdateStatus.
            _status = new TECStatus();
            _tec = tec;
        }

        /// <summary>
        /// This constructor leaves the model and connection state null, so SetDisplay always shows
        /// the readings.
        /// </summary>
        public TECStatusViewModel(TECStatus status)
        {
            _status = status;
        }

        public virtual void UpdateStatus(TECStatus status)
        {
            // Comparing with Equals stops repeated identical snapshots from raising notifications
            // and rebuilding the strings.
            if (!status.Equals(_status))
            {
                _status = status;
           
                RaisePropertyChanged(() => Status);
                RaisePropertyChanged(() => DisplayMode);

                RaisePropertyChanged(() => IsActualTemp);
                RaisePropertyChanged(() => IsSetTemp);
                RaisePropertyChanged(() => IsCombinedActualTemp);
                RaisePropertyChanged(() => IsTempDiff);
                RaisePropertyChanged(() => IsActualCurrent);
                RaisePropertyChanged(() => IsInError);
                RaisePropertyChanged(() => IsActive);
                RaisePropertyChanged(() => ActualCurrent);
                RaisePropertyChanged(() => ActualValue);
                RaisePropertyChanged(() => TempDiff);
                RaisePropertyChanged(() => SetValue);
                RaisePropertyChanged(() => IsEnabled);
               
                SetDisplay();
            }
        }

        private void SetDisplay()
        {
            // Only the main string is replaced when disconnected; SetDisplayString and
            // DisplayTooltip keep their last values.
            if (_connectionState != null && !_connectionState.Connected)
            {
                DisplayString = _connectionState.ConnectionText;
                return;
            }

            Boolean showDegreesSymbol = true;

            DisplayUnits = TECLimits.Units(_status.SensorType);

            // For the NTC_8 sensor type the degree sign is left out of every string below, leaving
            // the value and DisplayUnits only.
            if(_status.SensorType == TECLimits.SensorTypes.NTC_8)
            {
                showDegreesSymbol = false;
            }

            switch (DisplayMode)
            {
                // ActualTemp and SetTemp share one branch and both format ActualValue; for
                // example, 25.126 gives "25.13" followed by the degree sign and the units.
                case DisplayModeSettings.ControlDisplayModes.ActualTemp:
                case DisplayModeSettings.ControlDisplayModes.SetTemp:
                    DisplayString = (ActualValue.ToString("0.00") + (showDegreesSymbol?UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Degree).ToString() : "")) + DisplayUnits;
                    break;
                case DisplayModeSettings.ControlDisplayModes.ActualCurrent:
                    DisplayString = ActualCurrent.ToString("0" + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Degree).ToString() + SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.PrefixMilli) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.QuantityAmpereCurrent));
                    break;
                // TempDiff is actual minus set, so the sign shows the direction: actual 24.80 and
                // set 25.00 show "-0.20" with the degree sign and units.
                case DisplayModeSettings.ControlDisplayModes.TempDifference:
                    DisplayString = (TempDiff.ToString("0.00") + (showDegreesSymbol ? UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Degree).ToString() : "")) + DisplayUnits;
                    break;

            }

            // Built after the switch whatever the display mode, so the set-point string stays
            // current in every mode.
            SetDisplayString = (SetValue.ToString("0.00") + (showDegreesSymbol ? UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Degree).ToString() : "")) + DisplayUnits;

            // The target uses the format 0.###, so 25.5 appears as "25.5" and 25.1234 as "25.123",
            // while the actual value and difference always show two decimals.
            DisplayTooltip = $"Target: {_status.SetValue:0.###} {DisplayUnits}{Environment.NewLine}Actual: {_status.ActualValue:0.00} {DisplayUnits}{Environment.NewLine}Difference: {TempDiff:0.00} {DisplayUnits}{Environment.NewLine}Current: {_status.ActualCurrent:0} mA";
        }

        public ConnectionState State
        {
            get { return _connectionState; }
        }

        public string DisplayString
        {
            get { return _displayString; }
            set
            {
                _displayString = value;
                RaisePropertyChanged(() => DisplayString);
            }
        }

        public string SetDisplayString
        {
            get { return _setDisplayString; }
            set
            {
                _setDisplayString = value;
                RaisePropertyChanged(() => SetDisplayString);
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

        public string DisplayUnits
        {
            get { return _displayUnits; }
            set
            {
                _displayUnits = value;
                RaisePropertyChanged(() => DisplayUnits);
            }
        }

        public UInt32 Status
        {
            get { return _status.Status; }
        }

        public int ActualCurrent
        {
            get { return _status.ActualCurrent; }
        }

        public decimal TempDiff
        {
            get { return _status.ActualValue- _status.SetValue; }
        }

        public decimal ActualValue
        {
            get { return _status.ActualValue;  }
        }

        public decimal SetValue
        {
            get { return _status.SetValue; }
        }
        

        public bool IsInError
        {
            get { return false; }
        }

        /// <summary>
        /// The setter ignores the assigned value and toggles: it disables the device when the
        /// snapshot says enabled and enables it otherwise. The getter keeps the old state until a
        /// new status arrives.
        /// </summary>
        public bool IsEnabled
        {
            get { return _status.TECEnabled; }
            set
            {
                if (_status.TECEnabled)
                {
                    _tec.DisableDevice();
                }
                else
                {
                    _tec.EnableDevice();
                }
            }
        }
        public DisplayModeSettings.ControlDisplayModes DisplayMode
        {
            get { return _status.DisplayMode; }
        }

        public bool IsActive
        {
            get { return IsEnabled; }
        }

        /// <summary>
        /// Sends the mode only when it differs from the snapshot and a model is present and
        /// connected; the snapshot itself is not changed here.
        /// </summary>
        private void UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes mode)
        {
            if (_status.DisplayMode != mode)
            {
                if (_tec != null && _connectionState.Connected)
                {
                    _tec.SetDisplayMode(mode);
                }
            }
        }
        public bool IsActualCurrent
        {
            get { return _status.DisplayMode == DisplayModeSettings.ControlDisplayModes.ActualCurrent; }
            // Only true is acted on; assigning false is ignored, so deselecting an option never
            // sends a command.
            set 
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.ActualCurrent);
                }
            }
        }
        public bool IsTempDiff
        {
            get { return _status.DisplayMode == DisplayModeSettings.ControlDisplayModes.TempDifference; }
            set 
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.TempDifference);
                }
            }
        }
        public bool IsActualTemp
        {
            get { return _status.DisplayMode == DisplayModeSettings.ControlDisplayModes.ActualTemp; }
            set 
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.ActualTemp);
                }
            }
        }
        /// <summary>
        /// True for both temperature modes, matching the shared branch in SetDisplay.
        /// </summary>
        public bool IsCombinedActualTemp
        {
            get { return (IsActualTemp || IsSetTemp); }
        }
        public bool IsSetTemp
        {
            get { return _status.DisplayMode == DisplayModeSettings.ControlDisplayModes.SetTemp; }
            set 
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.ControlDisplayModes.SetTemp);
                }
            }
        }
    }
}
