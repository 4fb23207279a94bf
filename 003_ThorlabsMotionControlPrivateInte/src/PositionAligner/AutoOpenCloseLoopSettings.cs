/*
 * Holds one on/off switch for automatic open/close loop as a device settings section, with false
 * as its built-in default. The copy constructor and Clone duplicate only the current value, and
 * Copy overwrites it from another section of the same class. ReadSettings and WriteSettings move
 * the value to and from a child XML element named after the section. ResetSettings puts back
 * false, and Compare checks a value against the default.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    #region AutoOpenCloseLoopSettings
    public class AutoOpenCloseLoopSettings : StdDeviceSettings<bool>
    {
        #region constructors

        internal AutoOpenCloseLoopSettings() :
            base(DeviceSettingsSectionIDs.QuadAutoOpenCloseLoopSettings, DeviceSettingsUseType.UseEitherSettings, "AutoOpenCloseLoopSettings", ReadWriteOptions.All)
        {
            _defaults = false;
            _data = false;
        }

        /// <summary>
        /// Copies only the source's current value; the default is set back to false here rather
        /// than taken from the source.
        /// </summary>
        internal AutoOpenCloseLoopSettings(AutoOpenCloseLoopSettings source) :
            base(DeviceSettingsSectionIDs.QuadAutoOpenCloseLoopSettings, DeviceSettingsUseType.UseEitherSettings, "AutoOpenCloseLoopSettings", ReadWriteOptions.All)
        {
            _defaults = false;
            _data = source._data;
        }

        #endregion constructors

        #region abstract base virtual function overrides

        /// <summary>
        /// A source of any other type is ignored with no error, and the current value stays as it
        /// was.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            AutoOpenCloseLoopSettings sourceSettings = source as AutoOpenCloseLoopSettings;
            if (sourceSettings != null)
            {
                _data = sourceSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AutoOpenCloseLoopSettings(this);
        }
        #endregion

        #region public members 

        public bool AutoOpenCloseLoop
        {
            get { return _data; }
            set { _data = value; }
        }

        #endregion public members 
        #region Virtual function overrides
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("Auto Open CloseLoop", this._data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref bool data,
                                                      bool defaults, bool overrideSettings)
        {
            // Looks up the child named by Name with false as the last argument; when the lookup
            // yields null the method returns false and data keeps whatever it held.
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (currentElement != null)
            {
                data = ReadValue(currentElement, "AutoOpenCloseLoop", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, bool data,
                                                       bool defaults, bool overrideSettings)
        {
            // The precision is handed to WriteValue even though this section's only value is a
            // bool.
            const int CurrentPrecision = 4;
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (currentElement != null)
            {
                WriteValue(currentElement, "AutoOpenCloseLoop", data, defaults, CurrentPrecision);
            }

        }

        protected internal override void ResetSettings()
        {
            _data = this._defaults;
        }

        /// <summary>
        /// Plain bool equality with the default, e.g. a value of true against the default false
        /// gives false.
        /// </summary>
        protected internal override bool Compare(bool data, bool defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

    }
    #endregion
}
