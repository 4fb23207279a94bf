/*
 * Holds the pages of a motor settings dialog and moves one set of motor settings into and out of
 * every section on them. A subclass supplies the pages through BuildPageStructure. Initialize
 * builds the pages, loads the settings, picks the first valid page and applies the editing rights.
 * GetSettings refreshes the units, loads each section, and from the results decides which pages
 * are valid and which sections are shown. PutSettings later writes back only the sections that
 * loaded as valid. Pages that are MotorSettingsPagesWrapper also carry DeviceContent sections,
 * which get the same treatment.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// The pages of the motor settings dialog, built by the device part; loads and stores every
    /// section from and to one set of motor settings.
    /// </summary>
    public abstract class ConfigSettingsBaseViewModel : ObservableObject
    {
        /// <summary>
        /// SetEditable, GetSettings and PutSettings walk this field directly, so a collection
        /// assigned through PageSettings is what they all use from then on.
        /// </summary>
        private ObservableCollection<MotorSettingsPages> _pageSettings = new ObservableCollection<MotorSettingsPages>();
        private MotorSettingsPages _selectedPage;

        protected ConfigSettingsBaseViewModel(DeviceUnitConverter deviceUnitConverter)
        {
            UnitConverter = deviceUnitConverter;
            UnitsManager = new SettingsUnitsManager(deviceUnitConverter);
        }

        public DeviceUnitConverter UnitConverter { get; }

        public SettingsUnitsManager UnitsManager { get; }

        public ObservableCollection<MotorSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set { _pageSettings = value; RaisePropertyChanged(() => PageSettings); }
        }

        public MotorSettingsPages SelectedPage
        {
            get { return _selectedPage; }
            set { _selectedPage = value; RaisePropertyChanged(() => SelectedPage); }
        }

        /// <summary>
        /// Supplies the page list for the given owner; Initialize calls it once per initialisation
        /// and wraps the result in a new collection.
        /// </summary>
        public abstract List<MotorSettingsPages> BuildPageStructure(IEditableSource owner);

        public virtual void Initialize(IEditableSource owner, IMotorDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // The pages must exist before the load, because GetSettings only walks the current
            // collection.
            PageSettings = new ObservableCollection<MotorSettingsPages>(BuildPageStructure(owner));
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            // Picks the first page that loaded as valid, or null when none did.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            // Runs after the load so that it reaches the items as they stand once loaded.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var page in _pageSettings)
            {
                page.SetEditable(canEdit);
                (page as MotorSettingsPagesWrapper)?.DeviceContent.ForEach(item => item.SetEditable(canEdit));
            }
        }

        /// <summary>
        /// Units are taken from the settings before the sections load, so each shows real units.
        /// </summary>
        public void GetSettings(IMotorDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // A null settings object changes nothing: pages keep their earlier values, validity
            // and selection.
            if (deviceSettings == null)
            {
                return;
            }
            UnitsManager.Update(deviceSettings.Physical);
            foreach (var page in _pageSettings)
            {
                foreach (var item in page.AllPageContent)
                {
                    // CurrentSettings is set before each section loads because some DisplaySetting
                    // overrides read it, for example the reset section.
                    item.CurrentSettings = currentSettings;
                    item.GetSettings(deviceSettings, settingsLoadOption);
                }
                // Non-wrapper pages get an empty list, so the loop and the Any below need no null
                // checks.
                var deviceContent = (page as MotorSettingsPagesWrapper)?.DeviceContent ?? new List<SettingsBaseViewModel<IDeviceSettingsBase>>();
                foreach (var item in deviceContent)
                {
                    item.CurrentSettings = currentSettings;
                    item.GetSettings(deviceSettings, settingsLoadOption);
                }
                // The && binds before the ||, so a page is valid when all its sections are valid
                // and at least one is shown, or when any device section is both valid and shown.
                // An empty AllPageContent gives All true but Any false, so such a page rests on
                // its device sections alone.
                page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting)
                    || deviceContent.Any(item => item.IsValid && item.DisplaySetting);
                // Rebuilt on every load, so a section hidden by these settings drops out of the
                // view.
                page.PageContent = new ObservableCollection<SettingsBaseViewModel<IMotorDeviceSettings>>(page.AllPageContent.Where(item => item.DisplaySetting));
            }
            // Keeps the user's page across reloads unless it became invalid. In that case the
            // first valid page is chosen, or null if there is none.
            if (SelectedPage == null || !SelectedPage.IsValid)
            {
                SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            }
        }

        public void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            if (deviceSettings == null)
            {
                return;
            }
            foreach (var page in _pageSettings)
            {
                // Sections that did not load as valid are skipped, so their blocks in the target
                // settings are left untouched.
                foreach (var item in page.AllPageContent.Where(item => item.IsValid))
                {
                    item.PutSettings(deviceSettings);
                }
                (page as MotorSettingsPagesWrapper)?.DeviceContent.Where(item => item.IsValid).ToList().ForEach(item => item.PutSettings(deviceSettings));
            }
        }
    }
}
