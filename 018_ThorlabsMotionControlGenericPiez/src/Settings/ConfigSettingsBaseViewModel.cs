/*
 * Drives a paged settings editor over one piezo device settings object. Initialize asks the
 * subclass for its pages through BuildPageStructure, loads every item from the device settings,
 * selects the first page that loaded and applies editability from the access level. GetSettings
 * marks a page valid only when all its items loaded and at least one is shown, and fills
 * PageContent with just the shown items. PutSettings writes back only items that loaded.
 * PageSettings and SelectedPage raise change notifications so a view can bind to them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public abstract class ConfigSettingsBaseViewModel<T> : ObservableObject where T : ICommonPiezoDeviceSettings
    {
        #region Fields

        /// <summary>
        /// Starts empty, so SetEditable, GetSettings, PutSettings and the indexer do nothing before
        /// Initialize rather than fail.
        /// </summary>
        private ObservableCollection<SettingsPages<T>> _pageSettings = new ObservableCollection<SettingsPages<T>>(new List<SettingsPages<T>>());
        private SettingsPages<T> _selectedPage;

        #endregion Fields

        #region Constructors

        protected ConfigSettingsBaseViewModel()
        {
        }

        #endregion Constructors

        #region Properties
        public ObservableCollection<SettingsPages<T>> PageSettings
        {
            get => _pageSettings;
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public SettingsPages<T> SelectedPage
        {
            get => _selectedPage;
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called once per Initialize; the returned list becomes the new PageSettings.
        /// </summary>
        public abstract List<SettingsPages<T>> BuildPageStructure(IEditableSource owner);

        public void Initialize(IEditableSource owner, T deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var items = BuildPageStructure(owner);

            PageSettings = new ObservableCollection<SettingsPages<T>>(items);
            // Must follow the assignment above, because GetSettings walks _pageSettings and would
            // otherwise load the old pages.
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // Overrides any selection GetSettings made; it is null when no page loaded.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            // EnableRestrictedSettings is passed straight through as the edit flag for every page.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (SettingsPages<T> page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        public void GetSettings(T deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (SettingsPages<T> pageContent in _pageSettings)
                {
                    foreach (var settingsBaseViewModel in pageContent.AllPageContent)
                    {
                        // CurrentSettings is set before each item loads.
                        settingsBaseViewModel.CurrentSettings = currentSettings;
                        settingsBaseViewModel.GetSettings(deviceSettings, settingsLoadOption);
                    }

                    // For example, a page whose items all loaded but none is shown stays invalid
                    // and so is never selected by default.
                    pageContent.IsValid = (pageContent.AllPageContent.All(item => item.IsValid) && pageContent.AllPageContent.Any(item => item.DisplaySetting));
                    // Rebuilt on every load, so the visible items follow each item's
                    // DisplaySetting as it stood after its own GetSettings.
                    pageContent.PageContent = new ObservableCollection<SettingsBaseViewModel<T>>(pageContent.AllPageContent.Where(page => page.DisplaySetting));
                }

                // An existing selection is kept while it is still valid; otherwise the first valid
                // page, or null, is chosen.
                if ((SelectedPage == null) || (!SelectedPage.IsValid))
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
                return;
            }
            // With null settings the pages keep their previous state and the user only sees this
            // message.
            MessageBox.Show("Settings not available", "Error");
        }

        /// <summary>
        /// Writes every item that loaded back into the given settings.
        /// </summary>
        public void PutSettings(T deviceSettings)
        {
            if (deviceSettings == null)
            {
                return;
            }
            foreach (SettingsPages<T> page in _pageSettings)
            {
                // Items whose GetSettings failed are skipped, so their sections of the device
                // settings are left untouched.
                foreach (var item in page.AllPageContent.Where(item => item.IsValid))
                {
                    item.PutSettings(deviceSettings);
                }
            }
        }

        public SettingsPages<T> this[int index]
        {
            get
            {
                // An out-of-range index gives null instead of throwing.
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }

                return _pageSettings[index];
            }
        }
        #endregion
    }
}
