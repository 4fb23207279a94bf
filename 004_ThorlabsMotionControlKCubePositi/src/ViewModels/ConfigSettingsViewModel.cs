/*
 * Holds the settings dialog's pages and moves values between the device settings object and every
 * settings view model on them. BuildPageStructure creates the Control, Display and I/O pages.
 * Initialize builds the pages, loads them with GetSettings, selects the first valid page and
 * applies the edit access level. GetSettings decides for each page whether it is valid and which
 * sections are shown. PutSettings bumps InternalVersion and then writes back only the sections
 * that loaded validly. Both methods report a missing settings object with a message box instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class ConfigSettingsViewModel: ObservableObject
    {
        private PositionAlignerSettingsPages _selectedPage;

        private readonly Thorlabs.MotionControl.DeviceManagerCLI.Version _version;

        private ObservableCollection<PositionAlignerSettingsPages> _pageSettings = new ObservableCollection<PositionAlignerSettingsPages>(new List<PositionAlignerSettingsPages>());

        public ConfigSettingsViewModel(Thorlabs.MotionControl.DeviceManagerCLI.Version version)
        {
            _version = version;
        }

        public List<PositionAlignerSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // One handler, starting at 0, is passed to both the auto open/close loop section on
            // Control and the trigger config section on I/O, so both sections edit the same
            // Trig1SumMin value.
            TriggerConfigSettingsViewModel.SharedSumHandler sharedSumHandler = new TriggerConfigSettingsViewModel.SharedSumHandler(0);

            var pageSetup = new List<PositionAlignerSettingsPages>();

            var pageControl = new PositionAlignerSettingsPages("Control",
                new List<SettingsBaseViewModel<IPositionAlignerDeviceSettings>>
                    {
                            new LoopParametersSettings1ViewModel(owner),
                            new LoopParametersSettings2ViewModel(owner,true),
                            new LoopParametersSettings3ViewModel(owner,true),
                            new PosDemandSettings1ViewModel(owner),
                            new PosDemandSettings2ViewModel(owner), 
                            new AutoOpenCloseLoopSettingsViewModel(owner,sharedSumHandler) 
                    }
                );
            pageSetup.Add(pageControl);

            var pageDisplay = new PositionAlignerSettingsPages("Display",
                new List<SettingsBaseViewModel<IPositionAlignerDeviceSettings>>
                    {
                        new DetectorSettingsViewModel(owner), 
                            new PosDemandSettings3ViewModel(owner),
                            new MMISettingsViewModel(owner),
                            new GUISettingsViewModel(owner)
                    }
                );
            pageSetup.Add(pageDisplay);

            var pageIO = new PositionAlignerSettingsPages("I/O",
                new List<SettingsBaseViewModel<IPositionAlignerDeviceSettings>>
                    {
                            new TriggerConfigSettingsViewModel(owner,sharedSumHandler) 
                    }
                );
            pageSetup.Add(pageIO);


            return pageSetup;
        }

        public void Initialize(IEditableSource owner, IPositionAlignerDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var pageSetup = BuildPageStructure(owner);
            // PageSettings must be replaced before GetSettings, which walks _pageSettings. Calling
            // GetSettings first would fill the old, empty collection.
            this.PageSettings = new ObservableCollection<PositionAlignerSettingsPages>(pageSetup);
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // Runs after GetSettings because page validity is only computed there. It yields null
            // when no page is valid.
            SelectedPage = this.PageSettings.FirstOrDefault(item => item.IsValid);
            SetEditable(Tools.Common.AccessLevels.EnableRestrictedSettings);
        }

        public void SetEditable(bool canEdit)
        {
            foreach (PositionAlignerSettingsPages content in _pageSettings)
            {
                content.SetEditable(canEdit);
            }
        }

        public void GetSettings(IPositionAlignerDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            if (deviceSettings != null)
            {
                foreach (PositionAlignerSettingsPages page in _pageSettings)
                {
                    foreach (var content in page.AllPageContent)
                    {
                        // CurrentSettings is set before GetSettings, so each section already has
                        // it when it loads.
                        content.CurrentSettings = currentSettings;
                        content.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A page is valid only when every section loaded and at least one section is
                    // displayed. For example, four valid sections whose DisplaySetting is all
                    // false give an invalid page.
                    page.IsValid = page.AllPageContent.All(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting);
                    // PageContent holds only the displayed sections, while AllPageContent keeps
                    // every section for loading and saving.
                    page.PageContent = new ObservableCollection<SettingsBaseViewModel<IPositionAlignerDeviceSettings>>(page.AllPageContent.Where(page1 => page1.DisplaySetting));
                }
                //if current selected page is invalid, select first valid one, if none set to null
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    SelectedPage = this.PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        public void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // Bumped once per save, before any section writes.
                deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;

                foreach (PositionAlignerSettingsPages page in _pageSettings)
                {
                    foreach (var content in page.AllPageContent)
                    {
                        // Sections whose settings were absent at load stay invalid and are
                        // skipped, so they never write fields they did not read.
                        if (content.IsValid)
                        {
                            content.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        #region Public Properties

        public SettingsPages<IPositionAlignerDeviceSettings> this[int index]
        {
            get
            {
                // Out-of-range indexes give null rather than throwing; with three pages, index 3
                // or -1 returns null.
                if (index < 0 || index >= _pageSettings.Count)
                {
                    return null;
                }
                return _pageSettings[index];
            }
        }

        public ObservableCollection<PositionAlignerSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        /// <summary>
        /// May be null when no page loaded validly.
        /// </summary>
        public PositionAlignerSettingsPages SelectedPage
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
