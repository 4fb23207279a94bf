using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>   The KCube MMI settings. </summary>
    public class KinesisMMISettings : 
        StdDeviceSettings<KinesisMMISettings.KCubeMMISettingsData>
    {
        #region KCubeMMISettingsData

        /// <summary>   Values that represent KMOT wheel modes. </summary>
        public enum KMOT_WheelMode : Int16
        {
            /// <summary>   An enum constant representing the KMOT ws velocity option. </summary>
            KMOT_WM_Velocity = 0x01,

            /// <summary>   An enum constant representing the KMOT ws jog option. </summary>
            KMOT_WM_Jog = 0x02,

            /// <summary>   An enum constant representing the KMOT ws move absolute option. </summary>
            KMOT_WM_MoveAbsolute = 0x03
        };

        /// <summary>   Values that represent KMOT wheel direction senses. </summary>
        public enum KMOT_WheelDirectionSense : Int16
        {
            /// <summary>   An enum constant representing the kmot wm positive option. </summary>
            KMOT_WM_Positive = 0x01,

            /// <summary>   An enum constant representing the kmot wm negative option. </summary>
            KMOT_WM_Negative = 0x02
        };

        /// <summary>   The KCube MMI settings data. </summary>
        public struct KCubeMMISettingsData
        {
            /// <summary>   The wheel mode </summary>
            public KMOT_WheelMode WheelMode;

            /// <summary>   The wheel maximum velocity </summary>
            public Decimal WheelMaxVelocity;

            /// <summary>   The wheel acceleration </summary>
            public Decimal WheelAcceleration;

            /// <summary>   The wheel direction sense </summary>
            public KMOT_WheelDirectionSense WheelDirectionSense;

            /// <summary>   The preset position 1 </summary>
            public Decimal PresetPos1;

            /// <summary>   The preset position 2 </summary>
            public Decimal PresetPos2;

            /// <summary>   The display intensity </summary>
            public Int32 DisplayIntensity;

            /// <summary>   The display timeout </summary>
            public Int32 DisplayTimeout;

            /// <summary>   The display dim intensity </summary>
            public Int32 DisplayDimIntensity;
        }

        #endregion //KCubeMMISettingsData

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.KinesisMMISettings class </summary>
        internal KinesisMMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings,
                "KCubeMMI", ReadWriteOptions.All)
        {
            //   Defaults
            _defaults = new KCubeMMISettingsData()
            {
                WheelMode = KMOT_WheelMode.KMOT_WM_Jog,
                WheelMaxVelocity = 1m,
                WheelAcceleration = 2m,
                WheelDirectionSense = KMOT_WheelDirectionSense.KMOT_WM_Positive,
                PresetPos1 = 0m,
                PresetPos2 = 0m,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };

            // Struct assignment gives _data its own copy, so changing properties never changes the
            // defaults.
            _data = _defaults;
        }

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.KinesisMMISettings class </summary>
        ///
        /// <param name="source">   The source. </param>
        internal KinesisMMISettings(KinesisMMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings,
                "KCubeMMI", ReadWriteOptions.All)
        {
            //   Defaults
            _defaults = new KCubeMMISettingsData()
            {
                WheelMode = KMOT_WheelMode.KMOT_WM_Jog,
                WheelMaxVelocity = 1m,
                WheelAcceleration = 2m,
                WheelDirectionSense = KMOT_WheelDirectionSense.KMOT_WM_Positive,
                PresetPos1 = 0m,
                PresetPos2 = 0m,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };

            // Only the source's current values are copied; the defaults are always the fixed
            // values above.
            _data = source._data;
        }

        /// <summary>   Copies. </summary>
        ///
        /// <param name="source">   Source for the. </param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A section of another type leaves the data unchanged.
            var newSource = source as KinesisMMISettings;

            if (newSource != null)
            {
                // The whole struct is copied by value, so the two sections stay independent.
                _data = newSource._data;
            }
        }

        /// <summary>   Clones this object. </summary>
        ///
        /// <returns>   A deep copy of this object. </returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new KinesisMMISettings(this);
        }

        /// <summary>   Gets or sets the wheel mode. </summary>
        ///
        /// <value> The wheel mode. </value>
        public KMOT_WheelMode WheelMode
        {
            get
            {
                return _data.WheelMode;
            }

            set
            {
                // No check is made that the value is a defined member of the enum.
                _data.WheelMode = value;
            }
        }

        /// <summary>   Gets or sets the wheel maximum velocity. </summary>
        ///
        /// <value> The wheel maximum velocity. </value>
        public Decimal WheelMaxVelocity
        {
            get
            {
                return _data.WheelMaxVelocity;
            }

            set
            {
                _data.WheelMaxVelocity = value;
            }
        }

        /// <summary>   Gets or sets the wheel acceleration. </summary>
        ///
        /// <value> The wheel acceleration. </value>
        public Decimal WheelAcceleration
        {
            get
            {
                return _data.WheelAcceleration;
            }

            set
            {
                _data.WheelAcceleration = value;
            }
        }

        /// <summary>   Gets or sets the wheel direction sense. </summary>
        ///
        /// <value> The wheel direction sense. </value>
        public KMOT_WheelDirectionSense WheelDirectionSense
        {
            get
            {
                return _data.WheelDirectionSense;
            }

            set
            {
                _data.WheelDirectionSense = value;
            }
        }

        /// <summary>   Gets or sets the preset position 1. </summary>
        ///
        /// <value> The preset position 1. </value>
        public Decimal PresetPos1
        {
            get
            {
                return _data.PresetPos1;
            }

            set
            {
                _data.PresetPos1 = value;
            }
        }

        /// <summary>   Gets or sets the preset position 2. </summary>
        ///
        /// <value> The preset position 2. </value>
        public Decimal PresetPos2
        {
            get
            {
                return _data.PresetPos2;
            }

            set
            {
                _data.PresetPos2 = value;
            }
        }

        /// <summary>   Gets or sets the display intensity. </summary>
        ///
        /// <value> The display intensity. </value>
        public Int32 DisplayIntensity
        {
            get
            {
                return _data.DisplayIntensity;
            }

            set
            {
                // Display values are stored unvalidated; the defaults are intensity 60, timeout 10
                // and dim intensity 2.
                _data.DisplayIntensity = value;
            }
        }

        /// <summary>   Gets or sets the display timeout. </summary>
        ///
        /// <value> The display timeout. </value>
        public Int32 DisplayTimeout
        {
            get
            {
                return _data.DisplayTimeout;
            }

            set
            {
                _data.DisplayTimeout = value;
            }
        }

        /// <summary>   Gets or sets the display dim intensity. </summary>
        ///
        /// <value> The display dim intensity. </value>
        public Int32 DisplayDimIntensity
        {
            get
            {
                return _data.DisplayDimIntensity;
            }

            set
            {
                _data.DisplayDimIntensity = value;
            }
        }

        /// <summary>   Log the settings. </summary>
        ///
        /// <param name="logCollection">    [in,out] Collection for the log. </param>
        /// <param name="overload">         true to overload. </param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true this section adds nothing to the log.
            if (!overload)
            {
                logCollection.AddOrReplace("WheelMode", _data.WheelMode);
                logCollection.AddOrReplace("WheelMaxVelocity", _data.WheelMaxVelocity);
                logCollection.AddOrReplace("WheelAcceleration", _data.WheelAcceleration);
                // Log keys follow the XML element names, so the direction sense is logged as
                // "DirectionSense".
                logCollection.AddOrReplace("DirectionSense", _data.WheelDirectionSense);
                logCollection.AddOrReplace("PresetPosition1", _data.PresetPos1);
                logCollection.AddOrReplace("PresetPosition2", _data.PresetPos2);
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
                // These two keys carry an "MMI_Params." prefix, unlike the other keys and unlike
                // the XML element names.
                logCollection.AddOrReplace("MMI_Params.DisplayTimeout", _data.DisplayTimeout);
                logCollection.AddOrReplace("MMI_Params.DisplayDimIntensity", _data.DisplayDimIntensity);
            }
        }

        /// <summary>   Reads the settings. </summary>
        ///
        /// <param name="xmlElement">           [in,out] XML element </param>
        /// <param name="data">                 [in,out] </param>
        /// <param name="defaults">             The defaults. </param>
        /// <param name="overrideSettings">     true to override settings. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            // Without creating the element, a missing KCubeMMI section leaves the data unchanged
            // and returns false.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (childElement != null)
            {
                data.WheelMode = ReadValue<KMOT_WheelMode>(childElement, "WheelMode", defaults.WheelMode);
                // "JoystickMaxVelocity" is passed as a second element name, so files that use that
                // name can still supply this value.
                data.WheelMaxVelocity = ReadValue<Decimal>(childElement, "WheelMaxVelocity", defaults.WheelMaxVelocity, "JoystickMaxVelocity");
                data.WheelAcceleration = ReadValue<Decimal>(childElement, "WheelAcceleration", defaults.WheelAcceleration);
                // The element is named "DirectionSense", not "WheelDirectionSense"; it must match
                // the name WriteSettings uses.
                data.WheelDirectionSense = ReadValue<KMOT_WheelDirectionSense>(childElement, "DirectionSense", defaults.WheelDirectionSense);
                data.PresetPos1 = ReadValue<Decimal>(childElement, "PresetPosition1", defaults.PresetPos1);
                data.PresetPos2 = ReadValue<Decimal>(childElement, "PresetPosition2", defaults.PresetPos2);
                data.DisplayIntensity = ReadValue<Int32>(childElement, "DisplayIntensity", defaults.DisplayIntensity);
                // Any field whose element is missing takes its default, so older files with fewer
                // elements still read.
                data.DisplayTimeout = ReadValue<Int32>(childElement, "DisplayTimeout", defaults.DisplayTimeout);
                data.DisplayDimIntensity = ReadValue<Int32>(childElement, "DisplayDimIntensity", defaults.DisplayDimIntensity);
                return true;
            }
            return false;
        }

        /// <summary>   Writes the settings. </summary>
        ///
        /// <param name="xmlElement">           [in,out] XML element </param>
        /// <param name="data">                 The data. </param>
        /// <param name="defaults">             The defaults. </param>
        /// <param name="overrideSettings">     true to override settings. </param>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            // The element is created when it is missing, so a write always produces the KCubeMMI
            // section.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (childElement != null)
            {
                // Each value is written under its primary name, so "JoystickMaxVelocity" is read
                // but never written.
                WriteValue(childElement, "WheelMode", data.WheelMode, defaults.WheelMode);
                WriteValue(childElement, "WheelMaxVelocity", data.WheelMaxVelocity, defaults.WheelMaxVelocity);
                WriteValue(childElement, "WheelAcceleration", data.WheelAcceleration, defaults.WheelAcceleration);
                WriteValue(childElement, "DirectionSense", data.WheelDirectionSense, defaults.WheelDirectionSense);
                WriteValue(childElement, "PresetPosition1", data.PresetPos1, defaults.PresetPos1);
                WriteValue(childElement, "PresetPosition2", data.PresetPos2, defaults.PresetPos2);
                WriteValue(childElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
                WriteValue(childElement, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout);
                WriteValue(childElement, "DisplayDimIntensity", data.DisplayDimIntensity, defaults.DisplayDimIntensity);
            }
        }

        /// <summary>   Resets the settings. </summary>
        protected internal override void ResetSettings()
        {
            // The whole struct is replaced, so every field goes back to its default.
            _data = _defaults;
        }

        /// <summary>   Compares. </summary>
        ///
        /// <param name="data">             The data. </param>
        /// <param name="defaults">         The defaults. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        protected internal override bool Compare(KCubeMMISettingsData data, KCubeMMISettingsData defaults)
        {
            // Struct equality compares every field; a single difference returns false.
            return data.Equals(defaults);
        }

        /// <summary>   Data. </summary>
        ///
        /// <returns>   A KCubeMMISettingsData. </returns>
        internal KCubeMMISettingsData Data()
        {
            // Returns a copy of the struct, so changes to it do not reach this section.
            return _data;
        }
    }
}
