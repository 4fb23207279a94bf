/*
 * Drives the laser set-point control in two modes, chosen by the ClosedLoop flag of the device
 * status. Closed loop sets power in microwatts, capped at the TIA range maximum times the
 * calibration factor. Open loop sets current in milliamps, capped at the maximum laser diode
 * current. Initialize stores the model, then UpdateMode copies the mode and calls UpdateDisplay to
 * recompute the limits, step, units and label strings. SetLaserSetPoint sends Target to the model
 * and echoes it into CurrentSetPower. The methods that use the model check it for null first,
 * except Initialize and UpdateSettingsOptions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    public class PowerControlViewModel : SetTargetViewModel
    {
        #region Fields
        /// <summary>
        /// Target starts at 0.01 and keeps that value until Initialize replaces it with the
        /// device's set point.
        /// </summary>
        private decimal _targetValue = 0.01m;
        private TCubeLaserDiodeModel _laserDiodeModel;

        /// <summary>
        /// The unit suffix is shared by RangeStr and TargetToolTip. It stays empty until
        /// UpdateDisplay picks microwatts or milliamps, so the tooltip shows no unit before then.
        /// </summary>
        string _units = "";
        private decimal _minimumValue;
        private decimal _maximumValue;
        private decimal _stepValue;
        private string _modeString;
        private string _rangeString;
        private string _polarityString;
        private string _TIARangeString;
        private string _maxCurrentString;
        private decimal _currentSetPoint;
        protected bool _connected;
        private bool _isOpen; 
        #endregion

        #region Methods
        /// <summary>
        /// The model must be stored first, because UpdateMode and UpdateDisplay do nothing while it
        /// is null. Both the displayed set power and the editable Target then start from the set
        /// point read from the device.
        /// </summary>
        public void Initialize(TCubeLaserDiodeModel laserDiodeModel)
        {
            _laserDiodeModel = laserDiodeModel;
            UpdateMode(_laserDiodeModel.Status);
            UpdateSettingsOptions();
            CurrentSetPower = _laserDiodeModel.GetLaserSetPoint();
            Target = _laserDiodeModel.GetLaserSetPoint();
        }
        /// <summary>
        /// TargetToolTip has no setter, so its change notification is raised only here and in the
        /// Target setter.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => MinValue);
            RaisePropertyChanged(() => MaxValue);
            RaisePropertyChanged(() => StepValue);
            RaisePropertyChanged(() => TargetToolTip);
        }
        /// <summary>
        /// This does nothing until Initialize has supplied the model. The displayed set point is
        /// taken from Target as it was sent, not read back from the device.
        /// </summary>
        public void SetLaserSetPoint()
        {
            if (_laserDiodeModel != null)
            {
                //set
                if (_laserDiodeModel.Status.ClosedLoop)
                {
                    _laserDiodeModel.SetLaserSetPoint(Target);
                }
                else
                {
                    _laserDiodeModel.SetLaserSetPoint(Target);
                }
                //get setpoint for display.
                CurrentSetPower = Target; 
            }
        }
        #endregion

        #region Bindable Properties
        /// <summary>
        /// UpdateMode copies this from the device status. It picks the branch in UpdateDisplay and
        /// the unit in CurrentSetPowerStr.
        /// </summary>
        public bool ClosedLoop { get; set; }
        public void UpdateDisplay()
        {
            if (_laserDiodeModel != null)
            {
                // The lower limit is zero in both modes.
                MinValue = 0.00m;
                if (ClosedLoop)
                {
                    // The power ceiling scales with the calibration factor: if TIAMax gave 5 for
                    // the current range and the factor were 2, MaxValue would be 10 µW.
                    decimal wAMax = _laserDiodeModel.GetWACalibFactor();
                    MaxValue = LaserDiodeFactors.TIAMax(_laserDiodeModel.Status.TIARange) * wAMax;
                    _units = SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Micro) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Watt);
                    ModeStr = "Set Power:";
                    // The 0.## format keeps up to two decimals, so a maximum of 12.345 shows as
                    // "Range: 0 to 12.35" followed by the helper's whitespace character and µW.
                    RangeStr = "Range: 0 to " + string.Format("{0:0.##}", MaxValue) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Whitespace).ToString() + _units;
                    Target = _laserDiodeModel.GetLaserSetPoint();
                    // The step is recomputed from the new range each time, so the spinner's
                    // increment follows the range.
                    StepValue = Utility.GetBestStep(MinValue, MaxValue);
                }
                else
                {
                    ModeStr = "Set Current:";
                    MaxValue = LaserDiodeFactors.MaxLaserDiodeCurrent();
                    _units = SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Milli) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Amp);
                    // The 0.# format keeps at most one decimal, so 150.25 would show as 150.3
                    // before the mA suffix.
                    RangeStr = "Range: 0 to " + string.Format("{0:0.#}", MaxValue) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Whitespace).ToString() + _units;
                    Target = _laserDiodeModel.GetLaserSetPoint();
                    StepValue = Utility.GetBestStep(MinValue, MaxValue);
                }
                // The limits, step and tooltip are re-announced together after both branches so
                // the view picks up the new range as a whole.
                UpdateProperties();
            }
        }
        /// <summary>
        /// Only ClosedLoop and the TIA range text come from laserStatus. UpdateDisplay reads the
        /// TIA range for the power ceiling from the model's own Status, and Initialize passes that
        /// same Status here.
        /// </summary>
        public void UpdateMode(LaserDiodeStatus laserStatus)
        {
            if (_laserDiodeModel != null)
            {
                ClosedLoop = laserStatus.ClosedLoop;
                LaserDiodeStatus.TIA_Ranges tiaValue = laserStatus.TIARange;
                
                //UpdateViewModel
                UpdateDisplay();
                // The TIA range label is the string attribute attached to the enum value.
                TIARangeStr = EnumAttribute.GetStringValue(tiaValue);
            }
        }
        /// <summary>
        /// This has no null check on the model, so it must only run after Initialize has stored it.
        /// </summary>
        public void UpdateSettingsOptions()
        {
            PolarityStr = EnumAttribute.GetStringValue(_laserDiodeModel.GetPolarity());
            // A limit of 250 is shown as "250.0 mA".
            MaxCurrentStr = string.Format("{0:0.0} mA", _laserDiodeModel.GetLaserDiodeMaxCurrentLimit());
        }
        /// <summary>
        /// Gets and sets the target position from/to the UI view
        /// </summary>
        public decimal Target
        {
            get
            {
                return _targetValue;
            }
            // The tooltip is derived from Target, so its notification is raised alongside.
            set
            {
                _targetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => TargetToolTip);
            }
        }

        public bool Connected
        {
            get
            {
                return _connected;
            }
            set
            {
                _connected = value;
                RaisePropertyChanged(() => Connected);
            }
        }

        /// <summary>
        /// minimum step value
        /// </summary>
        public decimal MinValue
        {
            get
            {
                return _minimumValue;
            }
            set
            {
                _minimumValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        /// <summary>
        /// maximum step value
        /// </summary>
        public decimal MaxValue
        {
            get
            {
                return _maximumValue;
            }
            set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        /// <summary>
        /// get the step size
        /// </summary>
        public decimal StepValue
        {
            get
            {
                return _stepValue;
            }
            set
            {
                _stepValue = value;
                RaisePropertyChanged(() => StepValue);
            }
        }

        /// <summary>
        /// The text is Target with two decimals, the helper's whitespace character, then the
        /// current unit. For example, 12.5 in open loop shows as 12.50 mA.
        /// </summary>
        public string TargetToolTip
        {
            get
            {
                return string.Format("{0:0.00}", Target) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Whitespace).ToString() + _units;
            }
        }
        /// <summary>
        /// Displays the Set mode (Current or Power)
        /// </summary>
        public string ModeStr
        {
            get
            {
                return _modeString;
            }
            set
            {
                _modeString = value;
                RaisePropertyChanged(() => ModeStr);
            }
        }
        /// <summary>
        /// Displays the output Range
        /// </summary>
        public string RangeStr
        {
            get
            {
                return _rangeString;
            }
            set
            {
                _rangeString = value;
                RaisePropertyChanged(() => RangeStr);
            }
        }
        /// <summary>
        /// Displays the Polarity
        /// </summary>
        public string PolarityStr
        {
            get
            {
                return _polarityString;
            }
            set
            {
                _polarityString = value;
                RaisePropertyChanged(() => PolarityStr);
            }
        }
        /// <summary>
        /// Displays the TIA gain Range selected on the unit.
        /// </summary>
        public string TIARangeStr
        {
            get
            {
                return _TIARangeString;
            }
            set
            {
                _TIARangeString = value;
                RaisePropertyChanged(() => TIARangeStr);
            }
        }
        /// <summary>
        /// Display the Max Current
        /// </summary>
        public string MaxCurrentStr
        {
            get
            {
                return _maxCurrentString;
            }
            set
            {
                _maxCurrentString = value;
                RaisePropertyChanged(() => MaxCurrentStr);
            }
        }
        public decimal CurrentSetPower
        {
            get
            {
                return _currentSetPoint;
            }
            // The formatted text depends on this value, so both notifications are raised together.
            set
            {
                _currentSetPoint = value;
                RaisePropertyChanged(() => CurrentSetPower); 
                RaisePropertyChanged(() => CurrentSetPowerStr);
            }
        }
        /// <summary>
        /// The unit follows ClosedLoop at the time of reading, so 12.34 shows as "12.3 µW" in
        /// closed loop and "12.3 mA" otherwise.
        /// </summary>
        public string CurrentSetPowerStr
        {
            get
            {
                if (ClosedLoop)
                    return  _currentSetPoint.ToString("0.# \u00b5W");
                else
                    return  _currentSetPoint.ToString("0.# mA");
            }
        }
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        } 
        #endregion
    }
}
