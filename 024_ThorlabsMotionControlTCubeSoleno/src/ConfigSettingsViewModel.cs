/*
 * Builds and drives the pages of the solenoid settings editor. Initialize must run first: it
 * creates the page list that GetSettings, PutSettings and SetEditable all loop over, loads values
 * into each page's view models and picks a page to show. GetSettings has every view model read
 * from the device settings and recomputes each page's validity and visible content. PutSettings
 * increments the settings version and has only valid view models write back. A null settings
 * object in either direction shows an error box and leaves the pages unchanged.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public class ConfigSettingsViewModel : ObservableObject
    {
        #region Properties


        /// <summary>
        /// Produces a fresh list on each call with one page named Settings, which holds a single
        /// cycle-settings view model built with the given owner.
        /// </summary>
        public List<TCubeSolenoidSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var pageStructure = new List<TCubeSolenoidSettingsPages>();
            var page1 = new TCubeSolenoidSettingsPages("Settings", new List<SettingsBaseViewModel<ITCubeSolenoidDeviceSettings>>{ 
                new CycleSettingsViewModel(owner) }); 
            pageStructure.Add(page1);

            return pageStructure;
        }

        public void Initialize(IEditableSource owner, ITCubeSolenoidDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var pageStructure = BuildPageStructure(owner);
            // Assigning through the property replaces the shared collection and notifies bindings;
            // it must happen before GetSettings, whose loops would otherwise run over the empty
            // initial collection and load nothing.
            PageSettings = new ObservableCollection<TCubeSolenoidSettingsPages>(pageStructure);

            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // set a valid page for the current tab for an initial display
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);

            // notify the UI that settings have changed / finished loading
            SetEditable(AccessLevels.EnableRestrictedSettings);

            
        }

        /// <summary>
        /// Loop through all the pages enabling/disabling access to edit calibration data.
        /// </summary>
        /// <param name="canEdit">True if the Calibration pages can be edited.</param>
        public void SetEditable(bool canEdit)
        {
            foreach (TCubeSolenoidSettingsPages page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }
        public void GetSettings(ITCubeSolenoidDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (TCubeSolenoidSettingsPages page in _pageSettings)
                {
                    // ask all models in stage to get their setting
                    foreach (var settings in page.AllPageContent)
                    {
                        settings.CurrentSettings = currentSettings;
                        settings.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A page is valid only when every view model loaded and at least one of them
                    // is to be displayed; the cycle page becomes invalid when the settings have no
                    // cycle section, because that view model then leaves IsValid false.
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting);
                    // filter based on models advice
                    page.PageContent = new
                        ObservableCollection<SettingsBaseViewModel<ITCubeSolenoidDeviceSettings>>(
                        page.AllPageContent.Where(item => item.DisplaySetting));
                }
                // Keeps the user's current page while it is still valid; otherwise takes the first
                // valid page, or null when none is valid.
                if (SelectedPage == null || !SelectedPage.IsValid) // auto select first valid page
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }

        }

        public void PutSettings(ITCubeSolenoidDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // The version is incremented before anything is written, so a positive
                // InternalVersion marks edited settings; SettingsViewModel reads it that way to
                // set CurrentSettingsModified.
                ++deviceSettings.InternalVersion;
                foreach (TCubeSolenoidSettingsPages page in _pageSettings)
                {
                    // notify the models to put their settings 
                    foreach (var settings in page.AllPageContent)
                    {
                        // View models that failed to load are skipped, so controls that were never
                        // populated are not read.
                        if (settings.IsValid)
                        {
                            settings.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        public SettingsPages<ITCubeSolenoidDeviceSettings> this[int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing; with the single page built
                // here, index 0 returns it and index 1 or -1 returns null.
                if (index < 0 || index >= _pageSettings.Count) return null;
                return _pageSettings[index];
            }
        }

        public ObservableCollection<TCubeSolenoidSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public TCubeSolenoidSettingsPages SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }
        #endregion

        #region Private Members
        private TCubeSolenoidSettingsPages _selectedPage;
        /// <summary>
        /// Starts empty rather than null, so the loops in GetSettings, PutSettings and SetEditable
        /// can run before Initialize without failing.
        /// </summary>
        private ObservableCollection<TCubeSolenoidSettingsPages> _pageSettings = new ObservableCollection<TCubeSolenoidSettingsPages>(new List<TCubeSolenoidSettingsPages>());


        #endregion
    }
}
