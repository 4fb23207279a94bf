/*
 * Builds the three settings pages of a NanoTrak (Tracking, Input / Output, Display), loads device
 * settings into every view model on them, and writes the valid ones back. Initialize must run
 * first, because GetSettings, PutSettings and SetEditable only walk the current page collection,
 * which starts empty. GetSettings also decides which pages count as valid, which view models are
 * shown, and which tab is selected. PageSettings and SelectedPage raise change notifications so
 * bound views follow these updates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels
{
    /// <summary>
    /// Holds the settings pages of a T-Cube NanoTrak, loads values into every page view model and
    /// writes the valid ones back to the device settings.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        #region Private Members
        // private data fields
        private ObservableCollection<NanoTrakSettingsPages> _pageSettings =
            new ObservableCollection<NanoTrakSettingsPages>(new List<NanoTrakSettingsPages>());

        /// <summary>
        /// Null when no page is valid, because selection always falls back to FirstOrDefault over
        /// valid pages.
        /// </summary>
        private NanoTrakSettingsPages _selectedPage;

        private readonly Version _version;
        #endregion //Private Members

        #region Constructors
        public ConfigSettingsViewModel(Version version)
        {
            _version = version;
        }


        #endregion // Constructors

        #region Internal Methods
        /// <summary>
        /// Page order here is the tab order; the display page takes the tracking view model so both
        /// share the same tracking state.
        /// </summary>
        public List<NanoTrakSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // A fresh list and fresh view models on every call, so nothing is shared with pages
            // built earlier.
            List<NanoTrakSettingsPages> pageSettings = new List<NanoTrakSettingsPages>();

            TrackingSettingsViewModel trackingVM = new TrackingSettingsViewModel(owner);
            pageSettings.Add(new NanoTrakSettingsPages("Tracking", new List<SettingsBaseViewModel<INanoTrakDeviceSettings>> { trackingVM }));
            // This page holds two view models, so its validity and visibility depend on both of
            // them.
            pageSettings.Add(new NanoTrakSettingsPages("Input / Output", new List<SettingsBaseViewModel<INanoTrakDeviceSettings>> { new IOSettingsViewModel(owner), new InputSignalSettingsViewModel(owner) }));
            pageSettings.Add(new NanoTrakSettingsPages("Display", new List<SettingsBaseViewModel<INanoTrakDeviceSettings>> { new GUISettingsViewModel(owner, trackingVM, null) }));
            return pageSettings;
        }


        /// <summary>
        /// The order matters: PageSettings must be replaced before GetSettings, which iterates the
        /// backing field and would otherwise load into the old or empty collection.
        /// </summary>
        public void Initialize(IEditableSource owner, INanoTrakDeviceSettings deviceSettings, bool currentSettings, 
                                        DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Build settings pages
            var pageSettings =  BuildPageStructure(owner);

            // Setup the page collections
            PageSettings = new ObservableCollection<NanoTrakSettingsPages>(pageSettings);
            
            // Load the configuration
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // Set first valid tab
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);

            // Applied after loading so the newly built pages receive the access-level flag.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        /// <summary>
        /// Only affects pages in the current collection; pages assigned later through PageSettings
        /// need another call.
        /// </summary>
        public void SetEditable(bool canEdit)
        {
            foreach (NanoTrakSettingsPages page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        /// <summary>
        /// With null settings a message box is shown and pages, validity and selection stay as they
        /// were.
        /// </summary>
        public void GetSettings(INanoTrakDeviceSettings deviceSettings, bool currentSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                // Update each of the pages
                foreach (NanoTrakSettingsPages page in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<INanoTrakDeviceSettings> settings in page.AllPageContent)
                    {
                        // Set before loading so each view model's GetSettings sees whether current
                        // settings are being loaded.
                        settings.CurrentSettings = currentSettings;
                        // A page is valid only if every view model is valid and at least one is
                        // displayed. For example, two valid but hidden view models make the page
                        // invalid and skip it as a tab.
                        settings.GetSettings(deviceSettings, settingsLoadOption);
                    }

                    // Count the number of valid content pages (unlikely to be used as design means settings shouldn't be invalid)
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) &&
                                   page.AllPageContent.Any(item => item.DisplaySetting);

                    // Remove hidden settings from the page display content
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<INanoTrakDeviceSettings>>( page.AllPageContent.Where( item => item.DisplaySetting) );

                }

                // Use the SelectedPage variable to change to the first valid Tab
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    // A still-valid selection is kept; otherwise the first valid page is chosen,
                    // or null if there is none.
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else // missing settings
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
            }
        }

        public void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // Incremented once per call, even when no view model turns out valid.
                deviceSettings.InternalVersion++;

                // Update each of the pages
                foreach (NanoTrakSettingsPages page in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<INanoTrakDeviceSettings> settings in page.AllPageContent)
                    {
                        // Invalid view models write nothing, so their fields in deviceSettings
                        // keep their previous values.
                        if (settings.IsValid)
                        {
                            settings.PutSettings(deviceSettings);
                        }
                    }
                }
            }            
            else // missing settings
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
            }}

        #endregion // Internal Methods

        #region Public Properties

        /// <summary>
        /// Out-of-range indexes return null instead of throwing. With three pages, -1 and 3 both
        /// give null.
        /// </summary>
        public SettingsPages<INanoTrakDeviceSettings> this[int index]
        {
            get
            {
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }
                else
                {
                    return _pageSettings[index];
                }
            }
        }

        public ObservableCollection<NanoTrakSettingsPages> PageSettings
        {
            get => _pageSettings;
            set
            {
                // Replacing the collection neither reloads settings nor reapplies editability;
                // callers do that, as Initialize does.
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public NanoTrakSettingsPages SelectedPage
        {
            get => _selectedPage;
            set
            {
                // There is no equality check, so every assignment raises the notification, even
                // with the same page.
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        #endregion // Public Properties
    }
}
