namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using DeviceManagerCLI;
    using Tools.WPF;

    /// <summary>
    /// Class for the device settings details view model.
    /// </summary>
    public class DeviceSettingsSectionViewModel : ObservableObject
    {
        private String _title;
        private ReadOnlyCollection<DeviceSettingsSectionItemViewModel> _details;
        private Boolean _settingsActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettingsSectionViewModel" /> class.
        /// </summary>
        /// <param name="details">The settings details.</param>
        /// <param name="settingsLoadOption">The settings load option.</param>
        public DeviceSettingsSectionViewModel(DeviceSettingsSectionItems details, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // The section's own use type wins: Always and Never fix the flag whatever load option
            // is chosen.
            switch (details.UseType)
            {
                case DeviceSettingsSectionBase.SettingsUseType.OnlyUseFileSettings:
                    SettingsActive = true;
                    break;
                case DeviceSettingsSectionBase.SettingsUseType.OnlyUseDeviceSettings:
                    SettingsActive = false;
                    break;
                default:
                    // Any other use type turns the section on only when the standard settings are
                    // being loaded.
                    SettingsActive = settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
                    break;
            }

            _title = details.Title;
            // Rows are created after the active flag is set so each row starts with the section's
            // final state; each value is shown through its ToString text.
            List<DeviceSettingsSectionItemViewModel> items = details.Items.Select((item) => new DeviceSettingsSectionItemViewModel(item.Key, item.Value.ToString(), SettingsActive)).ToList();
            // A read-only collection stops the view adding or removing rows; individual rows
            // remain editable.
            Details = new ReadOnlyCollection<DeviceSettingsSectionItemViewModel>(items);
        }

        /// <summary>
        /// Gets or sets the title (being the same as the key of the device settings section itself).
        /// </summary>
        public String Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Gets or sets the flag determining whether the settings have been activated or not.
        /// </summary>
        public Boolean SettingsActive
        {
            get
            {
                return _settingsActive;
            }

            set
            {
                _settingsActive = value;
                RaisePropertyChanged(() => SettingsActive);
            }
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        public ReadOnlyCollection<DeviceSettingsSectionItemViewModel> Details
        {
            get
            {
                return _details;
            }

            set
            {
                _details = value;
                RaisePropertyChanged(() => Details);
            }
        }
    }
}
