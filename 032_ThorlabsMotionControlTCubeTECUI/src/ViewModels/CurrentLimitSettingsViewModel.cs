/*
 * Exposes the device's current-limit section as one editable integer for a settings page.
 * GetSettings builds an IntegerUpDownViewModel from the device value, the UI edits it, and
 * PutSettings copies its Value back into the same section. GetSettings must succeed with a
 * non-null CurrentLimit section before PutSettings runs, because PutSettings reads the sub-model
 * that the load creates.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class CurrentLimitSettingsViewModel : TECSettingsViewModel
    {
        /// <summary>
		///     The Current Limit view model.
		/// </summary>
        private IntegerUpDownViewModel _currentLimitViewModel;

        public CurrentLimitSettingsViewModel(IEditableSource owner) : base(owner)
        {

        }

        /// <summary>
        ///     Gets the current limit from the device.
        /// </summary>
        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that device settings without a CurrentLimit section leave the page
            // marked invalid; it becomes true only after a successful load.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            CurrentLimitSettings settings = deviceSettings.CurrentLimit;
            if (settings != null)
            {
                // _updateOwner is off only while the sub-model is rebuilt, so whatever the base
                // class ties to this flag does not run for the load itself.
                _updateOwner = false;

                CurrentLimitViewModel = new IntegerUpDownViewModel(_owner,
                    settings.CurrentLimit, 100, 1000, 1, "mA", "Current Limit");

                _updateOwner = true;

                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        ///     Writes the current limit to the device.
        /// </summary>
        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            CurrentLimitSettings settings = deviceSettings.CurrentLimit;
            if (settings != null)
            {
                settings.CurrentLimit = _currentLimitViewModel.Value;
            }
        }

        public IntegerUpDownViewModel CurrentLimitViewModel
        {
            get { return _currentLimitViewModel; }
            set
            {
                _currentLimitViewModel = value;
                RaisePropertyChanged(() => CurrentLimitViewModel);
            }
        }
    }
}
