namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.PrivateInternal.Internal;

    /// <summary>
    /// Device settings manager for DcServo settings. 
    /// </summary>
    public class DCServoSettings : StdDeviceSettings<DCServoSettings.DCServoSettingsData>
    {
        #region local variables
        /// <summary>
        /// Plain ints with no range checking anywhere in this class. Whatever is set or read is
        /// stored as given.
        /// </summary>
        public struct DCServoSettingsData
        {
            public int DCServo;  // {0 - Disabled, 1 - Enabled}.
            public int DCProp;   // Proportional constant.
            public int DCInt;    // Integral constant.
            public int DCDiff;   // Differential constant.
            public int DCIntLim; // Integration limit.
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        internal DCServoSettings()
            : base
              (
                  DeviceSettingsSectionIDs.DCServoSettings,
                  DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                  "DCServo",
                  ReadWriteOptions.All
              )
        {
            // Factory gains: servo off (0), proportional 256, integral 128, differential 0,
            // integration limit 32000.
            _defaults = new DCServoSettingsData()
            {
                DCServo = 0,
                DCProp = 256,
                DCInt = 128,
                DCDiff = 0,
                DCIntLim = 32000
            };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source object.</param>
        internal DCServoSettings(DCServoSettings source)
            : base
            (
                DeviceSettingsSectionIDs.DCServoSettings,
                DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                "DCServo",
                ReadWriteOptions.All
            )
        {
            // Defaults are duplicated from the parameterless constructor, so the two must be
            // edited together.
            _defaults = new DCServoSettingsData()
            {
                DCServo = 0,
                DCProp = 256,
                DCInt = 128,
                DCDiff = 0,
                DCIntLim = 32000
            };
            _data = source._data;
        }

        /// <summary>
        /// Copy to this object.
        /// </summary>
        /// <param name="source">Source object.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A non-matching source is ignored.
            DCServoSettings src = source as DCServoSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns><see cref="DeviceSettingsSectionBase"/></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DCServoSettings(this);
        }


        #region Device Settings
        
        /// <summary>
        /// Stored as an int rather than a bool. Per the field comment, 0 means disabled and 1
        /// enabled, but any int is accepted.
        /// </summary>
        public int DCServo
        {
            get
            {
                return _data.DCServo;
            }
            set
            {
                _data.DCServo = value;
            }
        }

        public int DCProp
        {
            get
            {
                return _data.DCProp;
            }
            set
            {
                _data.DCProp = value;
            }
        }

        public int DCInt
        {
            get
            {
                return _data.DCInt;
            }
            set
            {
                _data.DCInt = value;
            }
        }

        public int DCDiff
        {
            get
            {
                return _data.DCDiff;
            }
            set
            {
                _data.DCDiff = value;
            }
        }

        public int DCIntLim
        {
            get
            {
                return _data.DCIntLim;
            }
            set
            {
                _data.DCIntLim = value;
            }
        }
        #endregion

        #region DeviceSettingsSectionBase implementation

        /// <summary>
        /// Log our settings to the provided log collection.
        /// </summary>
        /// <param name="logCollection"><see cref="Dictionary<string, object>"/> of settings to be logged.</param>
        /// <param name="overload">When <c>true</c> add "overload" to the name of the device being logged.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Overload logging writes nothing for this section.
            if (!overload)
            {
                logCollection.AddOrReplace("DCServo", _data.DCServo);
                logCollection.AddOrReplace("DCProp", _data.DCProp);
                logCollection.AddOrReplace("DCInt", _data.DCInt);
                logCollection.AddOrReplace("DCDiff", _data.DCDiff);
                logCollection.AddOrReplace("DCIntLim", _data.DCIntLim);
            }
        }


        /// <summary>
        /// Parse xml to get our settings.
        /// </summary>
        /// <param name="xmlElement">xml section that contains our settings information.</param>
        /// <param name="data">Current settings</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set all members are updated with a value either from settings or default</param>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DCServoSettingsData data, DCServoSettingsData defaults, bool overrideSettings)
        {
            // Missing "DCServo" element: returns false and leaves data unchanged.
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if (element != null)
            {
                // Each gain falls back independently to its default when its child is absent.
                data.DCServo = ReadValue<int>(element, "DCServo", defaults.DCServo);
                data.DCProp = ReadValue<int>(element, "DCProp", defaults.DCProp);
                data.DCInt = ReadValue<int>(element, "DCInt", defaults.DCInt);
                data.DCDiff = ReadValue<int>(element, "DCDiff", defaults.DCDiff);
                data.DCIntLim = ReadValue<int>(element, "DCIntLim", defaults.DCIntLim);

                return true;
            }
            return false;
        }


        /// <summary>
        /// Write our settings to XML.
        /// </summary>
        /// <param name="xmlElement">xml section that will hold our our settings.</param>
        /// <param name="data">Current data</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set then write all information.</param>
        protected internal override void WriteSettings(XmlElement xmlElement, DCServoSettingsData data, DCServoSettingsData defaults, bool overrideSettings)
        {
            // Creates the section when needed.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                WriteValue<int>(element, "DCServo", data.DCServo, defaults.DCServo);
                WriteValue<int>(element, "DCProp", data.DCProp, defaults.DCProp);
                WriteValue<int>(element, "DCInt", data.DCInt, defaults.DCInt);
                WriteValue<int>(element, "DCDiff", data.DCDiff, defaults.DCDiff);
                WriteValue<int>(element, "DCIntLim", data.DCIntLim, defaults.DCIntLim);
            }
        }

        /// <summary>
        /// Reset all settings back to factory defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }


        /// <summary>
        /// Compare current data to provided data.
        /// </summary>
        /// <param name="data">Data being compared to current data.</param>
        /// <param name="defaults">Default data</param>
        /// <returns></returns>
        protected internal override bool Compare(DCServoSettingsData data, DCServoSettingsData defaults)
        {
            // Value equality across all five ints.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Struct copy of the current gains.
        /// </summary>
        internal DCServoSettingsData Data()
        {
            return _data;
        }


        #endregion

    }
}
