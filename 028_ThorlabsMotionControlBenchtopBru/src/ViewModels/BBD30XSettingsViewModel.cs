/*
 * Settings view model for BBD30X brushless controllers that reads both its active settings and its
 * motor settings as tuned brushless settings. GetBrushlessTunedMotorSettings looks up settings for
 * the selected actuator while ShowCurrentSettings is false. If that lookup returns null, it sets
 * ShowCurrentSettings to true and reads the device's own settings instead. The
 * IsRestrictionRemoved setter also updates custom saving and the enabling of restricted settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public class BBD30XSettingsViewModel : SettingsViewModel
    {
        public BBD30XSettingsViewModel(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, BenchtopBrushlessBaseViewModel deviceDisplayViewModel, bool isBBD303Variant)
            : base(motorMoveSettings, tunerContent, resetStageToDefaultsHandler, deviceDisplayViewModel, isBBD303Variant)
        {
            _alwaysAllowEnableRestricted = true;
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new BrushlessTunedMotorSettingsFactory();
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetBrushlessTunedMotorSettings();
        }

        protected override IMotorDeviceSettings GetMotorDeviceSettings()
        {
            return GetBrushlessTunedMotorSettings();
        }

        private BrushlessTunedMotorSettings GetBrushlessTunedMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                // The actuator is selected first so that ActuatorName names the chosen actuator
                // before the lookup.
                SelectActuator();
                var brushlessTunedMotorSettings = BrushlessTunedMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (brushlessTunedMotorSettings != null)
                    return brushlessTunedMotorSettings;

                // No settings were found for this actuator, so the flag is set and later calls go
                // straight to the device settings below.
                ShowCurrentSettings = true;             
            }

            return BrushlessTunedMotorSettings.GetSettings(Settings);
        }
        
        public PhysicalSettings GetPhysicalSettings()
        {
            return GetBrushlessTunedMotorSettings().Physical;
        }

        public override bool IsRestrictionRemoved
        {
            get => base.IsRestrictionRemoved;
            set
            {
                // The setter writes the backing field directly and not through the base setter.
                // Restricted settings are enabled if the restriction is removed or if the access
                // level allows them.
                _isRestrictionRemoved = value;
                RaisePropertyChanged(() => IsRestrictionRemoved);
                CanCustomSave = IsCustomSettings;
                EnableRestrictedSettings(IsRestrictionRemoved || AccessLevels.EnableRestrictedSettings);
            }
        }
    }
}
