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
    /// A class to manage the limit switch settings
    /// </summary>
    public class LimitSwitchSettings : StdDeviceSettings<Dictionary<InertiaMotor.Channels, LimitSwitchSettings.KIM_LimitSwitchParameters>>
    {
        #region public classes

        /// <summary>
        /// A getter for the Channel Parameters classes
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException"></exception>
        [PublicAPI]
        public KIM_LimitSwitchParameters GetData(InertiaMotor.Channels channel)
        {
            // Returns the live parameters object, so a caller's edits change these settings
            // directly. Only the four seeded channels pass this check.
            if (_data.ContainsKey(channel))
                return _data[channel];

            // This is reached for any channel outside Channel1 to Channel4.
            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Describes the behaviour of the limit switch
        /// </summary>
        public enum KIM_LimitSwitchModes : short
        {
            /// <summary>
            /// The limit switch input is ignored
            /// </summary>
            Ignore = 1,
            /// <summary>
            /// Limit is detected when switch closes
            /// </summary>
            SwitchMakes = 2,
            /// <summary>
            /// Limit is detected when switch opens
            /// </summary>
            SwitchBreaks = 3,
            /// <summary>
            /// Unsupported 
            /// </summary>
            SwitchMakes_HomeOnly = 4,
            /// <summary>
            /// Unsupported 
            /// </summary>
            SwitchBreaks_HomeOnly = 5
        };

        /// <summary>
        /// Log method used by DLLLogging module. 
        /// </summary>
        /// <param name="logCollection">Dictionary of name, value pairs</param>
        /// <param name="overload">Overload flag for extended logging </param>
        [PublicAPI]
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // As in MMISettings, an overload value of true produces no log entries.
            if (!overload)
            {
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    LogSettings(logCollection, channel);
                }
            }
        }

        /// <summary>
        /// Log method used by DLLLogging module. 
        /// </summary>
        /// <param name="logCollection">Dictionary of name, value pairs</param>
        /// <param name="channel"></param>
        [PublicAPI]
        public void LogSettings(Dictionary<string, object> logCollection, InertiaMotor.Channels channel)
        {
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, @"ForwardLimit"), _data[channel].ForwardLimit);
            // The key spelling "ReversesLimit" is shared by logging, reading and writing. Changing
            // it in one place alone would stop existing XML values from loading.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, @"ReversesLimit"), _data[channel].ReverseLimit); 
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, @"StageID"), _data[channel].StageID);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Every channel defaults to ignoring both limit switches, with StageID 1.
        /// </summary>
        internal LimitSwitchSettings()
            : base(DeviceSettingsSectionIDs.InertialMotorLimitSwitchSettings, DeviceSettingsUseType.UseEitherSettings, @"LimitSwitchSettings", ReadWriteOptions.All)
        {
            _defaults = new Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters>()
            {
                { InertiaMotor.Channels.Channel1, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel2, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel3, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel4, new KIM_LimitSwitchParameters() }
            };

            // Working data holds its own copies of each default entry, so editing it leaves the
            // defaults intact.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_LimitSwitchParameters(item.Value));
        }

        /// <summary>
        /// Only the source's working data is copied, one object per channel; the defaults are
        /// rebuilt rather than shared.
        /// </summary>
        internal LimitSwitchSettings(LimitSwitchSettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorLimitSwitchSettings, DeviceSettingsUseType.UseEitherSettings, @"LimitSwitchSettings", ReadWriteOptions.All)
        {
            _defaults = new Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters>()
            {
                { InertiaMotor.Channels.Channel1, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel2, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel3, new KIM_LimitSwitchParameters() },
                { InertiaMotor.Channels.Channel4, new KIM_LimitSwitchParameters() }
            };

            _data = source._data.ToDictionary(item => item.Key, item => new KIM_LimitSwitchParameters(item.Value));
        }

        /// <summary>
        /// Unlike MMISettings.Copy, this keeps the same dictionary and swaps its entries, so the
        /// dictionary instance stays the same while references previously returned by GetData
        /// become detached.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is LimitSwitchSettings s)
            {
                // The source must contain all four channels, otherwise the indexer throws
                // KeyNotFoundException.
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    _data[channel] = new KIM_LimitSwitchParameters(s._data[channel]);
                }
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new LimitSwitchSettings(this);
        }

        #endregion

        #region KIM_LimitSwitchParameters Class

        [PublicAPI]
        public class KIM_LimitSwitchParameters :
            IEquatable<KIM_LimitSwitchParameters>
        {
            public KIM_LimitSwitchModes ForwardLimit;
            public KIM_LimitSwitchModes ReverseLimit;
            public short StageID;

            /// <summary>
            /// Ignore is 1, and no member of KIM_LimitSwitchModes is 0, so setting it explicitly
            /// keeps a new object on a named mode.
            /// </summary>
            public KIM_LimitSwitchParameters()
            {
                ForwardLimit = KIM_LimitSwitchModes.Ignore;
                ReverseLimit = KIM_LimitSwitchModes.Ignore;
                StageID = 1;
            }
            public KIM_LimitSwitchParameters(KIM_LimitSwitchParameters source)
            {
                ForwardLimit = source.ForwardLimit;
                ReverseLimit = source.ReverseLimit;
                StageID = source.StageID;
            }

            bool IEquatable<KIM_LimitSwitchParameters>.Equals(KIM_LimitSwitchParameters other)
            {
                if (other == null)
                    return false;

                return other.ForwardLimit == ForwardLimit && other.ReverseLimit == ReverseLimit && other.StageID == StageID;
            }
        }

        #endregion

        /// <summary>
        /// XmlLoad method used by StdDeviceSettings .
        /// </summary>
        /// <param name="xmlElement">The XmlElement to read from.</param>
        /// <param name="data">Specifies the data where the settings get stored. </param>
        /// <param name="defaults">The defaults used to replace items in Data if the xml string does not contain a replacement for a specific value</param>
        /// <param name="overrideSettings">Specifies wether the existing values are updatet if there is an new config item</param>
        /// <returns>A flag specifying if tags have been read and test is not null list</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> data, Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> defaults, bool overrideSettings)
        {
            // When the section is absent the data is left unchanged and false is returned, so the
            // caller can tell that nothing was read.
            XmlElement xmlDeviceNode = xmlElement.GetChildElement(Name, false);

            if (xmlDeviceNode != null)
            {
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    // A missing tag falls back to the default for that channel, not the currently
                    // held value.
                    data[channel].ForwardLimit = ReadValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"ForwardLimit"), defaults[channel].ForwardLimit );
                    data[channel].ReverseLimit = ReadValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel,@"ReversesLimit"), defaults[channel].ReverseLimit);
                    data[channel].StageID = ReadValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"StageID"), defaults[channel].StageID);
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
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> data, Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> defaults, bool overrideSettings)
        {
            // The section is created when it is absent before the per-channel values are written.
            XmlElement xmlDeviceNode = xmlElement.GetChildElement(Name, true);

            if (xmlDeviceNode != null)
            {
                for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
                {
                    WriteValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"ForwardLimit"), data[channel].ForwardLimit, defaults[channel].ForwardLimit, 4);
                    WriteValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"ReversesLimit"), data[channel].ReverseLimit, defaults[channel].ReverseLimit, 4);
                    WriteValue(xmlDeviceNode, InertiaMotor.MakeChannelName(channel, @"StageID"), data[channel].StageID, defaults[channel].StageID, 4);
                }
            }
        }

        /// <summary>
        /// Resets the current Data to Defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Entries are replaced one by one with copies, so the defaults' objects are never
            // exposed as working data.
            for (var channel = InertiaMotor.Channels.Channel1; channel <= InertiaMotor.Channels.Channel4; channel++)
            {
                _data[channel] = new KIM_LimitSwitchParameters(_defaults[channel]);
            }
        }

        /// <summary>
        /// Compare the current data with the defaults.
        /// </summary>
        /// <param name="data">xml </param>
        /// <param name="defaults">xml </param>
        /// <returns>A flag specifying if the two sets of data matched.</returns>
        protected internal override bool Compare(Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> data, Dictionary<InertiaMotor.Channels, KIM_LimitSwitchParameters> defaults)
        {
            // Each channel in data is looked up in defaults by key, so defaults must hold every
            // key that data has.
            return data.All(item => ((IEquatable<KIM_LimitSwitchParameters>)item.Value).Equals(defaults[item.Key]));
        }


    }
}
