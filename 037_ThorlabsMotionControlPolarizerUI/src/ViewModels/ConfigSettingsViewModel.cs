/*
 * Holds the polarizer configuration pages of a settings editor and moves values between them and
 * an IPolarizerDeviceSettings object. Initialize builds one "Settings" page holding paddle and
 * parameter child view models and publishes it as PageSettings. It then loads every child from the
 * device settings, selects the first valid page and applies the edit permission. GetSettings and
 * PutSettings both walk the current page list, so PageSettings must be filled before either is
 * called; with the default empty collection they do nothing beyond their null check. The paddle
 * count and maximum travel passed to the constructor are used only when the child view models are
 * built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Returns null rather than throwing for an index outside 0 to Count-1, for example index 1
        /// when Initialize has built its single page.
        /// </summary>
        public SettingsPages<IPolarizerDeviceSettings> this[Int32 index]
        {
            get
            {
                if ((index < 0) || (index >= _pageSettings.Count))
                {
                    return null;
                }
                return _pageSettings[index];
            }
        }

        public ObservableCollection<PolarizerSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public PolarizerSettingsPages SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        public ConfigSettingsViewModel(Int16 paddleCount, Decimal maxTravel)
        {
            _maxTravel = maxTravel;
            _paddleCount = paddleCount;
        }

        /// <summary>
        /// Creates new child view models on each call, both bound to owner; only Initialize
        /// publishes the result as PageSettings.
        /// </summary>
        public List<PolarizerSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            List<PolarizerSettingsPages> polarizerPages = new List<PolarizerSettingsPages>();

            PolarizerSettingsPages mainPage = new PolarizerSettingsPages("Settings",
                new List<SettingsBaseViewModel<IPolarizerDeviceSettings>>()
                {
                    new PaddleSettingsViewModel(owner, _paddleCount),
                    new ParameterSettingsViewModel(owner, _maxTravel),
                });
            polarizerPages.Add(mainPage);

            return polarizerPages;
        }

        public void Initialize(IEditableSource owner, IPolarizerDeviceSettings deviceSettings, Boolean currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            List<PolarizerSettingsPages> polarizerPages = BuildPageStructure(owner);
            //tree must be non-empty list otherwise binding error
            PageSettings = new ObservableCollection<PolarizerSettingsPages>(polarizerPages);

            // populate all settings
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // select the first valid page
            SelectedPage = PageSettings.FirstOrDefault(item => (item.IsValid == true));

            // Editability comes from the current access level, not from any argument of
            // Initialize.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(Boolean canEdit)
        {
            foreach (var item in _pageSettings)
            {
                item.SetEditable(canEdit);
            }
        }
        // Get all settings to populate the pages
        public void GetSettings(IPolarizerDeviceSettings deviceSettings, Boolean currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (var page in _pageSettings)
                {
                    foreach (var child in page.AllPageContent)
                    {
                        // CurrentSettings is set before GetSettings so each child already has it
                        // while it loads.
                        child.CurrentSettings = currentSettings;
                        child.GetSettings(deviceSettings, settingsLoadOption);
                    }

                    // add to sorted collection
                    page.IsValid = page.AllPageContent.All(item => item.IsValid == true) && page.AllPageContent.Any(item => item.DisplaySetting == true);
                    // A page is valid only if every child loaded and at least one child is shown,
                    // and PageContent keeps just the shown children, so a page whose children are
                    // all hidden is invalid and has empty content.
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<IPolarizerDeviceSettings>>(page.AllPageContent.Where(item => item.DisplaySetting == true));
                }

                // Keeps the selected page unless it is missing or has become invalid; if no page
                // is valid, SelectedPage becomes null.
                if ((SelectedPage == null) || (SelectedPage.IsValid == false))
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid == true);
                }
            }
            else
            {
                // Null settings leave every page untouched and only show an error box.
                System.Windows.MessageBox.Show("Settings not available", "Error");
            }
        }
        // Put all settings the same way
        public void PutSettings(IPolarizerDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // The version counter goes up once per call, even when no child is valid to write.
                deviceSettings.InternalVersion++;
                foreach (var page in _pageSettings)
                {
                    foreach (var child in page.AllPageContent)
                    {
                        // Children that failed to load are skipped, for example a paddle view
                        // model whose device settings had no Paddles section, so they write
                        // nothing.
                        if (child.IsValid == true)
                        {
                            child.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
            }
        }

        /// <summary>
        /// Starts empty, so the indexer returns null and SetEditable, GetSettings and PutSettings
        /// touch no pages until Initialize replaces it.
        /// </summary>
        private ObservableCollection<PolarizerSettingsPages> _pageSettings = new ObservableCollection<PolarizerSettingsPages>(new List<PolarizerSettingsPages>() { });
        private PolarizerSettingsPages _selectedPage;

        private Decimal _maxTravel;
        private Int16 _paddleCount;
    }
}
