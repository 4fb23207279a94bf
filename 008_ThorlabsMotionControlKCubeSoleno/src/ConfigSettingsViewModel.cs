/*
 * Keeps the pages of the solenoid settings editor and moves values between a device settings
 * object and the section view models on those pages. Initialize builds one "Settings" page of
 * cycle, MMI and trigger sections, puts it in PageSettings, loads values through GetSettings,
 * selects the first valid page and sets editability. GetSettings fills every section, then judges
 * each page and rebuilds the list of sections it shows. PutSettings raises InternalVersion and
 * writes back only sections that loaded. All these methods walk _pageSettings, so until Initialize
 * replaces it they have no pages to act on.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    /// <summary>
    ///     The view model for the device settings.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// Starts as an empty collection, so SetEditable, GetSettings and PutSettings loop over
        /// nothing and the indexer returns null before Initialize runs.
        /// </summary>
        private ObservableCollection<KCubeSolenoidSettingsPages> _pageSettings = new ObservableCollection<KCubeSolenoidSettingsPages>(new List<KCubeSolenoidSettingsPages>());
        private KCubeSolenoidSettingsPages _selectedPage;
        #endregion

        #region Construction
        public ConfigSettingsViewModel()
        {
        }
        /// <summary>
        /// Builds new section objects on each call and gives each one the owner. Calling it again
        /// therefore discards any values loaded into earlier pages.
        /// </summary>
        public List<KCubeSolenoidSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var allPages = new List<KCubeSolenoidSettingsPages>();

            var settingsSection = new KCubeSolenoidSettingsPages("Settings", new List<SettingsBaseViewModel<IKCubeSolenoidDeviceSettings>>
            {
                new CycleSettingsViewModel(owner),
                new MMISettingsViewModel(owner),
                new TriggerConfigViewModel(owner, 1)
            });

            allPages.Add(settingsSection);

            return allPages;
        }

        public void Initialize(IEditableSource owner, IKCubeSolenoidDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            //Get the pages needed
            var pages = BuildPageStructure(owner);        

            //Need to do it this way to update the UI
            PageSettings = new ObservableCollection<KCubeSolenoidSettingsPages>(pages);

            // Must come after PageSettings is replaced, because GetSettings walks _pageSettings;
            // called earlier it would load the old pages.
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            //Select the first valid page
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            // Editability comes from the AccessLevels.EnableRestrictedSettings flag, not from a
            // caller argument.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        public void GetSettings(IKCubeSolenoidDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption) 
        {
            // With null settings the pages keep their old content and only an error box is shown.
            if (deviceSettings != null)
            {
                foreach (var page in _pageSettings)
                {
                    foreach (var item in page.AllPageContent)
                    {
                        // CurrentSettings is set before the section loads, so it is already in
                        // place while GetSettings runs.
                        item.CurrentSettings = currentSettings;
                        item.GetSettings(deviceSettings, settingsLoadOption);
                    }

                    // A page needs every section loaded and at least one shown. Example: three
                    // valid sections with DisplaySetting false on all of them make the page
                    // invalid, and it cannot be selected.
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting);

                    // Only the shown list is filtered; hidden sections stay in AllPageContent and
                    // are still written by PutSettings.
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<IKCubeSolenoidDeviceSettings>>
                            (page.AllPageContent.Where(item => item.DisplaySetting));
                }

                // Keeps the user's current page unless it is now invalid; if no page is valid,
                // SelectedPage becomes null.
                if (SelectedPage == null || !SelectedPage.IsValid)
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                return;
            }

            MessageBox.Show("Settings not available", "Error");
        }

        public void PutSettings(IKCubeSolenoidDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // The version rises on every call with settings, even when no section is valid.
                deviceSettings.InternalVersion++; //Update the version number

                // update all sub-settings
                foreach (var page in _pageSettings)
                foreach (var item in page.AllPageContent)
                {
                    // A section whose GetSettings failed is skipped, so its unloaded controls are
                    // never written to the device settings.
                    if (item.IsValid)
                    {
                        item.PutSettings(deviceSettings);
                    }
                }       
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        /// <summary>
        /// An index out of range gives null instead of throwing; with one page, index 1 returns
        /// null.
        /// </summary>
        public SettingsPages<IKCubeSolenoidDeviceSettings> this[int index] =>
           index < 0 || index >= _pageSettings.Count ? null : _pageSettings[index];


        public ObservableCollection<KCubeSolenoidSettingsPages> PageSettings
        {
            get => _pageSettings;
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public KCubeSolenoidSettingsPages SelectedPage
        {
            get => _selectedPage;
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }
        #endregion
    }
}
