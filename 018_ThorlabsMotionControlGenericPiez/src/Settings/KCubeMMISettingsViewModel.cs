/*
 * Shows the KCube front-panel settings (wheel mode, step and preset values, display brightness,
 * dimming and timeout, direction and adjust rate) as bindable view models, and converts them to
 * and from the device settings object. GetSettings reads the raw values and scales them to volts
 * or percent of travel according to the control mode it reads from the feedback source;
 * PutSettings scales them back with the mode last recorded. When the feedback source reports a new
 * control mode, the step and preset editors are rescaled and relabelled, and the wheel-mode labels
 * are swapped. Once Initialise has been given a trigger sibling, changes to that sibling's jog
 * step are copied into the step value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using KCubeMMISettings =Thorlabs.MotionControl.GenericPiezoCLI.Settings.KCubeMMISettings;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Edits the MMI section of a piezo device's settings, keeping the shown units in step with the
    /// open-loop or closed-loop control mode.
    /// </summary>
    public class KCubeMMISettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields
        #region Limits
        /// <summary>
        /// Upper limit in volts for the preset editors, and the voltage reached when a raw value is
        /// at full scale.
        /// </summary>
        private readonly int _maxVoltage;
        #endregion

        #region Factors
        /// <summary>
        /// Volts per raw unit; a raw value of 32767 maps exactly to _maxVoltage.
        /// </summary>
        private readonly decimal _voltageFactor;
        /// <summary>
        /// Percent of travel per raw unit; a raw value of 32767 maps to 100%.
        /// </summary>
        private readonly decimal _positionFactor;
        #endregion

        #region Values
        private DecimalUpDownViewModel _voltageStep;
        private DecimalUpDownViewModel _presetVoltage1;
        private DecimalUpDownViewModel _presetVoltage2;
        private IntegerUpDownViewModel _displayIntensity;
        private IntegerUpDownViewModel _displayTimeout;
        private IntegerUpDownViewModel _displayDimIntensity;
        private bool _displayDimEnable;
        private KCubeMMISettings.VoltageChangeRates _voltageChangeRate;
        /// <summary>
        /// Value-to-label map used as the items of the adjust-rate selector.
        /// </summary>
        private Dictionary<KCubeMMISettings.VoltageChangeRates, string> _voltageChangeRates;
        private KCubeMMISettings.DirectionTypes _directionSense;
        private Dictionary<KCubeMMISettings.DirectionTypes, string> _directionTypes;
        private KCubeMMISettings.KCubeWheelMode _wheelMode;
        private Dictionary<KCubeMMISettings.KCubeWheelMode, string> _wheelModes;
        private string _voltageRateText;
        #endregion

        /// <summary>
        /// The trigger configuration whose JogStep is watched; it is set by Initialise and cleared
        /// by Uninitialise.
        /// </summary>
        private KCubeTriggerConfigViewModel _triggerSibling;
        private DecimalUpDownViewModel _triggerJogStep;
        private readonly FeedbackLoopControlViewModel.FeedbackControlMode _feedbackControlModeSource;
        /// <summary>
        /// Mode whose units the step and preset editors are showing. It is read by
        /// ConvertPositionValue to detect a unit change, and by PutSettings to choose the divisor.
        /// </summary>
        private PiezoControlModeTypes _currentControlMode;
        private bool _showDimSettings;
        /// <summary>
        /// Wheel-mode labels shown in the closed-loop modes; _wheelModesV holds the open-loop
        /// labels for the same three keys.
        /// </summary>
        private readonly Dictionary<KCubeMMISettings.KCubeWheelMode, string> _wheelModesP = new Dictionary<KCubeMMISettings.KCubeWheelMode, string> { { KCubeMMISettings.KCubeWheelMode.Position, "Adjust Position" }, { KCubeMMISettings.KCubeWheelMode.Step, "Jog Position" }, { KCubeMMISettings.KCubeWheelMode.Set, "Set Position" } };
        private readonly Dictionary<KCubeMMISettings.KCubeWheelMode, string> _wheelModesV = new Dictionary<KCubeMMISettings.KCubeWheelMode, string> { { KCubeMMISettings.KCubeWheelMode.Position, "Adjust Voltage" }, { KCubeMMISettings.KCubeWheelMode.Step, "Jog Voltage" }, { KCubeMMISettings.KCubeWheelMode.Set, "Set Voltage" } };

        #endregion

        #region Consructors

        /// <summary>
        /// Subscribes to control-mode changes at once, so the handler can fire before GetSettings;
        /// it returns early until the step editor exists.
        /// </summary>
        public KCubeMMISettingsViewModel(IEditableSource owner, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlModeSource, int maxVoltage) : base(owner, false)
        {

            _feedbackControlModeSource = feedbackControlModeSource;
            _feedbackControlModeSource.ControlModeChanged += FeedbackControlModeSource_ControlModeChanged;

            _maxVoltage =  maxVoltage;
            // Example: with maxVoltage 75 the factor is 75/32767, so a raw value of 16384 reads as
            // 16384 × 75 / 32767 ≈ 37.50 V.
            _voltageFactor = maxVoltage / 32767m;
            _positionFactor = 100.0m / 32767;

            // Builds value-to-description maps from the enum attributes, to be used as selector
            // items.
            VoltageChangeRates = EnumAttribute.EnumDescriptions<KCubeMMISettings.VoltageChangeRates>();
            DirectionTypes = EnumAttribute.EnumDescriptions<KCubeMMISettings.DirectionTypes>();
            // Starts with the open-loop labels; SetWheelModes replaces them once the real mode is
            // known.
            WheelModes = _wheelModesV;
            VoltageRateText = "Voltage Adjust Rate";
          
        }

        private bool ConvertPositionValue(DecimalUpDownViewModel viewModel, PiezoControlModeTypes newMode, bool fullTravel, string title)
        {
            // Leaves the value alone when the mode keeps the same unit (volts for either open loop
            // mode, percent for the others), so it is never rescaled twice in a row.
            if ((_currentControlMode == PiezoControlModeTypes.OpenLoopSmooth || _currentControlMode == PiezoControlModeTypes.OpenLoop) ==
                (newMode == PiezoControlModeTypes.OpenLoopSmooth || newMode == PiezoControlModeTypes.OpenLoop))
            {
                return false;
            }

            if (newMode == PiezoControlModeTypes.OpenLoopSmooth || newMode == PiezoControlModeTypes.OpenLoop)
            {
                // The step editor is capped at 10 either way; only the presets span the full range
                // (_maxVoltage or 100%).
                viewModel.MaxValue = fullTravel ? _maxVoltage : 10;
                viewModel.StepSize = fullTravel ? 0.1m : 0.01m;
                viewModel.Units = "V";
                viewModel.ViewTitle = string.Format(title,"Voltage");
                // Percent to volts is value × maxVoltage / 100. For example, 50% with maxVoltage
                // 75 gives about 37.5, which is then rounded to two decimals.
                viewModel.Value = decimal.Round(viewModel.Value / _positionFactor * _voltageFactor, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                viewModel.MaxValue = fullTravel ? 100 : 10;
                viewModel.StepSize = fullTravel ? 0.1m : 0.01m;
                viewModel.Units = "% Travel";
                viewModel.ViewTitle = string.Format(title, "Position");
                // Volts to percent is the inverse, value × 100 / maxVoltage. For example, 37.5 V
                // with maxVoltage 75 gives 50.00.
                viewModel.Value = decimal.Round(viewModel.Value / _voltageFactor * _positionFactor, 2, MidpointRounding.AwayFromZero);
            }
            return true;
        }

        /// <summary>
        /// Reacts to a control-mode change reported by the feedback source. It returns whether the
        /// step value was rescaled, and false if no settings have been loaded yet.
        /// </summary>
        private bool FeedbackControlModeSource_ControlModeChanged(PiezoControlModeTypes controlMode)
        {
            if (VoltageStep == null)
            {
                return false;
            }
            // All three conversions must run before SetWheelModes, because that call overwrites
            // _currentControlMode. If the order were swapped, every conversion would see the same
            // unit and do nothing.
            var voltageStepChanged = ConvertPositionValue(VoltageStep, controlMode, false, "{0} Step");
            ConvertPositionValue(PresetVoltage1, controlMode, true, "Preset {0} 1");
            ConvertPositionValue(PresetVoltage2, controlMode, true, "Preset {0} 2");
            // Re-assigns the current wheel mode after the label set is swapped, so the selection
            // and the dependent Display flags are raised again.
            SetWheelModes(controlMode, WheelMode);
            SetVoltageRateText(controlMode);
            return voltageStepChanged;
        }

        private void SetVoltageRateText(PiezoControlModeTypes controlMode)
        {
            VoltageRateText = controlMode == PiezoControlModeTypes.OpenLoopSmooth ||
                              controlMode == PiezoControlModeTypes.OpenLoop
                ? "Voltage Adjust Rate"
                : "Position Adjust Rate";
        }

        private void SetWheelModes(PiezoControlModeTypes controlMode, KCubeMMISettings.KCubeWheelMode mode)
        {
            WheelModes = controlMode == PiezoControlModeTypes.OpenLoopSmooth ||
                         controlMode == PiezoControlModeTypes.OpenLoop
                ? _wheelModesV
                : _wheelModesP;
            // This is the only place outside GetSettings that records the mode the values are now
            // expressed in.
            _currentControlMode = controlMode;
            WheelMode = mode;
        }

        /// <summary>
        /// Loads the MMI section into fresh editor view models, scaled to the current control mode.
        /// If the settings object is not an IKCubeMMISettings, it shows an error and leaves IsValid
        /// false.
        /// </summary>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false until every field is filled, so a failed or partial load leaves the view
            // marked invalid.
            IsValid = false;

            IKCubeMMISettings kcubeMmiSettings = deviceSettings as IKCubeMMISettings;
            if (kcubeMmiSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            KCubeMMISettings mmiSettings = kcubeMmiSettings.MMISettings;

            // Cleared while the fields are being filled, and set back to true at the end of the
            // load.
            _updateOwner = false;

            // Takes the mode from the feedback source once, so the scaling here and the later
            // PutSettings use the same units.
            _currentControlMode = _feedbackControlModeSource.ControlMode;
            if (_currentControlMode == PiezoControlModeTypes.OpenLoopSmooth || _currentControlMode == PiezoControlModeTypes.OpenLoop)
            {
                // In open-loop modes the raw values are shown in volts; the step range is 0.01–10
                // V and the presets run from 0 to _maxVoltage.
                VoltageStep = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.VoltageStep * _voltageFactor,2,MidpointRounding.AwayFromZero), 0.01m, 10m, 0.01m, "V", "Voltage Step");
                PresetVoltage1 = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.PresetVoltage1 * _voltageFactor, 2, MidpointRounding.AwayFromZero), 0m, _maxVoltage, 0.1m, "V", "Preset Voltage 1");
                PresetVoltage2 = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.PresetVoltage2 * _voltageFactor, 2, MidpointRounding.AwayFromZero), 0m, _maxVoltage, 0.1m, "V", "Preset Voltage 2");
            }
            else
            {
                // In the other modes the same raw fields are shown as percent of travel, with
                // presets from 0 to 100.
                VoltageStep = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.VoltageStep * _positionFactor, 2, MidpointRounding.AwayFromZero), 0.01m, 10m, 0.01m, "% Travel", "Position Step");
                PresetVoltage1 = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.PresetVoltage1 * _positionFactor, 2, MidpointRounding.AwayFromZero), 0m, 100, 0.1m, "% Travel", "Preset Position 1");
                PresetVoltage2 = new DecimalUpDownViewModel(_owner, decimal.Round(mmiSettings.PresetVoltage2 * _positionFactor, 2, MidpointRounding.AwayFromZero), 0m, 100, 0.1m, "% Travel", "Preset Position 2");
            }
            // ValidateValue is given Step as the default wheel mode. This call also records
            // _currentControlMode and picks the matching labels.
            SetWheelModes(_currentControlMode, EnumAttribute.ValidateValue(mmiSettings.WheelMode, KCubeMMISettings.KCubeWheelMode.Step));
            SetVoltageRateText(_currentControlMode);

            // Display intensity runs 0–100 %, timeout 1–480 min and dim intensity 0–10 %.
            DisplayIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayIntensity, 0, 100, 1, "%", "");
            // Keeps the dim limits tied to the intensity while the user edits it.
            DisplayIntensity.PropertyChanged += DisplayIntensity_PropertyChanged;
            DisplayTimeout = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayTimeout, 1, 480, 1, "min", "");
            DisplayDimIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayDimIntensity, 0, 10, 1, "%", "");
            // Clamps the loaded dim intensity against the loaded intensity before the view shows
            // it.
            UpdateValues();
            // A stored timeout of 0 means dimming is off; PutSettings writes 0 back when
            // DisplayDimEnable is false, so the round trip is consistent.
            DisplayDimEnable = mmiSettings.DisplayTimeout > 0;

            DirectionSense = EnumAttribute.ValidateValue(mmiSettings.DirectionSense, KCubeMMISettings.DirectionTypes.Forward);
            VoltageChangeRate = EnumAttribute.ValidateValue(mmiSettings.WheelAdjustRate, KCubeMMISettings.VoltageChangeRates.Medium);

            _updateOwner = true;
            ActiveSettings = mmiSettings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// Keeps dim intensity at or below the display intensity and at most 10. Example: intensity
        /// 6 with dim 8 gives max 6 and dim 6. An intensity of 0 hides the dim settings and
        /// restores max 10.
        /// </summary>
        private void UpdateValues()
        {
            ShowDimSettings = DisplayIntensity.Value > 0;
            if (ShowDimSettings)
            {
                DisplayDimIntensity.MaxValue = Math.Min(10, DisplayIntensity.Value);
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, DisplayDimIntensity.MaxValue);
            }
            else
            {
                DisplayDimIntensity.MaxValue = 10;
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, 10);
            }
        }

        /// <summary>
        /// The null check covers events raised while GetSettings is still creating the editors.
        /// </summary>
        private void DisplayIntensity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (DisplayDimIntensity != null && DisplayIntensity != null)
            {
                UpdateValues();
            }
        }

        /// <summary>
        /// Writes the editor values back into the MMI section; a settings object of any other type
        /// is left untouched.
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IKCubeMMISettings kcubeMmiSettings = deviceSettings as IKCubeMMISettings;
            if (kcubeMmiSettings != null)
            {
                KCubeMMISettings mmiSettings = kcubeMmiSettings.MMISettings;

                mmiSettings.WheelAdjustRate = VoltageChangeRate;

                if (_currentControlMode == PiezoControlModeTypes.OpenLoopSmooth || _currentControlMode == PiezoControlModeTypes.OpenLoop)
                {
                    // Divides by the factor of the mode last recorded, so the divisor matches the
                    // units the editors currently show. Example: 37.5 V with maxVoltage 75 gives
                    // 16383.75 before ToInt.
                    mmiSettings.VoltageStep = (VoltageStep.Value / _voltageFactor).ToInt();
                    mmiSettings.PresetVoltage1 = (PresetVoltage1.Value / _voltageFactor).ToInt();
                    mmiSettings.PresetVoltage2 = (PresetVoltage2.Value / _voltageFactor).ToInt();
                }
                else
                {
                    mmiSettings.VoltageStep = (VoltageStep.Value / _positionFactor).ToInt();
                    mmiSettings.PresetVoltage1 = (PresetVoltage1.Value / _positionFactor).ToInt();
                    mmiSettings.PresetVoltage2 = (PresetVoltage2.Value / _positionFactor).ToInt();
                }

                mmiSettings.DisplayIntensity = DisplayIntensity.Value;
                // When the display is off, the timeout and dim intensity are written as fixed
                // values (10 and 2) instead of the hidden editor values.
                if (mmiSettings.DisplayIntensity > 0)
                {
                    mmiSettings.DisplayTimeout = DisplayDimEnable ? DisplayTimeout.Value : 0;
                    mmiSettings.DisplayDimIntensity = DisplayDimIntensity.Value;
                }
                else
                {
                    mmiSettings.DisplayTimeout = 10;
                    mmiSettings.DisplayDimIntensity = 2;
                }
                mmiSettings.DirectionSense = DirectionSense;
                mmiSettings.WheelMode = WheelMode;
            }
        }
        #endregion
        #region Properties

        public IntegerUpDownViewModel DisplayIntensity
        {
            get { return _displayIntensity; }
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }

        public IntegerUpDownViewModel DisplayTimeout
        {
            get { return _displayTimeout; }
            set
            {
                _displayTimeout = value;
                RaisePropertyChanged(() => DisplayTimeout);
            }
        }

        public IntegerUpDownViewModel DisplayDimIntensity
        {
            get { return _displayDimIntensity; }
            set
            {
                _displayDimIntensity = value;
                RaisePropertyChanged(() => DisplayDimIntensity);
            }
        }

        /// <summary>
        /// Toggles display dimming. Enabling it with a zero timeout sets the timeout to 10 minutes,
        /// which lies inside the editor's 1–480 range.
        /// </summary>
        public bool DisplayDimEnable
        {
            get { return _displayDimEnable; }
            set
            {
                _displayDimEnable = value;
                RaisePropertyChanged(() => DisplayDimEnable);
                // Reads the backing field directly, so it relies on DisplayTimeout having been
                // created by GetSettings.
                if (_displayDimEnable && _displayTimeout.Value == 0)
                {
                    DisplayTimeout.Value = 10;
                }
                MarkAsModified();
            }
        }

        /// <summary>
        /// True when the display intensity is above zero; the view uses it to show the dim
        /// controls.
        /// </summary>
        public bool ShowDimSettings
        {
            get { return _showDimSettings; }
            set
            {
                _showDimSettings = value;
                RaisePropertyChanged(() => ShowDimSettings);
            }
        }


        public DecimalUpDownViewModel VoltageStep
        {
            get { return _voltageStep; }
            set
            {
                _voltageStep = value;
                RaisePropertyChanged(() => VoltageStep);
            }
        }

        public DecimalUpDownViewModel PresetVoltage1
        {
            get { return _presetVoltage1; }
            set
            {
                _presetVoltage1 = value;
                RaisePropertyChanged(() => PresetVoltage1);
            }
        }

        public DecimalUpDownViewModel PresetVoltage2
        {
            get { return _presetVoltage2; }
            set
            {
                _presetVoltage2 = value;
                RaisePropertyChanged(() => PresetVoltage2);
            }
        }

        public Dictionary<KCubeMMISettings.DirectionTypes, string> DirectionTypes
        {
            get { return _directionTypes; }
            set
            {
                _directionTypes = value;
                RaisePropertyChanged(() => DirectionTypes);
            }
        }

        public KCubeMMISettings.DirectionTypes DirectionSense
        {
            get { return _directionSense; }
            set
            {
                _directionSense = value;
                RaisePropertyChanged(() => DirectionSense);
                MarkAsModified();
            }
        }

        public Dictionary<KCubeMMISettings.VoltageChangeRates,string> VoltageChangeRates
        {
            get { return _voltageChangeRates; }
            set
            {
                _voltageChangeRates = value;
                RaisePropertyChanged(() => VoltageChangeRates);
            }
        }

        public KCubeMMISettings.VoltageChangeRates VoltageChangeRate
        {
            get { return _voltageChangeRate; }
            set
            {
                _voltageChangeRate = value;
                RaisePropertyChanged(() => VoltageChangeRate);
                MarkAsModified();
            }
        }

        public Dictionary<KCubeMMISettings.KCubeWheelMode, string> WheelModes
        {
            get { return _wheelModes; }
            set
            {
                _wheelModes = value;
                RaisePropertyChanged(() => WheelModes);
            }
        }

        public string VoltageRateText
        {
            get { return _voltageRateText; }
            set
            {
                _voltageRateText = value; 
                RaisePropertyChanged(() => VoltageRateText);
            }
        }

        /// <summary>
        /// The three Display flags are computed from _wheelMode, so they are raised here along with
        /// the mode.
        /// </summary>
        public KCubeMMISettings.KCubeWheelMode WheelMode
        {
            get { return _wheelMode; }
            set
            {
                _wheelMode = value;
                RaisePropertyChanged(() => WheelMode);
                RaisePropertyChanged(() => DisplayStep);
                RaisePropertyChanged(() => DisplayVelocity);
                RaisePropertyChanged(() => DisplayVoltages);
                MarkAsModified();
            }
        }

        /// <summary>
        /// For the three listed wheel modes exactly one of DisplayStep, DisplayVelocity and
        /// DisplayVoltages is true, which selects the editor to show for that mode.
        /// </summary>
        public bool DisplayStep
        {
            get { return _wheelMode == KCubeMMISettings.KCubeWheelMode.Step; }
        }

        public bool DisplayVelocity
        {
            get { return _wheelMode == KCubeMMISettings.KCubeWheelMode.Position; }
        }

        public bool DisplayVoltages
        {
            get { return _wheelMode == KCubeMMISettings.KCubeWheelMode.Set; }
        }

        /// <summary>
        /// Holds the sibling's jog-step editor. Assigning a new one moves the Value listener from
        /// the old instance to the new one, and the reference check stops the same instance being
        /// subscribed twice.
        /// </summary>
        DecimalUpDownViewModel TriggerJogStep
        {
            get { return _triggerJogStep; }
            set
            {
                if (_triggerJogStep != value)
                {
                    if (_triggerJogStep != null)
                    {
                        _triggerJogStep.PropertyChanged -= OnSiblingJogStepPropertyChanged;
                    }
                    _triggerJogStep = value;
                    if (_triggerJogStep != null)
                    {
                        _triggerJogStep.PropertyChanged += OnSiblingJogStepPropertyChanged;
                    }
                }
            }
        }
        #endregion

        #region Methods


        /// <summary>
        /// Links to a trigger configuration sibling; a sibling of any other type is ignored. Both
        /// the sibling's JogStep replacement and that editor's Value changes are then watched.
        /// </summary>
        public void Initialise(ObservableObject sibling)
        {
            _triggerSibling = sibling as KCubeTriggerConfigViewModel;
            if (_triggerSibling != null)
            {
                _triggerSibling.PropertyChanged += OnSiblingPropertyChanged;
                TriggerJogStep = _triggerSibling.JogStep;
            }
        }

        /// <summary>
        /// Detaches both subscriptions made by Initialise, so the sibling no longer holds this view
        /// model through its events.
        /// </summary>
        public void Uninitialise()
        {
            if (_triggerSibling != null)
            {
                _triggerSibling.PropertyChanged -= OnSiblingPropertyChanged;
                _triggerSibling = null;
            }

            TriggerJogStep = null;
        }

        /// <summary>
        /// Rebinds when the sibling replaces its JogStep editor, so the listener follows the
        /// current instance.
        /// </summary>
        void OnSiblingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ReferenceEquals(sender, _triggerSibling) && e.PropertyName == "JogStep")
            {
                TriggerJogStep = _triggerSibling.JogStep;
            }
        }

        /// <summary>
        /// Copies the sibling's jog step into VoltageStep unchanged, with no unit conversion
        /// between the two.
        /// </summary>
        void OnSiblingJogStepPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(ReferenceEquals(sender, TriggerJogStep) && e.PropertyName == "Value")
            {
                VoltageStep.Value = TriggerJogStep.Value;
            }
        }
        #endregion
    }
}
