/*
 * Holds one 16-bit display intensity value as a settings section, with a default of 75. It moves
 * that value between memory, an XML settings element and a log dictionary. Copy and Clone carry
 * only the working value across. ReadSettings and WriteSettings exchange it under the key
 * "DisplayIntensity" inside a child element found by the section's Name, and ResetSettings
 * restores 75.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    public class DisplaySettings : StdDeviceSettings<Int16>
    {
        #region Construction

        internal DisplaySettings() : base(DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = 75;
            _data = 75;
        }
        internal DisplaySettings(DisplaySettings source) : base(DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = 75;
            // Only the working value comes from the source; the default is set back to 75 rather
            // than copied.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // Any other section type passed in is skipped silently, so the value does not change.
            if (source is DisplaySettings mySource)
            {
                _data = mySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }
        #endregion

        #region Public Properties
        public Int16 DisplayIntensity
        {
            get { return _data; }
            set { _data = value; }
        }
        #endregion

        #region Protected Methods
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data);
            }
        }
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Int16 data, Int16 defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // If the section's element is absent, the method returns false and does not touch
            // data. If the element exists, defaults is the fallback passed to ReadValue for the
            // "DisplayIntensity" key.
            if (childElement != null)
            {
                data = ReadValue<Int16>(childElement, "DisplayIntensity", defaults);
                return true;
            }
            return false;
        }
        protected internal override void WriteSettings(XmlElement xmlElement, Int16 data, Int16 defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue<Int16>(element, "DisplayIntensity", data, defaults, 4);
            }
        }
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        /// <summary>
        /// Int16.Equals compares by value; for example, a stored 75 checked against the default 75
        /// gives true.
        /// </summary>
        protected internal override bool Compare(Int16 data, Int16 defaults)
        {
            return data.Equals(defaults);
        }
        #endregion
    }
}
