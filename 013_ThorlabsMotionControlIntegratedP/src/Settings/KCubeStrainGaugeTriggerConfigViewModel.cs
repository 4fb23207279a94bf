/*
 * Edits the two trigger ports of a strain-gauge K-Cube. GetSettings copies the device's trigger
 * configuration into bindable properties and up-down view models, and PutSettings writes them
 * back. The two port modes drive ShowLowerLimit, ShowUpperLimit and ShowParameters, so the setter
 * for either mode re-raises all three change notifications. GetSettings must run first, because it
 * creates the smoothing and limit view models that PutSettings reads. A settings object of the
 * wrong type, or one without trigger settings, leads to an error message box in either method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using System.Windows;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using System.Windows.Controls;
using Thorlabs.MotionControl.Tools.Common;

using static Thorlabs.MotionControl.GenericPiezoCLI.Settings.KCubeTriggerConfigSettingsStrainGauge;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;



namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class KCubeStrainGaugeTriggerConfigViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        private Dictionary<TriggerPortMode, string> _triggerPortModes;
        private Dictionary<TriggerPolarity, string> _triggerPolarities;

        private TriggerPortMode _trigger1PortMode;
        private TriggerPolarity _trigger1Polarity;

        private TriggerPortMode _trigger2PortMode;
        private TriggerPolarity _trigger2Polarity;

        private IntegerUpDownViewModel _smoothingSamplesViewModel;

        private DecimalUpDownViewModel _upperLimitViewModel;
        private DecimalUpDownViewModel _lowerLimitViewModel;

        /// <summary>
        /// Port modes that compare the position against the lower limit; ShowLowerLimit is true
        /// when either trigger uses one of them. OutsideLimits and InsideLimits are also in
        /// _upperLimitModes, so those two modes show both limit fields.
        /// </summary>
        private static List<TriggerPortMode> _lowerLimitModes = new List<TriggerPortMode> {
            TriggerPortMode.PositionBelowLowerLimit,
            TriggerPortMode.OutsideLimits,
            TriggerPortMode.InsideLimits,
            TriggerPortMode.PositionAboveLowerLimit,
        };

        /// <summary>
        /// Port modes that use the upper limit, read by ShowUpperLimit in the same way as the lower
        /// list.
        /// </summary>
        private static List<TriggerPortMode> _upperLimitModes = new List<TriggerPortMode> {
            TriggerPortMode.PositionAboveUpperLimit,
            TriggerPortMode.OutsideLimits,
            TriggerPortMode.InsideLimits,
            TriggerPortMode.PositionBelowUpperLimit,
        };



        public KCubeStrainGaugeTriggerConfigViewModel(IEditableSource owner, int column = 1)
            : base(owner, false)
        {
            // Both description dictionaries are filled here, so the polarity and mode choices
            // exist before any settings are loaded.
            TriggerPolarities = EnumAttribute.EnumDescriptions<TriggerPolarity>();
            TriggerPortModes = EnumAttribute.EnumDescriptions<TriggerPortMode>();
        }


        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first and set back to true only on the success path, so a missing
            // or wrong-typed settings object leaves the view invalid.
            IsValid = false;

            IIntegratedPrecisionPiezoDeviceSettings _piezoDeviceSettings = deviceSettings as IIntegratedPrecisionPiezoDeviceSettings;
            if (_piezoDeviceSettings != null)
            {
                KCubeTriggerConfigSettingsStrainGauge _triggerConfigSettings = _piezoDeviceSettings.TriggerConfigSettings;
                if (_triggerConfigSettings != null)
                {
                    // _updateOwner stays false while every property below is filled from the
                    // device, and becomes true only after the last one. The setters call
                    // MarkAsModified, so the flag brackets those calls.
                    _updateOwner = false;

                    // Each stored polarity and mode goes through EnumAttribute.ValidateValue, with
                    // ActiveLow or Disabled as the fallback argument. Setting the modes here also
                    // raises the Show* notifications.
                    Trigger1Polarity = EnumAttribute.ValidateValue<TriggerPolarity>(_triggerConfigSettings.Trigger1Polarity, TriggerPolarity.ActiveLow);
                    Trigger1PortMode = EnumAttribute.ValidateValue<TriggerPortMode>(_triggerConfigSettings.Trigger1Mode, TriggerPortMode.Disabled);
                    Trigger2Polarity = EnumAttribute.ValidateValue<TriggerPolarity>(_triggerConfigSettings.Trigger2Polarity, TriggerPolarity.ActiveLow);
                    Trigger2PortMode = EnumAttribute.ValidateValue<TriggerPortMode>(_triggerConfigSettings.Trigger2Mode, TriggerPortMode.Disabled);

                    // A new up-down view model is built on each load, bounded from 0 to 1000
                    // samples.
                    SmoothingSamplesViewModel = new IntegerUpDownViewModel(_owner, _triggerConfigSettings.SmoothingSamples, 0, 1000);

                    // Limits are rounded to two decimals with Decimal.Round's default banker's
                    // rounding, so 12.345 becomes 12.34 and 12.355 becomes 12.36. They are then
                    // bounded from 0 to 100 with a step of 1.0.
                    LowerLimitViewModel = new DecimalUpDownViewModel(_owner, Decimal.Round(_triggerConfigSettings.LowerLimit,2), decimal.Zero, new decimal(100), 1.0m);
                    UpperLimitViewModel = new DecimalUpDownViewModel(_owner, Decimal.Round(_triggerConfigSettings.UpperLimit, 2), decimal.Zero, new decimal(100), 1.0m);

                    _updateOwner = true;

                    // ActiveSettings comes from the trigger settings for the requested load
                    // option.
                    ActiveSettings = _triggerConfigSettings.IsActiveSettings(settingsLoadOption);
                    IsValid = true;
                    return;
                }
            }

            // Reached when the cast fails or TriggerConfigSettings is null; IsValid stays false.
            MessageBox.Show("Settings not available", "Error");
        }

        /// <summary>
        /// Copies the four port settings, the smoothing samples and both limits into the device's
        /// trigger configuration. It reads .Value from the up-down view models, so GetSettings must
        /// have created them first.
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IIntegratedPrecisionPiezoDeviceSettings _piezoDeviceSettings = deviceSettings as IIntegratedPrecisionPiezoDeviceSettings;
            if (_piezoDeviceSettings != null)
            {
                KCubeTriggerConfigSettingsStrainGauge _triggerConfigSettings = _piezoDeviceSettings.TriggerConfigSettings;
                if (_triggerConfigSettings != null)
                {
                    _triggerConfigSettings.Trigger1Polarity = Trigger1Polarity;
                    _triggerConfigSettings.Trigger1Mode = Trigger1PortMode;
                    _triggerConfigSettings.Trigger2Polarity = Trigger2Polarity;
                    _triggerConfigSettings.Trigger2Mode = Trigger2PortMode;

                    _triggerConfigSettings.SmoothingSamples = SmoothingSamplesViewModel.Value;

                    // The upper limit is written before the lower one, each taken from its up-down
                    // view model.
                    _triggerConfigSettings.UpperLimit = UpperLimitViewModel.Value;
                    _triggerConfigSettings.LowerLimit = LowerLimitViewModel.Value;

                    return;
                }
            }

            // Shown when the cast fails or there is no trigger configuration; nothing is written.
            MessageBox.Show("Settings cant be saved", "Error");
        }

        /// <summary>
        /// True when either trigger uses a mode from _lowerLimitModes. Example: Trigger1
        /// PositionBelowLowerLimit with Trigger2 Disabled gives true here and false for
        /// ShowUpperLimit.
        /// </summary>
        public bool ShowLowerLimit
        {
            get { return _lowerLimitModes.Contains(Trigger1PortMode) || _lowerLimitModes.Contains(Trigger2PortMode); }
        }

        public bool ShowUpperLimit
        {
            get { return _upperLimitModes.Contains(Trigger1PortMode) || _upperLimitModes.Contains(Trigger2PortMode); }
        }

        /// <summary>
        /// Example: Trigger1 PositionAboveUpperLimit with Trigger2 Disabled gives ShowLowerLimit
        /// false and ShowUpperLimit true, so this is true. With both ports Disabled, all three are
        /// false.
        /// </summary>
        public bool ShowParameters
        {
            get { return ShowLowerLimit || ShowUpperLimit; }
        }

        /// <summary>
        /// GetSettings replaces this view model as a whole. The setter raises a change notification
        /// but does not call MarkAsModified.
        /// </summary>
        public DecimalUpDownViewModel LowerLimitViewModel
        {
            get
            {
                return _lowerLimitViewModel;
            }
            set
            {
                _lowerLimitViewModel = value;
                RaisePropertyChanged(() => LowerLimitViewModel);
            }
        }

        public DecimalUpDownViewModel UpperLimitViewModel
        {
            get
            {
                return _upperLimitViewModel;
            }
            set
            {
                _upperLimitViewModel = value;
                RaisePropertyChanged(() => UpperLimitViewModel);
            }
        }

        /// <summary>
        /// Unlike the limit view models, replacing this one also calls MarkAsModified, which
        /// GetSettings does while _updateOwner is false.
        /// </summary>
        public IntegerUpDownViewModel SmoothingSamplesViewModel
        {
            get
            {
                return _smoothingSamplesViewModel;
            }
            set
            {
                _smoothingSamplesViewModel = value;
                RaisePropertyChanged(() => SmoothingSamplesViewModel);
                MarkAsModified();
            }
        }


        /// <summary>
        /// Gets/Sets the Trigger Polarities Enum Description Dictionary
        /// </summary>
        public Dictionary<TriggerPolarity, string> TriggerPolarities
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

        /// <summary>
        /// Gets/Sets the Trigger Port Modes Enum Description Dictionary
        /// </summary>
        public Dictionary<TriggerPortMode, string> TriggerPortModes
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


        /// <summary>
        /// Gets/Sets the Trigger Port Polarity
        /// </summary>
        public TriggerPolarity Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set
            {

                // Polarity feeds no Show* property, so only its own change is raised.
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets/Sets the Trigger Port Mode
        /// </summary>
        public TriggerPortMode Trigger1PortMode
        {
            get { return _trigger1PortMode; }
            set
            {

                // A mode change can switch which limit fields apply, so the three derived
                // visibility properties are re-raised along with the mode itself.
                _trigger1PortMode = value;
                RaisePropertyChanged(() => Trigger1PortMode);
                RaisePropertyChanged(() => ShowLowerLimit);
                RaisePropertyChanged(() => ShowUpperLimit);
                RaisePropertyChanged(() => ShowParameters);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets/Sets the Trigger Port Polarity
        /// </summary>
        public TriggerPolarity Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set
            {

                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets/Sets the Trigger2 Port Mode
        /// </summary>
        public TriggerPortMode Trigger2PortMode
        {
            get { return _trigger2PortMode; }
            set
            {

                // Same notifications as Trigger1PortMode, because the Show* properties look at
                // both ports.
                _trigger2PortMode = value;
                RaisePropertyChanged(() => Trigger2PortMode);
                RaisePropertyChanged(() => ShowLowerLimit);
                RaisePropertyChanged(() => ShowUpperLimit);
                RaisePropertyChanged(() => ShowParameters);
                MarkAsModified();
            }
        }







    }
}
