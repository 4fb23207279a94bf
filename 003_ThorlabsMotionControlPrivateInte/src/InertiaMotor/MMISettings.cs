using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using System.Xml;
using JetBrains.Annotations;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    /// <summary>
    /// A class to manage the MMI (Manual Move Input) joystick settings
    /// </summary>
    public class MMISettings : StdDeviceSettings<MMISettings.MMISettingsData>
    {
        #region public enums

        /// <summary>
        /// Sets the default joystick mode
        /// </summary>
        public enum KIM_JoysticModes : short 
        { 
            /// <summary>
            /// diisplaces at a velocity proportional to deflectione
            /// </summary>
            JS_Velocity = 1, 
            /// <summary>
            /// A small jog is applied on joystick actuation
            /// </summary>
            JS_Jog, 
            /// <summary>
            /// Moves to a preset position
            /// </summary>
            JS_GotoPosition 
        };

        /// <summary>
        /// Defines the motor direction relative to the joystick direction
        /// </summary>
        public enum KIM_DirectionSense : short
        {
            /// <summary>
            /// Disables joystick input
            /// </summary>
            Dir_Disabled,
            /// <summary>
            /// joy stick hmoves in the same direction as the motor
            /// </summary>
            Dir_Forward,
            /// <summary>
            /// joy stick moves in the opposite direction to the motor
            /// </summary>
            Dir_Reverse,
        }

        #endregion

        #region public classes

        /// <summary>
        /// A getter for the Channel Parameters classes
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException"></exception>
        [PublicAPI]
        public KIM_MMIChannelParameters GetData(InertiaMotor.Channels channel)
        {
            // Returns the live per-channel object rather than a copy, so a caller's edits to
            // PresetPos1 or PresetPos2 change these settings directly. ContainsKey guards against
            // a channel value outside the four keys created by MMISettingsData.
            if (_data.ChannelData.ContainsKey(channel))
                return _data.ChannelData[channel];

            // Any channel that is not one of the four seeded keys ends here, including enum values
            // cast from out-of-range numbers.
            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Log method used by DLLLogging module. 
        /// </summary>
        /// <param name="logCollection">Dictionary of name, value pairs</param>
        /// <param name="overload">Overload flag for extended logging </param>
        [PublicAPI]
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is logged at all; only the plain call writes the
            // common values followed by every channel.
            if (!overload)
            {
                LogCommonSettings(logCollection);
                // The loop relies on Channel1 to Channel4 being consecutive enum values; adding a
                // channel means changing this bound and the seeded dictionary together.
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    LogSettings(logCollection, channel);
                }
            }
        }

        /// <summary>
        /// Method to log common settings
        /// </summary>
        /// <param name="logCollection"></param>
        [PublicAPI]
        public void LogCommonSettings(Dictionary<string, object> logCollection)
        {
            // AddOrReplace means a second logging pass overwrites earlier entries of the same name
            // instead of throwing on a duplicate key.
            logCollection.AddOrReplace("JoystickMode", _data.CommonDefaultData.JoystickMode);
            logCollection.AddOrReplace("DirectionSense", _data.CommonDefaultData.DirectionSense);
            logCollection.AddOrReplace("DisplayIntensity", _data.CommonDefaultData.DisplayIntensity);
            logCollection.AddOrReplace("MaxStepRate", _data.CommonDefaultData.MaxStepRate);
        }

        /// <summary>
        /// Log method used by DLLLogging module. 
        /// </summary>
        /// <param name="logCollection">Dictionary of name, value pairs</param>
        /// <param name="channel"></param>
        [PublicAPI]
        public void LogSettings(Dictionary<string, object> logCollection, InertiaMotor.Channels channel)
        {
            // The key names match those used by ReadSettings and WriteSettings, which keeps log
            // entries and XML tags lined up. An unseeded channel throws KeyNotFoundException here
            // rather than IndexOutOfRangeException.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, @"PresetPosition1"), _data.ChannelData[channel].PresetPos1);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, @"PresetPosition2"), _data.ChannelData[channel].PresetPos2);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The defaults and the working data are separate instances, so editing the working data
        /// never alters the defaults that ResetSettings and WriteSettings compare against.
        /// </summary>
        internal MMISettings()
            : base(DeviceSettingsSectionIDs.InertialMotorMMISettings, DeviceSettingsUseType.UseEitherSettings, @"MMISettings", ReadWriteOptions.All)
        {
            _defaults = new MMISettingsData();
            _data = new MMISettingsData();
        }

        /// <summary>
        /// Only the source's working data is deep-copied; the defaults are rebuilt fresh rather
        /// than taken from the source.
        /// </summary>
        internal MMISettings(MMISettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorMMISettings, DeviceSettingsUseType.UseEitherSettings, @"MMISettings", ReadWriteOptions.All)
        {
            _defaults = new MMISettingsData();
            _data =new MMISettingsData(source._data);
        }

        /// <summary>
        /// A source of any other section type is silently ignored. A match replaces the whole data
        /// object, so references previously returned by GetData keep pointing at the old, now
        /// detached, channel objects.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is MMISettings s)
            {
                _data = new MMISettingsData(s._data);
            }
        }

        /// <summary>
        /// The clone gets its own channel objects, so edits on the clone do not reach this
        /// instance.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new MMISettings(this);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// This is a struct, so assigning it copies all four values. The properties below can
        /// assign single members only because CommonDefaultData is a field and not a property.
        /// </summary>
        internal struct MMISettingsCommonData
        {
            public KIM_JoysticModes JoystickMode;
            public int MaxStepRate;
            public KIM_DirectionSense DirectionSense;
            public short DisplayIntensity;

        }

        [PublicAPI]
        public class MMISettingsData : IEquatable<MMISettingsData>
        {
            /// <summary>
            /// All four channels are created up front, so every channel lookup in this class can
            /// index directly. Each starts with both preset positions at 0.
            /// </summary>
            internal readonly Dictionary<InertiaMotor.Channels, KIM_MMIChannelParameters> ChannelData = new Dictionary<InertiaMotor.Channels, KIM_MMIChannelParameters>()
                {{InertiaMotor.Channels.Channel1, new KIM_MMIChannelParameters()},
                {InertiaMotor.Channels.Channel2,  new KIM_MMIChannelParameters()},
                {InertiaMotor.Channels.Channel3,  new KIM_MMIChannelParameters()},
                {InertiaMotor.Channels.Channel4,  new KIM_MMIChannelParameters()}
                };

            /// <summary>
            /// These initial values are the defaults: Jog mode, Forward direction, intensity 60 and
            /// a maximum step rate of 10000.
            /// </summary>
            internal MMISettingsCommonData CommonDefaultData = new MMISettingsCommonData()
            {
                JoystickMode = KIM_JoysticModes.JS_Jog,
                DirectionSense = KIM_DirectionSense.Dir_Forward,
                DisplayIntensity = 60,
                MaxStepRate = 10000
            };

            public MMISettingsData()
            {
            }

            #region Copy Constructor

            /// <summary>
            /// The field initializer has already filled all four channels, and each one is then
            /// replaced by a copy. The source must hold Channel1 to Channel4, otherwise
            /// KeyNotFoundException is thrown.
            /// </summary>
            public MMISettingsData(MMISettingsData source)
            {
                // Struct assignment copies the values, so the two objects share no common-settings
                // state.
                CommonDefaultData = source.CommonDefaultData;

                for (InertiaMotor.Channels i = InertiaMotor.Channels.Channel1; i <= InertiaMotor.Channels.Channel4; i++)
                {
                    // Each channel gets a new object, so later edits to the source's presets do
                    // not reach this copy.
                    ChannelData[i] = new KIM_MMIChannelParameters(source.ChannelData[i]);
                }
            }

            #endregion

            #region Equals

            /// <summary>
            /// This is an explicit interface implementation, so it is reached only through an
            /// IEquatable&lt;MMISettingsData&gt; reference.
            /// </summary>
            bool IEquatable<MMISettingsData>.Equals(MMISettingsData other)
            {
                if (other == null)
                    return false;

                // Each channel is looked up by key in other; both sides always hold the same four
                // keys, so that lookup cannot miss.
                return CommonDefaultData.Equals(other.CommonDefaultData) && ChannelData.All(item => ((IEquatable<KIM_MMIChannelParameters>)item.Value).Equals(other.ChannelData[item.Key]));
            }

            #endregion


        }

        #endregion

        #region KIM_MMIChannelParameters Class

        [PublicAPI]
        public class KIM_MMIChannelParameters :
            IEquatable<KIM_MMIChannelParameters>
        {
            public int PresetPos1;
            public int PresetPos2;

            public KIM_MMIChannelParameters()
            {
                PresetPos1 = 0;
                PresetPos2 = 0;
            }
            /// <summary>
            /// Copy Constructor
            /// </summary>
            /// <param name="source"></param>
            public KIM_MMIChannelParameters(KIM_MMIChannelParameters source)
            {
                PresetPos1 = source.PresetPos1;
                PresetPos2 = source.PresetPos2;
            }

            bool IEquatable<KIM_MMIChannelParameters>.Equals(KIM_MMIChannelParameters other)
            {
                if (other == null)
                    return false;

                return other.PresetPos1 == PresetPos1 && other.PresetPos2 == PresetPos2;
            }
        }

        #endregion

        /// <summary>
        /// Each of these properties reads and writes the current data's common settings directly,
        /// never the defaults.
        /// </summary>
        public KIM_JoysticModes JoystickMode
        {
            get => _data.CommonDefaultData.JoystickMode;
            set => _data.CommonDefaultData.JoystickMode = value;
        }

        public int MaxStepRate
        {
            get => _data.CommonDefaultData.MaxStepRate;
            set => _data.CommonDefaultData.MaxStepRate = value;
        }

        public KIM_DirectionSense DirectionSense
        {
            get => _data.CommonDefaultData.DirectionSense;
            set => _data.CommonDefaultData.DirectionSense = value;
        }

        public short DisplayIntensity
        {
            get => _data.CommonDefaultData.DisplayIntensity;
            set => _data.CommonDefaultData.DisplayIntensity = value;
        }

        /// <summary>
        /// XmlLoad method used by StdDeviceSettings .
        /// </summary>
        /// <param name="xmlElement">The XmlElement to read from.</param>
        /// <param name="data">Specifies the data where the settings get stored. </param>
        /// <param name="defaults">The defaults used to replace items in Data if the xml string does not contain a replacement for a specific value</param>
        /// <param name="overrideSettings">Specifies wether the existing values are updatet if there is an new config item</param>
        /// <returns>A flag specifying if tags have been read and test is not null list</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // The false argument looks the section up without creating it, so a document with no
            // MMISettings element leaves the data untouched and returns false.
            XmlElement xmlDeviceNode = xmlElement.GetChildElement(Name, false);

            if (xmlDeviceNode != null)
            {
                // Read Common settings
                data.CommonDefaultData.JoystickMode = ReadValue(xmlDeviceNode, @"JoystickMode", defaults.CommonDefaultData.JoystickMode);
                // A tag that is missing takes the value from defaults, not the value currently
                // held, so a partial section resets the fields it omits.
                data.CommonDefaultData.MaxStepRate = ReadValue(xmlDeviceNode, @"MaxStepRate", defaults.CommonDefaultData.MaxStepRate);
                data.CommonDefaultData.DirectionSense = ReadValue(xmlDeviceNode, @"DirectionSense", defaults.CommonDefaultData.DirectionSense);
                data.CommonDefaultData.DisplayIntensity = ReadValue(xmlDeviceNode, @"DisplayIntensity", defaults.CommonDefaultData.DisplayIntensity);

                // The per-channel tag names come from MakeChannelName and must match those written
                // by WriteSettings, or saved presets will not load back.
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    data.ChannelData[channel].PresetPos1 = ReadValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"PresetPosition1"), defaults.ChannelData[channel].PresetPos1);
                    data.ChannelData[channel].PresetPos2 = ReadValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"PresetPosition2"), defaults.ChannelData[channel].PresetPos2);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// XMLSave method used by StdDeviceSettings.  
        /// </summary>
        /// <param name="xmlElement">XmlElement of parent to save data under.</param>
        /// <param name="data">The class encapsulating the data.</param>
        /// <param name="defaults">The default values to compare against to avoid writing data that has not changed.</param>
        /// <param name="overrideSettings">Specifies wether the existing values are updatet if there is an new config item</param>
        protected internal override void WriteSettings(XmlElement xmlElement, MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // The true argument creates the section when it is absent, so it is always written
            // under the parent.
            XmlElement xmlDeviceNode = xmlElement.GetChildElement(Name, true);

            if (xmlDeviceNode != null)
            {
                // The defaults are passed with each value so WriteValue can compare against them;
                // the same trailing 4 is used for every field in both files.
                WriteValue(xmlDeviceNode, @"JoystickMode", data.CommonDefaultData.JoystickMode, defaults.CommonDefaultData.JoystickMode, 4);
                WriteValue(xmlDeviceNode, @"MaxStepRate", data.CommonDefaultData.MaxStepRate, defaults.CommonDefaultData.MaxStepRate, 4);
                WriteValue(xmlDeviceNode, @"DirectionSense", data.CommonDefaultData.DirectionSense, defaults.CommonDefaultData.DirectionSense, 4);
                WriteValue(xmlDeviceNode, @"DisplayIntensity", data.CommonDefaultData.DisplayIntensity, defaults.CommonDefaultData.DisplayIntensity, 4);

                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    WriteValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"PresetPosition1"), data.ChannelData[channel].PresetPos1, defaults.ChannelData[channel].PresetPos1, 4);
                    WriteValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"PresetPosition2"), data.ChannelData[channel].PresetPos2, defaults.ChannelData[channel].PresetPos2, 4);
                }
            }
        }

        /// <summary>
        /// Resets the current Data to Defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // A fresh copy is made, so the defaults object is never handed out as the working data
            // and cannot be changed through it.
            _data = new MMISettingsData(_defaults);
        }

        /// <summary>
        /// Compare the current data with the defaults.
        /// </summary>
        /// <param name="data">xml </param>
        /// <param name="defaults">xml </param>
        /// <returns>A flag specifying if the two sets of data matched.</returns>
        protected internal override bool Compare(MMISettingsData data, MMISettingsData defaults)
        {
            return ((IEquatable<MMISettingsData>)data).Equals(defaults);
        }
    }
}
