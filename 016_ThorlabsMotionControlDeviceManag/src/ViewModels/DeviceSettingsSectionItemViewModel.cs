namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using DeviceManagerCLI;
    using Tools.WPF;

    /// <summary>
    /// Class for the device settings details view model.
    /// </summary>
    public class DeviceSettingsSectionItemViewModel : ObservableObject
    {
        /// <summary>
        /// Holds one key/value row of a settings section together with whether that section is
        /// active.
        /// </summary>
        private String _title;
        private String _value;
        private Boolean _settingsActive;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettingsSectionItemViewModel" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="value">The value.</param>
        /// <param name="settingsActive">Active [yes/no].</param>
        public DeviceSettingsSectionItemViewModel(String title, String value, Boolean settingsActive)
        {
            _title = title;
            _value = value;
            // The active flag is copied from the owning section when the row is created; later
            // changes to the section are not pushed into existing rows.
            _settingsActive = settingsActive;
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
                // Raising the change on every set, even for an equal value, keeps bound views in
                // step.
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public String Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
                // The value is kept as display text, already converted to a string by the section.
                RaisePropertyChanged(() => Value);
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
                // Setting this updates only this row, not the owning section.
                RaisePropertyChanged(() => SettingsActive);
            }
        }
    }
}
