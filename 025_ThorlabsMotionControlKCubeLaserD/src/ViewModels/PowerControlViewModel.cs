/*
 * Holds the set point a user edits for the laser diode and the range, units and text shown around
 * it, all read from a KCubeLaserDiodeModel. Initialize must run first: it stores the model, and
 * every other update method returns at once while the model is null. UpdateMode and
 * UpdateSettingsOptions both end in UpdateDisplay, which uses ConstP to pick constant power (range
 * from TIA range and calibration factor, milliwatts) or constant current (range from the maximum
 * current, milliamps). SetLaserSetPoint sends Target to the device and copies it into
 * CurrentSetPower, the value shown as applied.
 */
namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    using System;
    using System.Linq.Expressions;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
    using Thorlabs.MotionControl.Tools.Common;


    /// <summary>
    /// The power control view model.
    /// </summary>
    public class PowerControlViewModel : SetTargetViewModel
    {
        #region Fields
        
        /// Modes tring value
        private string _modeString;

        /// Range string value
        private string _rangeString;

        /// Polarity string value
        private string _polarityString;

        /// TIARange string value
        private string _TIARangeString;

        /// Maximum current string value
        private string _maxCurrentString;

        /// Current set point value
        private decimal _currentSetPoint;

        /// Maximum current limit value
        private int _maxCurrentLimit;

        /// connected
        protected bool _connected;

        /// Is open
        private bool _isOpen;

        /// format string
        private string _formatString;

        /// the max decimal places
        private int _maxDP;

        #endregion

        #region Public Methods

        /// <summary>
        /// The initialize.
        /// </summary>
        /// <param name="laserDiodeModel">
        /// The laser diode model.
        /// </param>
        public void Initialize(KCubeLaserDiodeModel laserDiodeModel)
        {
            // Runs before the model is stored because it only reads _polarity, which starts as
            // Negative, so PolarityStr has text before any device value is read.
            this.UpdatePolarityStr();

            // Must be set before the calls below, since UpdateMode, UpdateSettingsOptions and
            // UpdateDisplay each return early while _laserDiodeModel is null.
            this._laserDiodeModel = laserDiodeModel;

            // UpdateMode draws the display before MaxCurrentLimit has been read, so in current
            // mode MaxValue is briefly 0; UpdateSettingsOptions runs after it to load the limit
            // and redraw with the real range.
            this.UpdateMode(this._laserDiodeModel.Status);
            
            this.UpdateSettingsOptions(true);

            // Both values start from the device set point: CurrentSetPower is what is applied,
            // Target is what the user edits before applying.
            this.CurrentSetPower = this._laserDiodeModel.GetLaserSetPoint();
            this.Target = this._laserDiodeModel.GetLaserSetPoint();
        }

        /// <summary>
        /// The update properties.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            // Raises change for every bound target property in one place, including TargetToolTip,
            // IsTargetInvalid, TargetEnabled and CanApplyTarget, which UpdateDisplay never sets
            // directly; it is virtual, so an override can raise more.
            this.RaisePropertyChanged(() => this.MinValue);
            this.RaisePropertyChanged(() => this.MaxValue);
            this.RaisePropertyChanged(() => this.StepValue);
            this.RaisePropertyChanged(() => this.TargetToolTip);
            this.RaisePropertyChanged(() => this.IsTargetInvalid);
            this.RaisePropertyChanged(() => this.TargetEnabled);
            this.RaisePropertyChanged(() => this.CanApplyTarget);
        }

        /// <summary>
        /// The set target.
        /// </summary>
        public void SetLaserSetPoint()
        {
            // Without a model there is no device to write to, so Target and CurrentSetPower are
            // left as they are.
            if (this._laserDiodeModel == null)
            {
                return;
            }

            // Both branches send Target unchanged; its unit follows the range UpdateDisplay chose
            // for the mode, milliwatts in constant power and milliamps in constant current.
            if (this._laserDiodeModel.Status.ConstP)
            {
                this._laserDiodeModel.SetLaserSetPoint(this.Target);
            }
            else
            {
                this._laserDiodeModel.SetLaserSetPoint(this.Target);
            }

            // update Current SetPower
            this.CurrentSetPower = this.Target;
        }

        #endregion
        /// <summary>
        /// Gets or sets a value indicating whether ConstP.
        /// </summary>
        public bool ConstP { get; set; }

        #region update Display

        /// <summary>
        /// The update display.
        /// </summary>
        /// <param name="includeTarget">
        /// The include target.
        /// </param>
        public void UpdateDisplay(bool includeTarget)
        {
            // Before Initialize there is nothing to read range or set point from, so all display
            // values stay untouched.
            if (this._laserDiodeModel == null)
            {
                return;
            }

            // The lower bound is 0 in both modes; only the maximum, units, format and step differ.
            MinValue = 0M;

            // ConstP here is the value last copied from the status in UpdateMode; it is not reread
            // from the device.
            if (this.ConstP)
            {
                // The maximum power is TIAMax for the current TIA range times this factor divided
                // by 1000; for example, a TIA maximum of 2 and a factor of 500 give 2 × 500 / 1000
                // = 1.
                decimal calibFactor = this._laserDiodeModel.GetWACalibFactor();

                // For const power
                this.MaxValue = LaserDiodeFactors.TIAMax(this._laserDiodeModel.Status.TIARange) * calibFactor / 1000;

                // Builds "m" plus the watt symbol, the unit used in RangeStr and TargetToolTip.
                this._units = "m" + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Watts);
                this.ModeStr = "Set Power:";
                // N4 prints four decimals with group separators, so a MaxValue of 1.5 gives
                // "Range: 0.0001 to 1.5000" followed by the multiplication sign and the units.
                this.RangeStr = string.Format("Range: 0.0001 to {0:N4}", this.MaxValue)
                                + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MultiplicationSign)
                                + this._units;

                // Allows up to four decimals in the edit box; with MaxDP at 4, TargetToolTip falls
                // through to its default case and shows one decimal.
                this.FormatString = "##0.####";
                this.MaxDP = 4;

                // Only reloads Target when asked, so an edit the user has not yet applied survives
                // a call with includeTarget false.
                if (includeTarget)
                {
                    this.Target = this._laserDiodeModel.GetLaserSetPoint();
                }

                // The step is derived by Utility.GetBestStep from the 0 to MaxValue range and the
                // count 100, so it changes whenever the maximum does.
                this.StepValue = Utility.GetBestStep(this.MinValue, this.MaxValue, 100);
            }
            else
            {
                // For constant current
                this.ModeStr = "Set Current:";

                // MaxCurrentLimit is an int and widens to decimal here; it is 0 until
                // UpdateSettingsOptions has read it from the device.
                this.MaxValue = this.MaxCurrentLimit;

                 // Builds the milli prefix plus the ampere symbol, giving milliamps for this mode.
                 this._units = SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Milli)
                               + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Amperes);
                
                // The 0 format rounds to a whole number, so a limit of 250 gives "Range: 0 to 250"
                // followed by the multiplication sign and the units.
                this.RangeStr = string.Format("Range: 0 to {0:0}", this.MaxValue)
                                + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MultiplicationSign)
                                + this._units;

                if (includeTarget)
                {
                    this.Target = this._laserDiodeModel.GetLaserSetPoint();
                }

                // Two decimals in the edit box; MaxDP 2 selects the "0.0#" case of TargetToolTip.
                this.FormatString = "##0.##";
                this.MaxDP = 2;
                this.StepValue = Utility.GetBestStep(this.MinValue, this.MaxValue, 100);
            }

            // Called last so that tooltip and validity bindings see the new range, step, units and
            // target together.
            UpdateProperties();
        }

        /// <summary>
        /// The update mode.
        /// </summary>
        /// <param name="laserStatus">
        /// The laser status.
        /// </param>
        public void UpdateMode(LaserDiodeStatus laserStatus)
        {
            // Without a model ConstP and the TIA text keep their old values.
            if (this._laserDiodeModel == null)
            {
                return;
            }

            // Must be assigned before UpdateDisplay, because that method picks the power or
            // current branch from ConstP.
            this.ConstP = laserStatus.ConstP;
            // UpdateDisplay reads the TIA range from the model's own Status for the power maximum,
            // not from this parameter; this local only feeds TIARangeStr.
            LaserDiodeStatus.TIA_Ranges tiaRange = laserStatus.TIARange;
            // Passes true, so each mode update also reloads Target from the device set point.
            this.UpdateDisplay(true);
            this.TIARangeStr = EnumAttribute.GetStringValue(tiaRange);
        }

        /// <summary>
        /// The update settings options.
        /// </summary>
        /// <param name="includeTarget">
        /// The include target.
        /// </param>
        public void UpdateSettingsOptions(bool includeTarget)
        {
            if (this._laserDiodeModel == null)
            {
                return;
            }

            // The Polarity setter only rebuilds PolarityStr when the value actually changes.
            this.Polarity = this._laserDiodeModel.GetPolarity();
            // Read before UpdateDisplay because the constant current branch takes its MaxValue
            // from this limit.
            this.MaxCurrentLimit = this._laserDiodeModel.GetMaxCurrent();
            // For example, a limit of 250 shows as "250 mA".
            this.MaxCurrentStr = string.Format("{0} mA", this.MaxCurrentLimit);
            this.UpdateDisplay(includeTarget);
        }

        #endregion
        #region Target properties

        /// <summary>
        /// Gets or sets Target (Set Point).
        /// </summary>
        public decimal Target
        {
            get
            {
                return this._targetValue;
            }

            set
            {
                // The equality guard avoids change events on repeated loads; TargetToolTip is
                // raised too because its text is built from Target.
                if (this._targetValue != value)
                {
                    this._targetValue = value;
                    this.RaisePropertyChanged(() => this.Target);
                    this.RaisePropertyChanged(() => this.TargetToolTip);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether Connected.
        /// </summary>
        public bool Connected
        {
            get
            {
                return this._connected;
            }

            set
            {
                // Raises change on every set, even when the value is unchanged.
                this._connected = value;
                this.RaisePropertyChanged(() => this.Connected);
            }
        }

        /// <summary>
        /// Gets or sets MinValue.
        /// </summary>
        public decimal MinValue
        {
            get
            {
                return this._minimumValue;
            }

            set
            {
                this._minimumValue = value;
                this.RaisePropertyChanged(() => this.MinValue);
            }
        }

        /// <summary>
        /// Gets or sets MaxValue.
        /// </summary>
        public decimal MaxValue
        {
            get
            {
                return this._maximumValue;
            }

            set
            {
                this._maximumValue = value;
                this.RaisePropertyChanged(() => this.MaxValue);
            }
        }

        /// <summary>
        /// Gets or sets StepValue.
        /// </summary>
        public decimal StepValue
        {
            get
            {
                return this._stepValue;
            }

            set
            {
                this._stepValue = value;
                this.RaisePropertyChanged(() => this.StepValue);
            }
        }

        /// <summary>
        /// Gets TargetToolTip.
        /// </summary>
        public string TargetToolTip
        {
            get
            {
                // Picks the tooltip format from MaxDP: 0 rounds to a whole number, 2 uses "0.0#"
                // (12.3 shows as "12.3", 12.34 as "12.34"), and any other value, including the 4
                // used for constant power, uses "0.0" (0.1234 shows as "0.1"); each adds the
                // multiplication sign and the units.
                switch (this.MaxDP)
                {
                    case 0:
                        return string.Format("{0}", Math.Round(this.Target)) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MultiplicationSign).ToString() + this._units;
                    case 2:
                        return string.Format("{0:0.0#}", this.Target) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MultiplicationSign).ToString() + this._units;
                    default:
                        return string.Format("{0:0.0}", this.Target) + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.MultiplicationSign).ToString() + this._units;
                }
            }
        }

        /// <summary>
        /// Gets ModeString.
        /// </summary>
        public string ModeStr
        {
            get
            {
                return this._modeString;
            }

            set
            {
                this._modeString = value;
                this.RaisePropertyChanged(() => this.ModeStr);
            }
        }


        /// <summary>
        /// Gets or sets RangeStr.
        /// </summary>
        public string RangeStr
        {
            get
            {
                return this._rangeString;
            }

            set
            {
                this._rangeString = value;
                this.RaisePropertyChanged(() => this.RangeStr);
            }
        }
        
        /// <summary>
        /// Gets or sets Polarity.
        /// </summary>
        [System.ComponentModel.Bindable(false)]
        public LaserDiodeStatus.PolarityModes Polarity
        {
            get
            {
                return this._polarity;
            }

            set
            {
                // Raises no change event of its own; the change reaches the view through
                // PolarityStr, the bindable string.
                if (this._polarity != value)
                {
                    this._polarity = value;

                    this.UpdatePolarityStr();
                }
            }
        }


        /// <summary>
        /// Gets or sets PolarityStr.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public string PolarityStr
        {
            get
            {
                return this._polarityString;
            }

            set
            {
                // Skips the event when the rebuilt text is the same as before.
                if (this._polarityString != value)
                {
                    this._polarityString = value;
                    this.RaisePropertyChanged(() => this.PolarityStr);
                }
            }
        }

        /// <summary>
        /// Gets or sets TIARangeStr.
        /// </summary>
        public string TIARangeStr
        {
            get
            {
                return this._TIARangeString;
            }

            set
            {
                // Set by UpdateMode from the string value attached to the TIA range enum member.
                this._TIARangeString = value;
                this.RaisePropertyChanged(() => this.TIARangeStr);
            }
        }

        /// <summary>
        /// Gets or sets MaxCurrentStr
        /// </summary>
        public string MaxCurrentStr
        {
            get
            {
                return this._maxCurrentString;
            }

            set
            {
                this._maxCurrentString = value;
                this.RaisePropertyChanged(() => this.MaxCurrentStr);
            }
        }

        /// <summary>
        /// Gets or sets MaxCurrentLimit.
        /// </summary>
        public int MaxCurrentLimit
        {
            get
            {
                return this._maxCurrentLimit;
            }

            set
            {
                // Setting this does not redraw the range; UpdateSettingsOptions calls
                // UpdateDisplay afterwards for that.
                this._maxCurrentLimit = value;
                this.RaisePropertyChanged(() => this.MaxCurrentLimit);
            }
        }

        #region CurrentSetPower / Set Point

        /// <summary>
        /// Gets or sets CurrentSetPower.
        /// </summary>
        public decimal CurrentSetPower
        {
            get
            {
                return this._currentSetPoint;
            }

            set
            {
                // Also raises CurrentSetPowerStr, since that text is computed from this field on
                // each read.
                this._currentSetPoint = value;
                this.RaisePropertyChanged(() => this.CurrentSetPower);
                this.RaisePropertyChanged(() => this.CurrentSetPowerStr);
            }
        }

        /// <summary>
        /// Gets CurrentSetPowerStr.
        /// </summary>
        public string CurrentSetPowerStr
        {
            get { 
                // Chooses the unit from ConstP at the time of reading, with at most one decimal,
                // so 12.34 shows as "12.3 mW" in constant power and "12.3 mA" in constant current.
                if (ConstP) 
                {
                    return this._currentSetPoint.ToString("0.# mW");
                }
                else
                {
                    return this._currentSetPoint.ToString("0.# mA");
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Gets or sets MaxDP.
        /// </summary>
        public int MaxDP
        {
            get
            {
                return this._maxDP;
            }

            set
            {
                this._maxDP = value;
                this.RaisePropertyChanged(() => this.MaxDP);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsOpen.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this._isOpen;
            }

            set
            {
                // Raises change on every set, even when the value is unchanged.
                this._isOpen = value;
                this.RaisePropertyChanged(() => this.IsOpen);
            }
        }

        #region Private Methods

        /// <summary>
        /// The update polarity str.
        /// </summary>
        private void UpdatePolarityStr()
        {
            // Appends " grounded" to the string value of the polarity enum member.
            this.PolarityStr = EnumAttribute.GetStringValue(this._polarity) + " grounded";
        }

        #endregion

        #region Fields

        /// Current target minimum value
        private decimal _minimumValue;

        /// Current target maximum value
        private decimal _maximumValue;

        /// Current target step value
        private decimal _stepValue;

        #endregion

        /// <summary>
        /// Gets or sets FormatString.
        /// </summary>
        public string FormatString
        {
            get
            {
                return this._formatString;
            }

            set
            {
                this._formatString = value;
                this.RaisePropertyChanged(() => this.FormatString);
            }
        }

        /// <summary>
        /// Gets or sets _targetValue.
        /// </summary>
        private decimal _targetValue = new decimal(1, 0, 0, false, 2);

        /// <summary>
        /// Gets or sets Units.
        /// </summary>
        private string _units = "";

        /// <summary>
        /// Gets or sets _polarity.
        /// </summary>
        private LaserDiodeStatus.PolarityModes _polarity = LaserDiodeStatus.PolarityModes.Negative;

        /// model
        private KCubeLaserDiodeModel _laserDiodeModel;
    }
}
