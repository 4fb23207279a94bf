/*
 * Holds the laser source settings pages and moves values between them and a device settings
 * object. Initialize builds two fixed pages of two sections each, loads values with GetSettings,
 * then sets editability from the access level. GetSettings fills every section, marks a page valid
 * only if all its sections are valid, and exposes only the displayed sections. PutSettings raises
 * the settings version and writes back from each valid section.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    /// <summary>
    /// The laser source settings pages.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Starts as an empty collection, so SetEditable, GetSettings and PutSettings can iterate
        /// before Initialize without a null check.
        /// </summary>
        private ObservableCollection<LaserSourceSettingsPages> _pageSettings = new ObservableCollection<LaserSourceSettingsPages>();
        private LaserSourceSettingsPages _selectedPage;

        public void Initialize(IEditableSource owner, ILaserSourceDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Assigning through the property raises change notification. All four sections share
            // the owner passed in.
            PageSettings = new ObservableCollection<LaserSourceSettingsPages>
            {
                new LaserSourceSettingsPages("Control", new List<SettingsBaseViewModel<ILaserSourceDeviceSettings>> { new OpModeSettingsViewModel(owner), new InputSourceSettingsViewModel(owner) }),
                new LaserSourceSettingsPages("Advanced", new List<SettingsBaseViewModel<ILaserSourceDeviceSettings>> { new TriggerIOSettingsViewModel(owner), new MMISettingsViewModel(owner) })
            };
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // Editability follows the access level, not the currentSettings argument.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        public void GetSettings(ILaserSourceDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings == null)
            {
                // On null the pages keep their earlier values and the selected page is left as it
                // was.
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            foreach (var page in _pageSettings)
            {
                foreach (var item in page.AllPageContent)
                {
                    // The flag is set before GetSettings, so each section already has it while it
                    // loads.
                    item.CurrentSettings = currentSettings;
                    item.GetSettings(deviceSettings, settingsLoadOption);
                }
                // All returns true for an empty sequence, so a page with no sections counts as
                // valid.
                page.IsValid = page.AllPageContent.All(item => item.IsValid);
                // AllPageContent keeps every section for validity and writing. PageContent is
                // rebuilt on each load as a filtered copy of the sections whose DisplaySetting is
                // true.
                page.PageContent = new ObservableCollection<SettingsBaseViewModel<ILaserSourceDeviceSettings>>(page.AllPageContent.Where(item => item.DisplaySetting));
            }
            // A selection that is still valid is kept; otherwise the first valid page is chosen,
            // or null if none is valid. For example, if Control becomes invalid while selected and
            // Advanced is valid, Advanced is selected.
            if (SelectedPage == null || !SelectedPage.IsValid)
            {
                SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            }
        }

        public void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            // The version goes up by one on each write, even when no section is valid.
            deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;
            // Sections from all pages are written, hidden ones included, as long as they are
            // valid.
            foreach (var item in _pageSettings.SelectMany(page => page.AllPageContent).Where(item => item.IsValid))
            {
                item.PutSettings(deviceSettings);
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
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }
    }
}
