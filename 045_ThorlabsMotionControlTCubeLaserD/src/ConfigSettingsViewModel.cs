/*
 * Lays out the laser diode settings dialog as named pages of settings view models and moves values
 * between them and an ILaserDiodeDeviceSettings. Initialize must run first: it builds the four
 * pages, loads them through GetSettings and picks the opening page. GetSettings marks each page
 * valid or not and fills its visible content. PutSettings and Reset then act only on valid items,
 * and SetEditable passes one edit flag to every page. PageSettings and SelectedPage raise change
 * notifications, so bound views follow both.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// The laser diode settings pages; the Max Current and Photodiode pages show only current device settings.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Initialize replaces this collection, and the loops below read the field, so they act on
        /// whatever collection PageSettings last set.
        /// </summary>
        private ObservableCollection<LaserDiodeSettingsPages> _pageSettings = new ObservableCollection<LaserDiodeSettingsPages>();
        private LaserDiodeSettingsPages _selectedPage;

        public void Initialize(IEditableSource owner, ILaserDiodeDeviceSettings deviceSettings, TCubeLaserDiodeModel laserDiodeModel, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Page order matters because the opening page is the first valid one in this list.
            PageSettings = new ObservableCollection<LaserDiodeSettingsPages>
            {
                new LaserDiodeSettingsPages("Control", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> { new LaserPolaritySettingsViewModel(owner), new PowerCalibFactorSettingsViewModel(owner) }, false),
                new LaserDiodeSettingsPages("Max Current", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> { new MaxCurrentViewModel(owner, laserDiodeModel) }, true),
                new LaserDiodeSettingsPages("Photodiode", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> { new PhotoDiodeViewModel(owner, laserDiodeModel) }, true),
                new LaserDiodeSettingsPages("Advanced", new List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> { new InputSourceSettingsViewModel(owner) }, false)
            };
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // Repeats the choice GetSettings made, so each Initialize starts on the first valid
            // page even if a later page was selected before; null when no page is valid.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }

        public void GetSettings(ILaserDiodeDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // On null nothing is loaded: a message box is shown and the pages keep their previous
            // validity and content.
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            foreach (var page in _pageSettings)
            {
                foreach (var item in page.AllPageContent)
                {
                    // CurrentSettings is set before GetSettings so each item loads knowing whether
                    // it is showing the device's current settings.
                    item.CurrentSettings = currentSettings;
                    item.GetSettings(deviceSettings, settingsLoadOption);
                }
                // A page is valid only when every item loaded validly and, if OnlyCurrent is set,
                // the settings are current; e.g. with currentSettings false, an OnlyCurrent page
                // is invalid even when all its items are valid.
                page.IsValid = (currentSettings || !page.OnlyCurrent) && page.AllPageContent.All(item => item.IsValid);
                // AllPageContent keeps every item for saving and resetting; PageContent, rebuilt
                // here, holds only the items with DisplaySetting set.
                page.PageContent = new ObservableCollection<SettingsBaseViewModel<ILaserDiodeDeviceSettings>>(page.AllPageContent.Where(item => item.DisplaySetting));
            }
            // The selection is kept while it is still valid; otherwise it moves to the first valid
            // page, or to null if none is valid.
            if (SelectedPage == null || !SelectedPage.IsValid)
            {
                SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            }
        }

        public void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            // The version goes up once per save, before any item writes, even when no item is
            // valid.
            deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;
            // Items from all pages are flattened and only valid ones write, so an invalid item
            // leaves its values in deviceSettings untouched.
            foreach (var item in _pageSettings.SelectMany(page => page.AllPageContent).Where(item => item.IsValid))
            {
                item.PutSettings(deviceSettings);
            }
        }

        public void Reset()
        {
            // Uses the same valid-only filter as PutSettings, so Reset touches just the items that
            // would be saved.
            foreach (var item in _pageSettings.SelectMany(page => page.AllPageContent).Where(item => item.IsValid))
            {
                item.Reset();
            }
        }

        public ObservableCollection<LaserDiodeSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public LaserDiodeSettingsPages SelectedPage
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
