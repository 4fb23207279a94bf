/*
 * Builds and drives the tabbed settings pages for a BBD30X motherboard. Initialize gets an LCD
 * Display tab and an I/O tab from BuildPageStructure, stores them in PageSettings, loads device
 * values through GetSettings, selects the first valid tab and applies the edit level. GetSettings
 * and PutSettings then walk every tab's AllPageContent, reading values into each page or writing
 * valid pages back. Both do nothing until PageSettings holds pages, because they only loop over
 * it.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
    using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port;
    using Tools.WPF;
    using Tools.Common;

    /// <summary>
    /// View model for the motherboard configuration settings.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Tab shown in the UI; GetSettings replaces it when it is null or no longer valid, and it
        /// ends up null when no tab is valid.
        /// </summary>
        private GeneralizedDeviceSettingsPages _selectedPage;

        /// <summary>
        /// Passed unchanged to the I/O tab's port list; nothing else here reads it.
        /// </summary>
        private Dictionary<int, DevicePhysicalInfoModel> _advancedMotorLimits;        

        private bool _isBBD303Variant;

        /// <summary>
        /// Only stores its arguments; no pages exist until BuildPageStructure runs, normally
        /// through Initialize.
        /// </summary>
        public ConfigSettingsViewModel(Dictionary<int, DevicePhysicalInfoModel> advancedMotorLimits, bool isBBD303Variant)
        {
            _advancedMotorLimits = advancedMotorLimits;
            _isBBD303Variant = isBBD303Variant;
        }

        public List<GeneralizedDeviceSettingsPages> BuildPageStructure(IEditableSource owner)
        {
             List<GeneralizedDeviceSettingsPages> pages = new List<GeneralizedDeviceSettingsPages>();
             GeneralizedDeviceSettingsPages tab = new GeneralizedDeviceSettingsPages(
                "LCD Display",
                new List<SettingsBaseViewModel<IDeviceSettingsBase>>
                    {
                        new LCDSettingsViewModel(owner)
                    });
             pages.Add(tab);


             // The same auxVM instance is handed to PortSettingsListViewModel and also listed as
             // its own page, so the port list and the aux page share one object's state. Standard
             // outputs use indices 0 to 3 and flexible outputs 4 to 12; together with bits 13 to
             // 15 that AuxPortSettingsViewModel uses for the BNC ports, each value from 0 to 15 is
             // used once.
             AuxPortSettingsViewModel auxVM =
                new AuxPortSettingsViewModel(
                    owner,
                    new uint[] 
                    { 
                        0u, 1u, 
                        2u, 3u 
                    },
                    MotherboardModel.AuxInfo,
                    new uint[] 
                    { 
                        4u, 5u, 
                        6u, 7u, 8u,
                        9u, 10u, 11u, 
                        12u  
                    });
            tab =
                new GeneralizedDeviceSettingsPages(
                    "I/O",
                    new List<SettingsBaseViewModel<IDeviceSettingsBase>>
                    {
                        new PortSettingsListViewModel(owner, MotherboardModel.GetPortInfo(_isBBD303Variant), _advancedMotorLimits, auxVM), auxVM
                    });
            pages.Add(tab);

            return pages;
        }

        /// <summary>
        /// Forwards the flag to every tab; before any pages are built it does nothing.
        /// </summary>
        public void SetEditable(bool canEdit)
        {
            foreach (var page in PageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        /// <param name="currentSettings">
        /// if set to <c>true</c> [current settings].
        /// </param>
        /// <param name="settingsLoadOption">
        /// The settings load option.
        /// </param>
        public void GetSettings(IBBD30XMotherboardSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // A null settings object only raises an error dialog, leaving pages and selection
            // unchanged.
            if (deviceSettings != null)
            {
                foreach (GeneralizedDeviceSettingsPages tab in PageSettings)
                {
                    foreach (SettingsBaseViewModel<IDeviceSettingsBase> page in tab.AllPageContent)
                    {
                        page.CurrentSettings = currentSettings;
                        page.GetSettings(deviceSettings, settingsLoadOption);

                    }
                    // A tab is valid only when every page loaded and at least one page is to be
                    // shown; a tab with no pages is invalid, since All gives true but Any gives
                    // false.
                    tab.IsValid = tab.AllPageContent.All(item => item.IsValid) && tab.AllPageContent.Any(item => item.DisplaySetting);
                    // PageContent is rebuilt as a new collection of just the displayed pages,
                    // while AllPageContent keeps all of them for the next load or save.
                    tab.PageContent = new ObservableCollection<SettingsBaseViewModel<IDeviceSettingsBase>>(tab.AllPageContent.Where(page => page.DisplaySetting));
                }

                // A still-valid selection is kept across reloads; otherwise the first valid tab is
                // picked, or null when none is valid.
                if (SelectedPage == null || !SelectedPage.IsValid)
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
        /// Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        public void PutSettings(IBBD30XMotherboardSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // InternalVersion rises once per call, before any page writes, even when no page
                // is valid.
                deviceSettings.InternalVersion++;
                foreach (GeneralizedDeviceSettingsPages tab in PageSettings)
                {
                    foreach (SettingsBaseViewModel<IDeviceSettingsBase> page in tab.AllPageContent)
                    {
                        // Pages left invalid by GetSettings are skipped, so they write nothing
                        // into deviceSettings.
                        if (page.IsValid)
                        {
                            page.PutSettings(deviceSettings);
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
        /// Gets the <see cref="DeviceManagerUI.ViewModels.GeneralizedDeviceSettingsPages"/> at the specified index.
        /// </summary>
        public GeneralizedDeviceSettingsPages this[int index]
        {
            get
            {
                // Out-of-range indexes, negatives included, give null instead of throwing.
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }

                return _pageSettings[index];
            }
        }

        /// <summary>
        /// Starts empty, so before Initialize the indexer returns null and the loops over pages do
        /// nothing.
        /// </summary>
        private ObservableCollection<GeneralizedDeviceSettingsPages> _pageSettings =
            new ObservableCollection<GeneralizedDeviceSettingsPages>(new List<GeneralizedDeviceSettingsPages>());

        /// <summary>
        /// Gets or sets the list of pages.
        /// </summary>
        public ObservableCollection<GeneralizedDeviceSettingsPages> PageSettings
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

        /// <summary>
        /// Gets or sets the selected page.
        /// </summary>
        public GeneralizedDeviceSettingsPages SelectedPage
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

        /// <summary>
        /// Initializes page content.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        /// <param name="currentSettings">
        /// if set to <c>true</c> [current settings].
        /// </param>
        /// <param name="settingsLoadOption">
        /// The settings load option.
        /// </param>
        public void Initialize(IEditableSource owner, BBD30XMotherboardSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Each call builds fresh view model instances, so earlier pages and their edits are
            // dropped.
            List<GeneralizedDeviceSettingsPages> pages = BuildPageStructure(owner);

            PageSettings = new ObservableCollection<GeneralizedDeviceSettingsPages>(pages);
            // Must follow the PageSettings assignment, because GetSettings only loads the tabs
            // held there.
            GetSettings(
                deviceSettings,
                currentSettings,
                settingsLoadOption);

            // Selection is reset to the first valid tab unconditionally, replacing whatever page
            // was selected before.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);

            // Edit permission comes from the global AccessLevels.EnableRestrictedSettings flag,
            // not from a parameter.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }
    }
}
