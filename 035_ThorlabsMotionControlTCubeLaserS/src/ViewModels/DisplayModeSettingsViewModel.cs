/*
 * Lets the user choose the display mode of a laser source from the enum of control display modes.
 * The constructor fills a map from each mode to its description for selection lists. GetSettings
 * loads the stored mode and PutSettings writes the chosen one back. The DisplayMode setter marks
 * the settings as modified each time it is assigned.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    public class DisplayModeSettingsViewModel : LaserSettingsViewModel
    {
        #region Constructors

        public DisplayModeSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Filled once per instance, so the list of modes is available before any settings are
            // loaded.
            DisplayModes = EnumAttribute.EnumDescriptions<DisplayModeSettings.ControlDisplayModes>();
        }

        #endregion

        #region SettingsViewModel methods


        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false if the display mode section is missing, which makes the whole "Control"
            // page invalid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var displayModeSettings = deviceSettings.DisplayMode;

            if (displayModeSettings != null)
            {
                _updateOwner = false;

                // The stored mode goes through EnumAttribute.ValidateValue with Percentage as the
                // default. Assigning the property also calls MarkAsModified, and _updateOwner is
                // cleared only around this assignment.
                DisplayMode = EnumAttribute.ValidateValue(displayModeSettings.DisplayMode, DisplayModeSettings.ControlDisplayModes.Percentage);

                _updateOwner = true;

                ActiveSettings = ((DeviceManagerCLI.DeviceSettingsSectionBase)displayModeSettings).IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
            
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            var displayModeSettings = deviceSettings.DisplayMode;

            if (displayModeSettings != null)
            {
                // Writes the current selection whether or not it differs from what was loaded.
                displayModeSettings.DisplayMode = DisplayMode;
            }
        }
        #endregion

        public Dictionary<DisplayModeSettings.ControlDisplayModes, string> DisplayModes
        {
            get { return _displayModes; }
            set
            {
                _displayModes = value; 
                RaisePropertyChanged(() => DisplayModes);
            }
        }

        public DisplayModeSettings.ControlDisplayModes DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value; 
                RaisePropertyChanged(() => DisplayMode);
                // Runs on every assignment, including the one made while loading settings.
                MarkAsModified();
            }
        }

        private Dictionary<DisplayModeSettings.ControlDisplayModes, string> _displayModes;

        private DisplayModeSettings.ControlDisplayModes _displayMode;
    }
}
