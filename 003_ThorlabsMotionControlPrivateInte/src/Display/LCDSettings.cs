/*
 * Holds four ushort joystick and display settings in a struct and hooks them into the
 * StdDeviceSettings base, which copies, clones, logs, reads, writes, resets and compares them.
 * Reading and writing go through one XML child element named by Name. LCDSettingsData is a struct,
 * so every assignment of _data copies the four values, and a clone or copy never shares state with
 * its source afterwards. Both constructors build the same fixed defaults.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Display
{
    /// <summary>
    /// Implementation class for the generic motor "LCD" settings.
    /// </summary>
    public class LCDSettings : StdDeviceSettings<LCDSettings.LCDSettingsData>
    {
        /// <summary>
        /// The internal data structure for the <see cref="LCDSettings"/> object.
        /// </summary>
        public struct LCDSettingsData
        {
            public ushort JSSensitivity;
            public ushort DisplayIntensity;
            public ushort DisplayTimeout;
            public ushort DisplayDimIntensity;
        }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LCDSettings"/> class.
        /// </summary>
        internal LCDSettings() :
            base(DeviceSettingsSectionIDs.LCD, DeviceSettingsUseType.UseEitherSettings, "LCD", ReadWriteOptions.All) // can use device or file
        {
            // JSSensitivity defaults to 0xFFFF, the ushort maximum. The copy constructor repeats
            // these values, so any change here must be made there as well.
            _defaults = new LCDSettingsData
            {
                JSSensitivity = 0xFFFF,
                DisplayIntensity = 100,
                DisplayTimeout = 0,
                DisplayDimIntensity = 33
            };

            // A fresh instance starts with its data equal to the defaults, so Compare returns true
            // until a field is changed.
            _data = _defaults;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LCDSettings"/> class from a copy.
        /// </summary>
        internal LCDSettings(LCDSettings source) :
            base(DeviceSettingsSectionIDs.LCD, DeviceSettingsUseType.UseEitherSettings, "LCD", ReadWriteOptions.All) // can use device or file
        {
            _defaults = new LCDSettingsData
            {
                JSSensitivity = 0xFFFF,
                DisplayIntensity = 100,
                DisplayTimeout = 0,
                DisplayDimIntensity = 33
            };

            // Only the source's current data is taken. The defaults are rebuilt from the fixed
            // values rather than read from the source.
            _data = source._data;
        }

        #endregion

        #region StdDeviceSettings methods


        /// <summary>
        /// Copies the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is not an LCDSettings, the cast yields null and the current data is
            // left unchanged, with no error.
            var src = source as LCDSettings;
            if (src != null) _data = src._data;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new LCDSettings(this);
        }

        #endregion

        #region public properties


        /// <summary>
        /// Each property reads or writes one field of _data directly, with no range checking.
        /// </summary>
        public ushort JSSensitivity
        {
            get { return _data.JSSensitivity; }
            set { _data.JSSensitivity = value; }
        }

        public ushort DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        public ushort DisplayTimeout
        {
            get { return _data.DisplayTimeout; }
            set { _data.DisplayTimeout = value; }
        }

        public ushort DisplayDimIntensity
        {
            get { return _data.DisplayDimIntensity; }
            set { _data.DisplayDimIntensity = value; }
        }
        #endregion

        #region StdDeviceSettings methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true, nothing is added to the collection.
            if (overload) return;

            logCollection.AddOrReplace("JSSensitivity", _data.JSSensitivity);
            logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
            // These two keys carry an "MMI_Params." prefix while the XML element names do not, so
            // log keys and file names differ for these fields.
            logCollection.AddOrReplace("MMI_Params.DisplayTimeout", _data.DisplayTimeout);
            logCollection.AddOrReplace("MMI_Params.DisplayDimIntensity", _data.DisplayDimIntensity);
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref LCDSettingsData data, LCDSettingsData defaults,
            bool overrideSettings)
        {
            // If no child element is returned, this returns false and leaves data exactly as
            // passed in.
            XmlElement settingsRoot = xmlElement.GetChildElement(Name, false);
            if (settingsRoot == null)
                return false;

            // Each field is read with its matching default passed in. The fields are all assigned
            // before true is returned.
            data.JSSensitivity = ReadValue(settingsRoot, "JSSensitivity", defaults.JSSensitivity);
            data.DisplayIntensity = ReadValue(settingsRoot, "DisplayIntensity", defaults.DisplayIntensity);
            
            data.DisplayTimeout = ReadValue(settingsRoot, "DisplayTimeout", defaults.DisplayTimeout);
            data.DisplayDimIntensity = ReadValue(settingsRoot, "DisplayDimIntensity", defaults.DisplayDimIntensity);

            return true;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, LCDSettingsData data, LCDSettingsData defaults,
            bool overrideSettings)
        {
            // The null check guards the write: if no child comes back, nothing is written.
            XmlElement child = xmlElement.GetChildElement(Name, true);
            if (child != null)
            {
                // Each value is passed together with its default.
                WriteValue(child, "JSSensitivity", data.JSSensitivity, defaults.JSSensitivity);
                WriteValue(child, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
                WriteValue(child, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout);
                WriteValue(child, "DisplayDimIntensity", data.DisplayDimIntensity, defaults.DisplayDimIntensity);
            }
        }

        protected internal override void ResetSettings()
        {
            // This overwrites all four fields with a copy of the defaults.
            _data = _defaults;
        }

        protected internal override bool Compare(LCDSettingsData data, LCDSettingsData defaults)
        {
            // ValueType.Equals compares the four fields by value, so the result is true only when
            // every field matches its default.
            return data.Equals(defaults);

        }
        #endregion

        #region internal properties
        /// <summary>
        /// This returns a copy of the struct, so changing the result does not affect this instance.
        /// </summary>
        internal LCDSettingsData Data() { return _data; }
        #endregion

    }
}
