/*
 * Groups the TEC device setting editors into two named pages, loads them from a device settings
 * object and writes them back. Initialize builds the pages, fills them through GetSettings, picks
 * the first valid page and applies the restricted-edit access level. The page collection and the
 * selected page are state shared by the load and save methods. PutSettings writes only the editors
 * that report IsValid, which the shown editors set only after a successful load, so it relies on
 * GetSettings having run first. A null settings object shows an error box instead of loading or
 * saving.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Action = System.Action;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Starts empty, so SetEditable, the indexer and GetSettings have nothing to iterate until
        /// Initialize replaces it.
        /// </summary>
        private ObservableCollection<TECSettingsPages> _pageSettings =
           new ObservableCollection<TECSettingsPages>(new List<TECSettingsPages>());

        /// <summary>
        /// One SensorSettingsViewModel instance is used twice: it sits on the Advanced page and is
        /// passed to ControlSettingsViewModel, which subscribes to its sensor-change event to
        /// retune the jog step limits. Two separate instances would break that link.
        /// </summary>
        public List<TECSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var sensorSettingsViewModel = new SensorSettingsViewModel(owner);

            var pageContents = new List<TECSettingsPages>();

            var pageTypes = new TECSettingsPages("Control", new List<SettingsBaseViewModel<ITECDeviceSettings>>
            {
                new DisplayModeSettingsViewModel(owner),
                new ControlSettingsViewModel(owner, sensorSettingsViewModel),                
            });
            pageContents.Add(pageTypes);

            pageTypes = new TECSettingsPages("Advanced", new List<SettingsBaseViewModel<ITECDeviceSettings>>
            {   
                sensorSettingsViewModel,
                new CurrentLimitSettingsViewModel(owner),
                new FeedbackSettingsViewModel(owner),                
                new DisplayIntensitySettingsViewModel(owner)
            });
            pageContents.Add(pageTypes);
            
            return pageContents;
        }

        
        /// <summary>
        /// Order matters: the pages must exist before GetSettings fills them, and the selected page
        /// is chosen after loading because page validity is only known then.
        /// </summary>
        public void Initialize(IEditableSource owner, ITECDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {            
            var itemsSource = BuildPageStructure(owner);

            PageSettings = new ObservableCollection<TECSettingsPages>(itemsSource);            
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
            // Whether editing is allowed comes from the access level, not from any argument of
            // this method.
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (var pagesetting in _pageSettings)
            {
                pagesetting.SetEditable(canEdit);
            }
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing; with the two built pages, index
        /// 2 gives null.
        /// </summary>
        public SettingsPages<ITECDeviceSettings> this[int index]
        {            
            get
            {
                if (index < 0 || index >= _pageSettings.Count) return null;
                return _pageSettings[index];
            }
        }

        public ObservableCollection<TECSettingsPages> PageSettings
        {            
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public void GetSettings(ITECDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (TECSettingsPages settingsPage in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<ITECDeviceSettings> settings in settingsPage.AllPageContent)
                    {
                        settings.CurrentSettings = currentSettings;
                        settings.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A page is valid only if every editor loaded and at least one is shown. For
                    // example, on the Control page, if the display mode editor is valid and shown
                    // but the control editor is valid and hidden, the page is valid. If any editor
                    // failed to load, the page is invalid and cannot be auto-selected.
                    settingsPage.IsValid = settingsPage.AllPageContent.All(item => item.IsValid) && settingsPage.AllPageContent.Any(item => item.DisplaySetting);
                    // PageContent is rebuilt from AllPageContent on each load, so hidden editors
                    // stay in AllPageContent and are still loaded and saved.
                    settingsPage.PageContent = new ObservableCollection<SettingsBaseViewModel<ITECDeviceSettings>>(settingsPage.AllPageContent.Where(page => page.DisplaySetting));                                                
                }

                // Keeps the user's current page across reloads unless it became invalid; otherwise
                // it falls back to the first valid page, or to null if there is none.
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
                return;
            }
            MessageBox.Show("Settings not available", "Error");
        }

        public void PutSettings(ITECDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // Incremented once per save, even when no editor is valid.
                deviceSettings.InternalVersion++;
                foreach (TECSettingsPages settingsPage in _pageSettings)
                {
                    foreach (SettingsBaseViewModel<ITECDeviceSettings> settings in settingsPage.AllPageContent)
                    {
                        // Editors whose load did not succeed are skipped, so values that were
                        // never loaded are not written back.
                        if (settings.IsValid)
                        {
                            settings.PutSettings(deviceSettings);
                        }
                    }
                }
                return;
            }
            MessageBox.Show("Settings not available", "Error");
        }

        private TECSettingsPages _selectedPage;

        public TECSettingsPages SelectedPage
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
