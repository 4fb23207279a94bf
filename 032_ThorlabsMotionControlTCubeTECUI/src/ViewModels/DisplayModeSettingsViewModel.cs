/*
 * Edits the TEC display mode, offering each ControlDisplayModes value with its description.
 * Loading checks the stored mode, using CLOSED_LOOP as the fallback, and sets IsValid only when
 * the DisplayMode section exists. Saving writes the selected mode back. Every assignment to
 * DisplayMode marks the editor as modified.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class DisplayModeSettingsViewModel : TECSettingsViewModel
    {
        private Dictionary<DisplayModeSettings.ControlDisplayModes, string> _displayModes;

        public DisplayModeSettingsViewModel(IEditableSource owner) : base(owner)
        {
            // The mode-to-description table is built once per instance and is not refreshed on
            // load.
            DisplayModes = EnumAttribute.EnumDescriptions<DisplayModeSettings.ControlDisplayModes>();
        }

        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            DisplayModeSettings settings = deviceSettings.DisplayMode;

            if (settings != null)
            {
                // The DisplayMode setter calls MarkAsModified, so _updateOwner is cleared around
                // this load-time assignment.
                _updateOwner = false;
                // A stored value that ValidateValue rejects shows as CLOSED_LOOP.
                DisplayMode = EnumAttribute.ValidateValue(settings.DisplayMode, DisplayModeSettings.ControlDisplayModes.CLOSED_LOOP);
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            DisplayModeSettings settings = deviceSettings.DisplayMode;
            if (settings != null)
            {
                //Read the internal model data to update the settings in memory
                settings.DisplayMode = DisplayMode;
            }
        }

        public Dictionary<DisplayModeSettings.ControlDisplayModes, string> DisplayModes
        {
            get { return _displayModes; }
            set
            {
                _displayModes = value;
                RaisePropertyChanged(() => DisplayModes);
            }
        }

        private DisplayModeSettings.ControlDisplayModes _displayMode;

        public DisplayModeSettings.ControlDisplayModes DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;
                RaisePropertyChanged(() => DisplayMode);
                // Runs on every set, including during load, where _updateOwner has been cleared
                // beforehand.
                MarkAsModified();
            }
        }
    }
}
