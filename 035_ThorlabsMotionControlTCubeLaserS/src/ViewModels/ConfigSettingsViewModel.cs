/*
 * Builds and drives the settings pages shown for a laser source device. BuildPageStructure creates
 * two pages of per-section view models tied to an editable owner, and Initialize puts them in the
 * page collection, loads their values through GetSettings, selects a page and applies edit rights.
 * GetSettings fills every item from a device settings object and works out which pages are valid
 * and which items each page shows. PutSettings increments the settings version and writes back
 * only the items that loaded. The page collection and the selected page are the state these
 * methods share, and both raise change notifications for binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    public class ConfigSettingsViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// Starts empty rather than null, so SetEditable, GetSettings, PutSettings and the indexer
        /// find no pages if they are called before Initialize.
        /// </summary>
        private ObservableCollection<LaserSourceSettingsPages> _pageSettings = new ObservableCollection<LaserSourceSettingsPages>(new List<LaserSourceSettingsPages>());

        #endregion

        #region Constructors

        public ConfigSettingsViewModel()
        {
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Each call returns new view models wired to the given owner. The "Control" page holds the
        /// display mode and control settings, and the "Advanced" page holds the input source and
        /// display intensity settings. The order of this list is the order PageSettings and the
        /// indexer use.
        /// </summary>
        public List<LaserSourceSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var pageSettings = new List<LaserSourceSettingsPages>();

            // Create settings page
            var settingsPage = new LaserSourceSettingsPages("Control", new List<SettingsBaseViewModel<ILaserSourceDeviceSettings>>{new DisplayModeSettingsViewModel(owner), 
                                                                                                                                  new ControlSettingsViewModel(owner)});
            pageSettings.Add(settingsPage);

            //Create advanced page
            settingsPage = new LaserSourceSettingsPages("Advanced", new List<SettingsBaseViewModel<ILaserSourceDeviceSettings>>{new InputSourceSettingsViewModel(owner), new DisplayIntensitySettingsViewModel(owner)});

            pageSettings.Add(settingsPage);

            return pageSettings;
        }

        #endregion Properties

        #region Public Methods


        /// <summary>
        /// Initializes the config settings.  Must be called before GetSettings method 
        /// and setting the source for data binding and invoking PutSettings
        /// </summary>
        /// <param name="owner">Object that is containing ConfigSettingsViewModel.  Used to set data dirty when user edits fields.</param>
        /// <param name="deviceSettings"></param>
        /// <param name="currentSettings">True if target device is running, false if device is not running</param>
        /// <param name="settingsLoadOption"></param>
        public void Initialize(IEditableSource owner, ILaserSourceDeviceSettings deviceSettings, bool currentSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var initializedPages = BuildPageStructure(owner);
            // Assigning through the property rather than the field raises a change notification,
            // so bound views see the new set of pages.
            PageSettings = new ObservableCollection<LaserSourceSettingsPages>(initializedPages);

            // This must run after the pages exist, because GetSettings only walks the current page
            // collection and sets the IsValid flag that the next line reads.
            GetSettings(deviceSettings,  currentSettings, settingsLoadOption);

            // Pages whose items failed to load or have nothing to show are skipped. If no page is
            // valid, SelectedPage becomes null.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid); // select first valid page
            SetEditable(AccessLevels.EnableRestrictedSettings);
            
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var page in _pageSettings)
                page.SetEditable(canEdit);
        }

        public void GetSettings(ILaserSourceDeviceSettings deviceSettings, bool currentSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (var page in _pageSettings)
                {
                    foreach (var item in page.AllPageContent)
                    {
                        // The running flag is set on each item before it loads, so it is already
                        // in place while that item's GetSettings runs.
                        item.CurrentSettings = currentSettings;
                        item.GetSettings(deviceSettings, settingsLoadOption);
                    }

                    // A page is valid only if every item loaded and at least one item is
                    // displayed. For example, if the Control section is missing, the control item
                    // stays invalid and the whole "Control" page is invalid, even though the
                    // display mode item loaded.
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting);

                    // PageContent is rebuilt as a new collection holding only the displayed items.
                    // AllPageContent keeps every item, so hidden items are still loaded and saved.
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<ILaserSourceDeviceSettings>>(page.AllPageContent.Where(item => item.DisplaySetting).ToList());
                }

                // The current selection is kept unless this reload made it invalid; only then does
                // the selection move to the first valid page.
                if (SelectedPage == null || !SelectedPage.IsValid)
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid); // select first valid page
            }
            else
            {
                // A null settings object leaves the pages and their values untouched and only
                // shows an error box.
                MessageBox.Show("Settings not available", "Error");
            }
        }

        public void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // The version goes up once per save, before any item writes, even when no item is
                // valid.
                deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;

                foreach (var page in _pageSettings)
                {
                    foreach (var item in page.AllPageContent)
                    {
                        // Items that did not find their section stay invalid and are skipped, so
                        // editors that were never loaded are not written into the device settings.
                        if (item.IsValid)   // only push valid settings
                            item.PutSettings(deviceSettings);

                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }


        public SettingsPages<ILaserSourceDeviceSettings> this[int index]
        {
            get
            {
                // An index out of range, which includes any index when there are no pages, returns
                // null instead of throwing.
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }

                return _pageSettings[index];
            }
        }

        public ObservableCollection<LaserSourceSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public LaserSourceSettingsPages SelectedPage
        {
            get
            {
                return _selectedPage; 
            }
            set
            {
                _selectedPage = value; 
                RaisePropertyChanged(()=>SelectedPage);
            }
        }

        private LaserSourceSettingsPages _selectedPage;

        #endregion
    }
}
