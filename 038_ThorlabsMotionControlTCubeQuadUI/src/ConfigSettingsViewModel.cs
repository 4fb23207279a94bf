/*
 * Loads the pages of the quad settings dialog from an IQuadDeviceSettings object and writes them
 * back. Initialize builds two pages, Control with loop and position-demand content and Display
 * with GUI content, then loads them and sets editability. GetSettings and PutSettings walk every
 * page's content in that same order. Each page's IsValid is computed after loading. PutSettings
 * writes only content whose IsValid is true, so a section that content could not find is left
 * untouched in the target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    /// Holds the settings pages of the quad settings dialog and moves values between the page view
    /// models and an IQuadDeviceSettings object.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        private readonly Version _version;

        private readonly List<QuadSettingsPages> _pageSettings = new List<QuadSettingsPages>();

        public ConfigSettingsViewModel(Version version)
        {
            _version = version;
        }

        public void Initialize(IEditableSource owner, IQuadDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _pageSettings.Add(new QuadSettingsPages("Control", new List<SettingsBaseViewModel<IQuadDeviceSettings>>
                {
                    new QuadLoopParametersSettingsViewModel(owner),
                    new QuadPosDemandSettingsViewModel(owner)
                }));
            _pageSettings.Add(new QuadSettingsPages("Display", new List<SettingsBaseViewModel<IQuadDeviceSettings>>
                {
                    new QuadGUISettingsViewModel(owner)
                }));
            // Loading has to follow page creation, because GetSettings visits only pages that are
            // already in the list.
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);
            SetEditable(Tools.Common.AccessLevels.EnableRestrictedSettings);
        }

        /// <summary>
        /// The pages Initialize builds, in the order the dialog shows them.
        /// </summary>
        public List<QuadSettingsPages> PageSettings
        {
            get { return _pageSettings; }
        }

        public void SetEditable(bool canEdit)
        {
            foreach (QuadSettingsPages content in _pageSettings)
            {
                content.SetEditable(canEdit);
            }
        }

        public void GetSettings(IQuadDeviceSettings deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // With null settings a message box is shown and the pages keep their earlier values
            // and validity.
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            foreach (QuadSettingsPages page in _pageSettings)
            {
                foreach (var content in page.AllPageContent)
                {
                    // CurrentSettings is set before the load so that each content has it during
                    // its own GetSettings.
                    content.CurrentSettings = currentSettings;
                    content.GetSettings(deviceSettings, settingsLoadOption);
                }
                // A page with no content counts as valid, since All is true on an empty sequence.
                page.IsValid = page.AllPageContent.All(item => item.IsValid);
            }
        }

        public void PutSettings(IQuadDeviceSettings deviceSettings)
        {
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            // InternalVersion is raised once per call, before any page is written, even when no
            // content turns out to be valid.
            deviceSettings.InternalVersion = deviceSettings.InternalVersion + 1;
            foreach (QuadSettingsPages page in _pageSettings)
            {
                foreach (var content in page.AllPageContent.Where(item => item.IsValid))
                {
                    content.PutSettings(deviceSettings);
                }
            }
        }
    }
}
