namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    using Tools.WPF;
    using DeviceManagerUI.ViewModels;
    using DeviceManagerCLI;
    using MotionControl.TCube.InertialMotorCLI;
    using Thorlabs.MotionControl.Tools.Common;

    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Provides the ViewModel for a InertialMotor Settings.
    /// </summary>
    ///
    public class ConfigSettingsViewModel : ObservableObject
    {
        #region Private Data

        /// <summary>
        /// Starts empty, so SetEditable and GetSettings do nothing until Initialize replaces the
        /// collection.
        /// </summary>
        private ObservableCollection<InertialMotorSettingsPages> _pageSettings = new ObservableCollection<InertialMotorSettingsPages>(new List<InertialMotorSettingsPages>());

        private InertialMotorSettingsPages _selectedPage;

        #endregion Private Data

        /// <summary>
        /// Builds one page per channel, from MotorChannel1 through MotorChannel4, using the
        /// channel's string value as the title. The enum values are assumed contiguous for the
        /// increment to visit each channel once.
        /// </summary>
        public List<InertialMotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var newPages = new List<InertialMotorSettingsPages>();

            for (var c = InertialMotorStatus.MotorChannels.Channel1; c <= InertialMotorStatus.MotorChannels.Channel4; c++)
            {
                var pages = new InertialMotorSettingsPages(c.GetStringValue(),
                    new List<SettingsBaseViewModel<IInertialMotorDeviceSettings>>
                    {
                        new DisplaySettingsViewModel(owner, c),

                        new DriveSettingsViewModel(owner, c), 
                        new JogSettingsViewModel(owner, c),
                        new ButtonSettingsViewModel(owner, c),
                        new PotSettingsViewModel(owner, c),
                    });
                newPages.Add(pages);
            }
            return newPages;
        }

        public void Initialize(IEditableSource owner, IInertialMotorDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var pages = BuildPageStructure(owner);

            // Pages must be assigned before GetSettings, which iterates _pageSettings.
            PageSettings = new ObservableCollection<InertialMotorSettingsPages>(pages);

            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // set the default display page to the first one found that has all valid settings.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);

            // Edit rights follow the restricted-settings access level rather than a value passed
            // in.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var pages in _pageSettings)
            {
                pages.SetEditable(canEdit);
            }
        }

        /// <summary>
        /// Parses the inertial motor settings, assigning the individual properties to the corresponding ViewModels.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="currentSettings">Current or saved settings.</param>
        /// <param name="settingsLoadOption">The settings load option.</param>
        public void GetSettings(IInertialMotorDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                // build the setting pages from all valid settings
                foreach (var page in _pageSettings)
                {
                    foreach (var setting in page.AllPageContent)
                    {
                        // Each section is told whether it holds current or saved settings before
                        // it reads them.
                        setting.CurrentSettings = currentSettings;
                        setting.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A page with nothing displayable counts as invalid even if every section
                    // loaded.
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting == true);   // only mark page as valid if all settings loaded are valid and some are displayed
                    // Only sections flagged for display are shown; hidden sections stay in
                    // AllPageContent and are still written back.
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<IInertialMotorDeviceSettings>>(page.AllPageContent.Where(page1 => page1.DisplaySetting == true));
                }

                // Keeps the user's page across reloads while it stays valid; if no page is valid
                // the selection becomes null.
                if (SelectedPage == null || SelectedPage.IsValid == false)  // this sets the default page to the first one found if current is invalid
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }
        /// <summary>
        /// Updates the inertial motor settings, persisting the data back to the corresponding properties.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        public void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // update the config settings version number
                deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;

                foreach (var page in _pageSettings)
                {
                    foreach (var setting in page.AllPageContent)
                    {
                        // Sections whose device settings were missing at load time are not
                        // written, so their stored values stay untouched.
                        if (setting.IsValid)         // only refresh settings that were valid when loaded
                        {
                            setting.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }
        /// <summary>
        /// Gets the specified page.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The page, or null if the index is out of range.</returns>
        [System.Runtime.CompilerServices.IndexerName("PageItem")]
        public SettingsPages<IInertialMotorDeviceSettings> this[int index]
        {
            // Out-of-range indexes, negative included, return null rather than throwing.
            get
            {
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }
                return _pageSettings[index];
            }
        }

        #region Public Data
        /// <summary>
        /// Gets or sets the page settings.
        /// </summary>
        /// <value>The page settings.</value>
        public ObservableCollection<InertialMotorSettingsPages> PageSettings
        {
            get
            {
                return _pageSettings;
            }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public InertialMotorSettingsPages SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        #endregion //Public Data

    }
}
