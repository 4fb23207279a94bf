/*
 * Presents a device's display and joystick settings by forwarding each property read and write
 * straight to a wrapped internal LCD settings object, with no validation or caching of its own.
 * The section's use type is taken from the internal object's UseType, and PropertyList defers to
 * the internal object's own list.
 */
using System.Collections.Generic;
using LCDSettingsPrivate = Thorlabs.MotionControl.PrivateInternal.Display.LCDSettings;

namespace Thorlabs.MotionControl.DeviceManagerCLI.Settings
{
    public class LCDSettings : DeviceSettingsSectionBase
    {
        private LCDSettingsPrivate _internal;
        /// <summary>
        /// Reads settings.UseType before storing the wrapped object, so a null argument throws
        /// here; the value is cast to SettingsUseType for the base constructor.
        /// </summary>
        public LCDSettings(LCDSettingsPrivate settings) : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public ushort JSSensitivity
        {
            get
            {
                return _internal.JSSensitivity;
            }
            set
            {
                // Values pass through unchanged here, so whatever the internal object does with
                // them applies directly.
                _internal.JSSensitivity = value;
            }
        }

        public ushort DisplayIntensity
        {
            get
            {
                return _internal.DisplayIntensity;
            }
            set
            {
                _internal.DisplayIntensity = value;
            }
        }

        public ushort DisplayTimeout
        {
            get
            {
                return _internal.DisplayTimeout;
            }
            set
            {
                _internal.DisplayTimeout = value;
            }
        }

        public ushort DisplayDimIntensity
        {
            get
            {
                return _internal.DisplayDimIntensity;
            }
            set
            {
                _internal.DisplayDimIntensity = value;
            }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList(); 
        }
    }
}
