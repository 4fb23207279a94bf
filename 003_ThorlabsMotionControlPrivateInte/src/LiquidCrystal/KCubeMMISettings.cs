/*
 * Holds a device's display intensity and display timeout settings as a value-type struct, with a
 * separate defaults copy. The constructors fill both from the constants, and the public properties
 * read and write the live struct. The base-class hooks read it from and write it to a named XML
 * child element, reset it to defaults, and compare it with defaults. Because the data is a struct,
 * every assignment copies it, so two instances never share state.
 */
namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    using Internal;
    using System.Xml;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Tools.Common;

    public class KCubeMMISettings : StdDeviceSettings<KCubeMMISettings.KCubeMMISettingsData>
    {
        #region public members

        /// <summary>
        /// Intensity limits and default, in percent; the property setter stores any ushort without
        /// checking it against MIN and MAX.
        /// </summary>
        public const string DisplayIntensity_BASEUNIT = "%";
        public const ushort DisplayIntensity_MIN = 1;
        public const ushort DisplayIntensity_MAX = 100;
        public const ushort DisplayIntensity_STEPSIZE = 1;
        public const ushort DisplayIntensity_DEFAULT = 60;
        public const string DisplayTimeout_BASEUNIT = "mins";
        public const short DisplayTimeout_MIN = 1;
        public const short DisplayTimeout_MAX = 480;
        public const short DisplayTimeout_STEPSIZE = 1;
        public const short DisplayTimeout_DEFAULT = 10;
        /// <summary>
        /// Sentinel timeout value, which lies outside the 1 to 480 range given by MIN and MAX.
        /// </summary>
        public const short DisplayTimeout_DISABLED = -1;

        /// <summary>
        /// Plain struct, so its default Equals compares both fields by value, which Compare relies
        /// on.
        /// </summary>
        public struct KCubeMMISettingsData
        {
            public ushort DisplayIntensity;
            public short DisplayTimeout;
        }

        #endregion

        #region constructors

        internal KCubeMMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            // Defaults are 60 percent intensity and a 10 minute timeout, and _data starts as a
            // copy of them.
            _defaults = new KCubeMMISettingsData { DisplayIntensity = DisplayIntensity_DEFAULT, DisplayTimeout = DisplayTimeout_DEFAULT };
            _data = _defaults;
        }

        internal KCubeMMISettings(KCubeMMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            _defaults = new KCubeMMISettingsData { DisplayIntensity = DisplayIntensity_DEFAULT, DisplayTimeout = DisplayTimeout_DEFAULT };
            // Struct assignment copies the source values, so later edits to either instance do not
            // affect the other.
            _data = source._data;
        }

        #endregion

        #region public properties

        public ushort DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        public short DisplayTimeout
        {
            get { return _data.DisplayTimeout; }
            set { _data.DisplayTimeout = value; }
        }

        #endregion

        #region public methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Entries are added only when overload is false; when it is true the collection is
            // left unchanged.
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
                logCollection.AddOrReplace("DisplayTimeout", _data.DisplayTimeout);
            }
        }
        #endregion

        #region internal methods

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            var settings = source as KCubeMMISettings;
            // A source of any other section type is ignored, and the current values stay.
            if (settings != null)
            {
                _data = settings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeMMISettings(this);
        }

        internal KCubeMMISettingsData Data()
        {
            // Returns a copy, so changing the returned struct does not change these settings.
            return _data;
        }

        #endregion

        #region protected methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            // If there is no child element named after this section, nothing is read, data is left
            // as it was, and false is returned.
            var childElement = xmlElement.GetChildElement(Name);
            //check if correct node
            if (childElement != null)
            {
                // Each value is read from the child element, with the matching default passed as
                // the fallback.
                data.DisplayIntensity = ReadValue(childElement, "DisplayIntensity", defaults.DisplayIntensity);
                data.DisplayTimeout = ReadValue(childElement, "DisplayTimeout", defaults.DisplayTimeout);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            var childElement = xmlElement.GetChildElement(Name, true);
            //check if correct node
            if (childElement != null)
            {
                // Each current value is passed to WriteValue with its default, under the same keys
                // that ReadSettings reads.
                WriteValue(childElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
                WriteValue(childElement, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(KCubeMMISettingsData data, KCubeMMISettingsData defaults)
        {
            // True only when both fields equal their defaults, for example intensity 60 and
            // timeout 10.
            return (data.Equals(defaults));
        }
        #endregion
    }
}
