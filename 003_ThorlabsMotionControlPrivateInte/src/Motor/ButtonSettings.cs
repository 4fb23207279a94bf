/*
 * Stores a button mode and two button positions as a device-settings section, read from and
 * written to XML under a "Buttons" element. ButtonSettingsData is a struct, so plain assignment
 * copies it. That keeps _data, _defaults and copies taken from other sections independent without
 * any cloning. The properties read and change fields of _data in place. ResetSettings restores the
 * fixed defaults: jog mode with positions 1 and 5.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Represents the buttons of the device.
    /// </summary>
    public class ButtonSettings : StdDeviceSettings<ButtonSettings.ButtonSettingsData>
    {
        /// <summary>
        /// The different modes of the buttons.
        /// </summary>
        public enum MOT_ButtonModes : short
        {
            /// <summary>
            /// Undefined mode.
            /// </summary>
            MOT_ButtonModeUndefined = 0,
            /// <summary>
            /// Jog operation.
            /// </summary>
            MOT_JogMode = 1,
            /// <summary>
            /// Preset operation.
            /// </summary>
            MOT_Preset = 2
        }
        /// <summary>
        /// Represents the button settings to ensure the correct order of data to prevent hysteresis.
        /// </summary>
        public struct ButtonSettingsData
        {
            public MOT_ButtonModes ButtonMode;
            public decimal  ButtonPos1;
            public decimal  ButtonPos2;
        }
        /// <summary>
        /// Defaults are jog mode with positions 1 and 5, and _data starts as a by-value copy of
        /// them. The section is marked UseEitherSettings.
        /// </summary>
        internal ButtonSettings()
            : base(DeviceSettingsSectionIDs.ButtonSettings, DeviceSettingsUseType.UseEitherSettings, "Buttons",
                ReadWriteOptions.All)
        {
            _defaults = new ButtonSettingsData
            {
                ButtonMode = MOT_ButtonModes.MOT_JogMode,
                ButtonPos1 = 1m,
                ButtonPos2 = 5m
            };
            _data = _defaults;
        }

        /// <summary>
        /// Rebuilds the same defaults and copies the source's data by value. The section ID and
        /// name are fixed here, not taken from source.
        /// </summary>
        internal ButtonSettings(ButtonSettings source)
            : base(DeviceSettingsSectionIDs.ButtonSettings, DeviceSettingsUseType.UseEitherSettings, "Buttons",
                ReadWriteOptions.All)
        {
            _defaults = new ButtonSettingsData
            {
                ButtonMode = MOT_ButtonModes.MOT_JogMode,
                ButtonPos1 = 1m,
                ButtonPos2 = 5m
            };
            _data = source._data;
        }

        /// <summary>
        /// Copies data only from another ButtonSettings. Any other type, or null, leaves _data
        /// unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ButtonSettings butSourceSettings = (source as ButtonSettings);
            if (butSourceSettings != null)
            {
                _data = butSourceSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ButtonSettings(this);
        }


        /// <summary>
        /// Gets or sets the button mode.
        /// </summary>
        /// <value>The button mode.</value>
        public MOT_ButtonModes ButtonMode
        {
            get { return _data.ButtonMode; }
            // Assigning a member of the _data field changes the stored struct itself, not a
            // temporary copy, because _data is a field and not a property.
            set { _data.ButtonMode = value; }
        }
        /// <summary>
        /// Gets or sets the button position 1.
        /// </summary>
        /// <value>The button position 1.</value>
        public decimal ButtonPos1
        {
            get { return _data.ButtonPos1; }
            set { _data.ButtonPos1 = value; }
        }

        /// <summary>
        /// Gets or sets the button position 2.
        /// </summary>
        /// <value>The button position 2.</value>
        public decimal ButtonPos2
        {
            get { return _data.ButtonPos2; }
            set { _data.ButtonPos2 = value; }
        }

        /// <summary>
        /// Logs this instance of the ButtonSettings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">HierarchyMode.HIERARCHY_OVERLOAD</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true. Otherwise each key is added or replaced, so
            // repeated logging keeps one entry per name.
            if (overload == false)
            {
                logCollection.AddOrReplace("ButtonMode", _data.ButtonMode);
                logCollection.AddOrReplace("ButtonPos1", _data.ButtonPos1);
                logCollection.AddOrReplace("ButtonPos2", _data.ButtonPos2);
            }
        }

        /// <summary>
        /// Returns false and leaves data unchanged when there is no "Buttons" child. Otherwise each
        /// value falls back to its default when ReadValue supplies nothing. overrideSettings is not
        /// consulted.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ButtonSettingsData data, ButtonSettingsData defaults, bool overrideSettings)
        {
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (parent != null)
            {
                data.ButtonMode = ReadValue(parent, "ButtonMode", defaults.ButtonMode);
                data.ButtonPos1 = ReadValue(parent, "ButtonPos1", defaults.ButtonPos1);
                data.ButtonPos2 = ReadValue(parent, "ButtonPos2", defaults.ButtonPos2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each value is written together with its default, using the same three names that
        /// ReadSettings reads.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, ButtonSettingsData data, ButtonSettingsData defaults, bool overrideSettings)
        {
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (parent != null)
            {
                WriteValue(parent, "ButtonMode", data.ButtonMode, defaults.ButtonMode);
                WriteValue(parent, "ButtonPos1", data.ButtonPos1, defaults.ButtonPos1);
                WriteValue(parent, "ButtonPos2", data.ButtonPos2, defaults.ButtonPos2);
            }
        }

        protected internal override void ResetSettings()
        {
            // Assigning the struct copies it, so later property changes cannot alter _defaults.
            _data = _defaults;
        }
        /// <summary>
        /// Checks whether the data equals the defaults.
        /// </summary>
        protected internal override bool Compare(ButtonSettingsData data, ButtonSettingsData defaults)
        {
            // Uses the struct's inherited ValueType.Equals, which compares the mode and both
            // positions.
            return (data.Equals(defaults) == true);
        }

        /// <summary>
        /// Returns a copy of the struct, so changing the result does not change this section; edits
        /// have to go through the properties.
        /// </summary>
        internal ButtonSettingsData Data() { return _data; }
    }
}
