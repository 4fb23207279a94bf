using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.FilterFlipperCLI;


namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    /// <summary>
    /// This class contains the Settings data and manages all page setting
    /// </summary>
    public class ConfigSettingsViewModel : Tools.WPF.ObservableObject
    {
        #region Fields

        private ObservableCollection<FilterFlipperSettingsPages> _pageSettings = new ObservableCollection<FilterFlipperSettingsPages>(new List<FilterFlipperSettingsPages>() );

        FilterFlipperSettingsPages _selectedPage;
        #endregion

        #region Methods

        /// <summary>
        /// Create the list of page tabs and corrsponding data setting pages
        /// This is defining the Content order into which data setting page belongs
        /// </summary>
        /// <returns></returns>
        public List<FilterFlipperSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            List<FilterFlipperSettingsPages> pages = new List<FilterFlipperSettingsPages>();

            // All three editors share one "Settings" tab, in this order: pin 1, pin 2, then
            // transit time.
            FilterFlipperSettingsPages page = new FilterFlipperSettingsPages("Settings", new List<SettingsBaseViewModel<IFilterFlipperDeviceSettings>>
                                                                                                      { new DigIO1SettingsViewModel(owner),
                                                                                                        new DigIO2SettingsViewModel(owner),
                                                                                                        new TransitTimeSettingsViewModel(owner)
                                                                                                      });
            
            pages.Add(page);

            return pages;
        }

        /// <summary>
        /// Invokes the Settings data
        /// </summary>
        /// <param name="deviceSettings"></param>
        /// <param name="currentSettings"></param>
        /// <param name="settingsLoadOption"></param>
        public void Initialize(IEditableSource owner, IFilterFlipperDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Pages must exist before GetSettings runs, since GetSettings only fills the pages
            // already held in PageSettings.
            List<FilterFlipperSettingsPages> pages = BuildPageStructure(owner);
            PageSettings = new ObservableCollection<FilterFlipperSettingsPages>(pages);
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // refresh visibility in page tab
            SelectedPage = _pageSettings.FirstOrDefault(item => item.IsValid);
            // Editing is gated by the access level, so a user without restricted-settings access
            // sees the values read-only.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (FilterFlipperSettingsPages page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        #region private methods

        /// <summary>
        /// Get the data from the device settings into the Page structure
        /// </summary>
        /// <param name="deviceSettings"></param>
        /// <param name="currentSettings">Indicates if only the in-use settings should be load</param>
        /// <param name="settingsLoadOption"></param>
        public void GetSettings(IFilterFlipperDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (FilterFlipperSettingsPages pageTab in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<IFilterFlipperDeviceSettings> pageControl in pageTab.AllPageContent) 
                    {
                        pageControl.CurrentSettings = currentSettings;
                        pageControl.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A tab counts as valid only if every editor loaded and at least one of them
                    // is displayed; a tab with nothing to show is never selected.
                    pageTab.IsValid = pageTab.AllPageContent.All(item => item.IsValid) && pageTab.AllPageContent.Any(item => item.DisplaySetting);
                    // Only displayed editors go into PageContent, while AllPageContent keeps the
                    // full list for loading and saving.
                    pageTab.PageContent = new ObservableCollection<SettingsBaseViewModel<IFilterFlipperDeviceSettings>>(pageTab.AllPageContent.Where(page => page.DisplaySetting));
                }

                // if the current SelectedPage is not valid (doesn't have visible settings)  
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    // then, get the first valid page
                    SelectedPage = _pageSettings.FirstOrDefault(item => item.IsValid);
                }
                return;
            }
            // A null settings object leaves the pages untouched and only shows the message.
            System.Windows.MessageBox.Show("Settings not available", "Error");
        }

        /// <summary>
        /// Put the data in Page structure back into the device settings
        /// </summary>
        /// <param name="deviceSettings"></param>
        public void PutSettings(IFilterFlipperDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // update settings version number
                deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;

                // update settings  
                foreach (FilterFlipperSettingsPages pagesTab in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<IFilterFlipperDeviceSettings> pageControl in pagesTab.AllPageContent)
                    {
                        // only if setting is valid
                        if (pageControl.IsValid)
                        {
                            pageControl.PutSettings(deviceSettings);
                        }
                    }
                }
                return;
            }
            System.Windows.MessageBox.Show("Settings not available", "Error");
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Access to individual page
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public SettingsPages<IFilterFlipperDeviceSettings> this[int index]
        {
            get
            {
                // Out-of-range indices return null instead of throwing.
                if ((index >= 0) && (index < _pageSettings.Count))
                    return _pageSettings[index];
                else
                    return null;
            }
        }

        /// <summary>
        /// The Page Tab for data setting
        /// </summary>
        public ObservableCollection<FilterFlipperSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        /// <summary>
        /// Sets the selected page - Views listen to this to change active page
        /// </summary>
        public FilterFlipperSettingsPages SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        #endregion
    }
}
