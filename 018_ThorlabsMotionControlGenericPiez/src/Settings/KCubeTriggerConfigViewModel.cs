/*
 * Edits a piezo K-Cube's two trigger ports and its MMI jog step, reading them from the device
 * settings object and writing them back. GetSettings loads the trigger modes and polarities. It
 * also turns the raw VoltageStep count into volts or percent of travel, depending on the control
 * mode reported by the feedback control mode source. PutSettings turns the edited value back into
 * a count. A change of control mode relabels the jog step, and Initialise links this model to a
 * sibling MMI settings view model so that edits to its voltage step value are copied into JogStep.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System;
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.WPF;

    using Expression = System.Linq.Expressions.Expression;

    public class KCubeTriggerConfigViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        private Dictionary<KCubeTriggerConfigSettings.TriggerPortMode, string> _triggerPortModes;
        private Dictionary<KCubeTriggerConfigSettings.TriggerPolarity, string> _triggerPolarities;
        private KCubeTriggerConfigSettings.TriggerPortMode _trigger1PortMode;
        private KCubeTriggerConfigSettings.TriggerPolarity _trigger1Polarity;
        private KCubeTriggerConfigSettings.TriggerPortMode _trigger2PortMode;
        private KCubeTriggerConfigSettings.TriggerPolarity _trigger2Polarity;

        private DecimalUpDownViewModel _jogStep;

        /// <summary>
        /// Sibling MMI view model and the up-down model it currently exposes as VoltageStep;
        /// Initialise and the sibling's change events set them, and Uninitialise clears them.
        /// </summary>
        private KCubeMMISettingsViewModel _mmiSibling;
        private DecimalUpDownViewModel _mmiVoltageStep;
        private readonly FeedbackLoopControlViewModel.FeedbackControlMode _feedbackControlModeSource;
        /// <summary>
        /// Mode the jog step is currently expressed in; it decides both the units shown and which
        /// factor PutSettings divides by.
        /// </summary>
        private PiezoControlModeTypes _currentControlMode;
        private readonly int _maxVoltage;
        private readonly decimal _voltageFactor;
        /// <summary>
        /// Percent of travel per raw count: 32767 counts map to 100 %, so 1000 counts give about
        /// 3.05 %.
        /// </summary>
        private readonly decimal _positionFactor = 100m / 32767;

        public KCubeTriggerConfigViewModel(IEditableSource owner, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlModeSource, int maxVoltage, int column = 1) : base(owner, false)
        {
            TriggerPolarities = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettings.TriggerPolarity>();
            TriggerPortModes = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettings.TriggerPortMode>();

            _feedbackControlModeSource = feedbackControlModeSource;
            _feedbackControlModeSource.ControlModeChanged += FeedbackControlModeSource_ControlModeChanged;

            _maxVoltage = maxVoltage;
            // Volts per raw count; the decimal cast keeps this from being integer division, which
            // would give 0 for any maxVoltage below 32767. With maxVoltage 150 this is about
            // 0.004578.
            _voltageFactor = (decimal)maxVoltage / 32767;
        }

        /// <summary>
        /// Relabels JogStep when the mode switches between open-loop (volts) and the other modes
        /// (percent of travel). Returns false and changes nothing if the mode is unchanged or
        /// GetSettings has not yet created JogStep. Only the units and title change: the number
        /// stays the same, and PutSettings later divides it by the factor for the new mode.
        /// </summary>
        private bool FeedbackControlModeSource_ControlModeChanged(PiezoControlModeTypes controlMode)
        {
            if (_currentControlMode == controlMode || JogStep == null)
            {
                return false;
            }

            if (controlMode == PiezoControlModeTypes.OpenLoop || controlMode == PiezoControlModeTypes.OpenLoopSmooth)
            {
                JogStep.Units = "V";
                JogStep.ViewTitle = "Voltage Step";
            }
            else
            {
                JogStep.Units = "% Travel";
                JogStep.ViewTitle = "Position Step";
            }
            _currentControlMode = controlMode;
            return true;
        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false when either settings interface is missing, because the method
            // returns before reaching the end.
            IsValid = false;

            IKCubeTriggerConfigSettings triggerConfigSettings = deviceSettings as IKCubeTriggerConfigSettings;
            IKCubeMMISettings mmiSettings = deviceSettings as IKCubeMMISettings;

            if (mmiSettings == null || triggerConfigSettings == null)
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
                return;
            }

            KCubeTriggerConfigSettings triggerConfig = triggerConfigSettings.TriggerConfigSettings;
            KCubeMMISettings mmiConfig = mmiSettings.MMISettings;

            // _updateOwner is cleared while loading and set again afterwards; the trigger setters
            // called in between call MarkAsModified.
            _updateOwner = false;

            // Each stored field passes through ValidateValue, with TriggerHigh given for
            // polarities and Off for port modes.
            Trigger1Polarity = EnumAttribute.ValidateValue(triggerConfig.Trigger1Polarity, KCubeTriggerConfigSettings.TriggerPolarity.TriggerHigh);
            Trigger1PortMode = EnumAttribute.ValidateValue(triggerConfig.Trigger1Mode, KCubeTriggerConfigSettings.TriggerPortMode.Off);
            Trigger2Polarity = EnumAttribute.ValidateValue(triggerConfig.Trigger2Polarity, KCubeTriggerConfigSettings.TriggerPolarity.TriggerHigh);
            Trigger2PortMode = EnumAttribute.ValidateValue(triggerConfig.Trigger2Mode, KCubeTriggerConfigSettings.TriggerPortMode.Off);
            // The mode is sampled here so the jog step is built in matching units; later switches
            // arrive through the ControlModeChanged handler.
            _currentControlMode = _feedbackControlModeSource.ControlMode;
            if (_currentControlMode == PiezoControlModeTypes.OpenLoop || _currentControlMode == PiezoControlModeTypes.OpenLoopSmooth)
            {
                // Example with maxVoltage 150: a stored VoltageStep of 1000 becomes 1000 ×
                // 150/32767 ≈ 4.5777, rounded away from zero to 4.58 V.
                JogStep = new DecimalUpDownViewModel(_owner, Decimal.Round((mmiConfig.VoltageStep * _voltageFactor), 2, MidpointRounding.AwayFromZero), 0.01M, 10, 0.01M, "V", "Voltage Step");
            }
            else
            {
                // The same count of 1000 shows as 1000 × 100/32767 ≈ 3.0519, displayed as 3.05 %.
                JogStep = new DecimalUpDownViewModel(_owner, Decimal.Round((mmiConfig.VoltageStep * _positionFactor), 2, MidpointRounding.AwayFromZero), 0.01M, 10, 0.01M, "% Travel", "Position Step");
            }
            _updateOwner = true;

            ActiveSettings = triggerConfig.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            // Each interface is checked separately here, so a settings object with only one of
            // them still receives that part.
            IKCubeTriggerConfigSettings triggerConfigSettings = deviceSettings as IKCubeTriggerConfigSettings;
            IKCubeMMISettings mmiSettings = deviceSettings as IKCubeMMISettings;

            if (triggerConfigSettings != null)
            {
                KCubeTriggerConfigSettings triggerConfig = triggerConfigSettings.TriggerConfigSettings;

                triggerConfig.Trigger1Polarity = Trigger1Polarity;
                triggerConfig.Trigger1Mode = Trigger1PortMode;
                triggerConfig.Trigger2Polarity = Trigger2Polarity;
                triggerConfig.Trigger2Mode = Trigger2PortMode;
            }

            if (mmiSettings != null)
            {
                KCubeMMISettings mmiConfig = mmiSettings.MMISettings;

                if (_currentControlMode == PiezoControlModeTypes.OpenLoop || _currentControlMode == PiezoControlModeTypes.OpenLoopSmooth)
                {
                    // Reverses the load conversion: 4.58 V / (150/32767) ≈ 1000.5, which ToInt
                    // turns into an integer count. Because of the two-decimal rounding on load, a
                    // round trip need not return the exact original count.
                    mmiConfig.VoltageStep = (JogStep.Value / _voltageFactor).ToInt();
                }
                else
                {
                    mmiConfig.VoltageStep = (JogStep.Value / _positionFactor).ToInt();
                }
            }
        }

        /// <summary>
        /// Any sibling other than a KCubeMMISettingsViewModel leaves this model unlinked. The
        /// sibling's current VoltageStep is taken at once, and later replacements of it arrive
        /// through OnSiblingPropertyChanged.
        /// </summary>
        public void Initialise(ObservableObject sibling)
        {
            _mmiSibling = sibling as KCubeMMISettingsViewModel;

            if (_mmiSibling != null)
            {

                _mmiSibling.PropertyChanged += OnSiblingPropertyChanged;
                MMIVoltageStep = _mmiSibling.VoltageStep;
            }
        }

        /// <summary>
        /// Detaches from the sibling and, through the MMIVoltageStep setter, from its voltage step
        /// model, so neither keeps calling into this instance.
        /// </summary>
        public void Uninitialise()
        {
            if (_mmiSibling != null)
            {

                _mmiSibling.PropertyChanged -= OnSiblingPropertyChanged;
                _mmiSibling = null;
            }

            MMIVoltageStep = null;
        }

        public Dictionary<KCubeTriggerConfigSettings.TriggerPolarity, string> TriggerPolarities
        {
            get
            {
                return _triggerPolarities;
            }

            set
            {
                _triggerPolarities = value;
                RaisePropertyChanged(() => TriggerPolarities);
            }
        }

        public Dictionary<KCubeTriggerConfigSettings.TriggerPortMode, string> TriggerPortModes
        {
            get
            {
                return _triggerPortModes;
            }

            set
            {
                _triggerPortModes = value;
                RaisePropertyChanged(() => TriggerPortModes);
            }
        }

        public KCubeTriggerConfigSettings.TriggerPolarity Trigger1Polarity
        {
            get
            {
                return _trigger1Polarity;
            }

            set
            {
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPortMode Trigger1PortMode
        {
            get
            {
                return _trigger1PortMode;
            }

            set
            {
                _trigger1PortMode = value;
                RaisePropertyChanged(() => Trigger1PortMode);
                RaisePropertyChanged(() => DisplayStep);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPolarity Trigger2Polarity
        {
            get
            {
                return _trigger2Polarity;
            }

            set
            {
                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPortMode Trigger2PortMode
        {
            get
            {
                return _trigger2PortMode;
            }

            set
            {
                _trigger2PortMode = value;
                RaisePropertyChanged(() => Trigger2PortMode);
                RaisePropertyChanged(() => DisplayStep);
                MarkAsModified();
            }
        }

        public DecimalUpDownViewModel JogStep
        {
            get
            {
                return _jogStep;
            }

            set
            {
                _jogStep = value;
                RaisePropertyChanged(() => JogStep);
            }
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old up-down model to the new
        /// one. Assigning the same instance does nothing, which avoids subscribing twice.
        /// </summary>
        private DecimalUpDownViewModel MMIVoltageStep
        {
            get
            {
                return _mmiVoltageStep;
            }

            set
            {
                if(_mmiVoltageStep !=  value)
                {
                    if(_mmiVoltageStep != null)
                    {
                        _mmiVoltageStep.PropertyChanged -= OnVoltageStepSiblingPropertyChanged;
                    }

                    _mmiVoltageStep = value;

                    if (_mmiVoltageStep != null)
                    {
                        _mmiVoltageStep.PropertyChanged += OnVoltageStepSiblingPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the sibling swaps its VoltageStep model for another instance, so the value
        /// subscription follows the new object.
        /// </summary>
        private void OnSiblingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == _mmiSibling && e.PropertyName == nameof(KCubeMMISettingsViewModel.VoltageStep))
            {
                MMIVoltageStep = _mmiSibling.VoltageStep;
            }
        }

        /// <summary>
        /// Copies the sibling's step Value into JogStep as it is, with no unit conversion.
        /// </summary>
        private void OnVoltageStepSiblingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == MMIVoltageStep && e.PropertyName == nameof(DecimalUpDownViewModel.Value))
            {
                JogStep.Value = MMIVoltageStep.Value;
            }
        }

        /// <summary>
        /// True when either trigger port is in a step-move input or output mode. It has no field of
        /// its own, so both port mode setters raise its change notification.
        /// </summary>
        public bool DisplayStep => _trigger1PortMode == KCubeTriggerConfigSettings.TriggerPortMode.Step_Move_Input ||
                                   _trigger1PortMode == KCubeTriggerConfigSettings.TriggerPortMode.Step_Move_Output ||
                                   _trigger2PortMode == KCubeTriggerConfigSettings.TriggerPortMode.Step_Move_Input ||
                                   _trigger2PortMode == KCubeTriggerConfigSettings.TriggerPortMode.Step_Move_Output;
    }
}
