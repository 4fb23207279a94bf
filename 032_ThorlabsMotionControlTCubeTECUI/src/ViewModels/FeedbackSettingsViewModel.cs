/*
 * Presents the TEC feedback loop's proportional, integral and derivative gains as three editable
 * integers. GetSettings rebuilds all three sub-models from the device's FeedbackLoop section and
 * marks the page valid and active for the given load option; PutSettings copies all three values
 * back into that section. PutSettings relies on a prior successful GetSettings, since it reads the
 * sub-models that load creates, and neither method touches a null section.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class FeedbackSettingsViewModel : TECSettingsViewModel
    {
        private IntegerUpDownViewModel _proportionalGainViewModel;
        private IntegerUpDownViewModel _integralGainViewModel;
        private IntegerUpDownViewModel _derivativeGainViewModel;

        public FeedbackSettingsViewModel(IEditableSource owner) : base(owner)
        {

        }

        /// <summary>
        ///     Gets the feedback loop settings from the device.
        /// </summary>
        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Reset before loading so that a null FeedbackLoop section leaves the page invalid and
            // keeps the previous sub-models.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            FeedbackLoopSettings settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                _updateOwner = false;

                // The proportional gain is built with a first numeric argument of 1 where the
                // integral and derivative gains use 0; all three share 100 and 1 as the next two
                // arguments.
                ProportionalGainViewModel = new IntegerUpDownViewModel(_owner,
                    settings.ProportionalGain, 1, 100, 1, "Proportional Gain", "");

                IntegralGainViewModel = new IntegerUpDownViewModel(_owner,
                    settings.IntegralGain, 0, 100, 1, "Integral Gain", "");

                DerivativeGainViewModel = new IntegerUpDownViewModel(_owner,
                    settings.DerivativeGain, 0, 100, 1, "Derivative Gain", "");

                // Restored only after all three sub-models are assigned, so none of the three
                // property changes during the load runs with the flag set.
                _updateOwner = true;

                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        ///     Writes  settings to the device.
        /// </summary>
        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            FeedbackLoopSettings settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                settings.ProportionalGain = _proportionalGainViewModel.Value;
                settings.IntegralGain = _integralGainViewModel.Value;
                settings.DerivativeGain = _derivativeGainViewModel.Value;
            }
        }

        public IntegerUpDownViewModel ProportionalGainViewModel
        {
            get { return _proportionalGainViewModel; }
            set
            {
                _proportionalGainViewModel = value;
                RaisePropertyChanged(() => ProportionalGainViewModel);
            }
        }

        public IntegerUpDownViewModel IntegralGainViewModel
        {
            get { return _integralGainViewModel; }
            set
            {
                _integralGainViewModel = value;
                RaisePropertyChanged(() => IntegralGainViewModel);
            }
        }

        public IntegerUpDownViewModel DerivativeGainViewModel
        {
            get { return _derivativeGainViewModel; }
            set
            {
                _derivativeGainViewModel = value;
                RaisePropertyChanged(() => DerivativeGainViewModel);
            }
        }
    }
}
