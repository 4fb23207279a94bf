/*
 * Holds the display-intensity value of the TEC device settings as one editable integer.
 * GetSettings builds an IntegerUpDownViewModel from the device section and PutSettings writes its
 * Value back. A missing DisplayIntensity section leaves IsValid false on load and makes
 * PutSettings do nothing.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class DisplayIntensitySettingsViewModel : TECSettingsViewModel
    {
        private IntegerUpDownViewModel _displayIntensityViewModel;

        public DisplayIntensitySettingsViewModel(IEditableSource owner) : base(owner)
        {

        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        /// <summary>
        ///     Gets the individual display settings from the device.
        /// </summary>
        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            DisplayIntensitySettings settings = deviceSettings.DisplayIntensity;
            if (settings != null)
            {
                _updateOwner = false;

                // Built with the numeric arguments 1, 255 and 1 and two empty strings, unlike the
                // current-limit page, which passes a unit and a label.
                DisplayIntensityViewModel = new IntegerUpDownViewModel(_owner,
                    settings.DisplayIntensity, 1, 255, 1, "", "");

                _updateOwner = true;

                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        ///     Writes display settings to the device.
        /// </summary>
        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            DisplayIntensitySettings settings = deviceSettings.DisplayIntensity;
            if (settings != null)
            {
                // Reads the sub-model built by the last successful GetSettings; edits made in the
                // UI reach the device settings only through this copy.
                settings.DisplayIntensity = _displayIntensityViewModel.Value;
            }
        }

        public IntegerUpDownViewModel DisplayIntensityViewModel
        {
            get { return _displayIntensityViewModel; }
            set
            {
                _displayIntensityViewModel = value;
                RaisePropertyChanged(() => DisplayIntensityViewModel);
            }
        }
    }
}
