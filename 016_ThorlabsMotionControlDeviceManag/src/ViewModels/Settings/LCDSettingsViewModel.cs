/*
 * Edits the four LCD and joystick values of a controller's LCDSettings section as unsigned 16-bit
 * numbers. GetSettings copies them from the device settings into the properties. PutSettings
 * writes the properties back into the LCDSettings object returned by deviceSettings.LCD. Each
 * property setter calls MarkAsModified and raises its own change notification.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.Settings;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings
{
    /// <summary>
    /// The LCD display settings of a controller: display intensity, dimmed intensity, timeout and
    /// the joystick sensitivity.
    /// </summary>
    public class LCDSettingsViewModel : GeneralizedSettingsBaseViewModel<ILCDDisplaySettings>
    {
        /// <summary>
        /// The backing fields are ushort, so every value bound here lies between 0 and 65535.
        /// </summary>
        private ushort _displayIntensity;
        private ushort _displayDimIntensity;
        private ushort _displayTimeout;
        private ushort _jsSensitivity;

        public LCDSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
        }

        public ushort DisplayIntensity
        {
            get { return _displayIntensity; }
            set { _displayIntensity = value; MarkAsModified(); RaisePropertyChanged(() => DisplayIntensity); }
        }

        public ushort DisplayDimIntensity
        {
            get { return _displayDimIntensity; }
            set { _displayDimIntensity = value; MarkAsModified(); RaisePropertyChanged(() => DisplayDimIntensity); }
        }

        public ushort DisplayTimeout
        {
            get { return _displayTimeout; }
            set { _displayTimeout = value; MarkAsModified(); RaisePropertyChanged(() => DisplayTimeout); }
        }

        public ushort JSSensitivity
        {
            get { return _jsSensitivity; }
            set { _jsSensitivity = value; MarkAsModified(); RaisePropertyChanged(() => JSSensitivity); }
        }

        public override void GetSettings(ILCDDisplaySettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            base.GetSettings(deviceSettings, settingsLoadType);
            // Loading goes through the property setters, so each raises a change notification for
            // the bound view. _updateOwner is false for exactly the span of those four
            // assignments.
            _updateOwner = false;
            LCDSettings lcd = deviceSettings.LCD;
            DisplayIntensity = lcd.DisplayIntensity;
            DisplayDimIntensity = lcd.DisplayDimIntensity;
            DisplayTimeout = lcd.DisplayTimeout;
            JSSensitivity = lcd.JSSensitivity;
            _updateOwner = true;
            // Values read from the device are taken as valid. ActiveSettings records whether the
            // LCD section is active for the given load type.
            IsValid = true;
            ActiveSettings = lcd.IsActiveSettings(settingsLoadType);
        }

        public override void PutSettings(ILCDDisplaySettings deviceSettings)
        {
            // Copies the four values as they stand, with no range checks in this method.
            LCDSettings lcd = deviceSettings.LCD;
            lcd.DisplayIntensity = DisplayIntensity;
            lcd.DisplayDimIntensity = DisplayDimIntensity;
            lcd.DisplayTimeout = DisplayTimeout;
            lcd.JSSensitivity = JSSensitivity;
        }
    }
}
