/*
 * Holds one 16-bit digital-output value for the position aligner as a settings section, with a
 * default of 0. It moves that value between memory, an XML settings element and a log dictionary.
 * Copy and Clone duplicate only the working value. ReadSettings and WriteSettings exchange it with
 * a child element found by the section's Name, and ResetSettings puts the default back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    public class DigitalIOSettings : StdDeviceSettings<Int16>
    {
        #region Construction

        internal DigitalIOSettings() : base(DeviceSettingsSectionIDs.QuadDigitalIOSettings, DeviceSettingsUseType.UseEitherSettings, "DigitalIOSettings", ReadWriteOptions.All)
        {
            _defaults = 0;
            _data = 0;
        }
        internal DigitalIOSettings(DigitalIOSettings source) : base(DeviceSettingsSectionIDs.QuadDigitalIOSettings, DeviceSettingsUseType.UseEitherSettings, "DigitalIOSettings", ReadWriteOptions.All)
        {
            _defaults = 0;
            // The copy takes the source's working value, but its default is set to 0 again rather
            // than copied from the source.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type is ignored, so the current value stays as it was.
            if (source is DigitalIOSettings mySource)
            {
                _data = mySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DigitalIOSettings(this);
        }
        #endregion

        #region Public Properties
        public Int16 DigitalOutputs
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
                // The key here and in the XML is "DigitalOutput", singular, unlike the property
                // name. Files already written depend on this string, so renaming it would stop
                // existing values from loading.
                logCollection.AddOrReplace("DigitalOutput", _data);
            }
        }
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Int16 data, Int16 defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // With no matching child element the method returns false and leaves data untouched,
            // so the caller keeps whatever value it already had.
            if (childElement != null)
            {
                data = ReadValue<Int16>(childElement, "DigitalOutput", defaults);
                return true;
            }
            return false;
        }
        protected internal override void WriteSettings(XmlElement xmlElement, Int16 data, Int16 defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue<Int16>(element, "DigitalOutput", data, defaults, 4);
            }
        }
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        protected internal override bool Compare(Int16 data, Int16 defaults)
        {
            return data.Equals(defaults);
        }
        #endregion
    }
}
