using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;
using InertiaMotorSettings = System.Collections.Generic.Dictionary<Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels, Thorlabs.MotionControl.PrivateInternal.InertiaMotor.JogParameterSettings.KIM_JogParameters>;
using InertiaHomeSettings = System.Collections.Generic.Dictionary<Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels, Thorlabs.MotionControl.PrivateInternal.InertiaMotor.HomeSettings.KIM_HomeParameters>;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    /// <summary>
    /// Contains settings for Jog Parameters.
    /// </summary>
    public class JogParameterSettings : StdDeviceSettings<InertiaMotorSettings>
    {
        /// <summary>
        /// The jog mode
        /// </summary>
        public enum KIM_JogMode : Int16
        {
            /// <summary>
            /// Moves with constant velocity while jog key pressed.
            /// </summary>
            JogContinuous = 0x01,
            /// <summary>
            /// Moves in jog step size increments.
            /// </summary>
            JogStep = 0x02
        }

        /// <summary>
        /// Contains settings for Jog Parameters for a specific channel
        /// </summary>
        public class KIM_JogParameters : IEquatable<KIM_JogParameters>
        {
            /// <summary>
            /// Gets/Sets the Jog Mode.
            /// </summary>
            public KIM_JogMode JogMode;
            /// <summary>
            /// Gets/Sets the Jog step forward size.
            /// </summary>
            public Int32 JogStepSizeFwd;
            /// <summary>
            /// Gets/Sets the Jog step reverse size.
            /// </summary>
            public Int32 JogStepSizeRev;
            /// <summary>
            /// Gets/Sets the Jog step rate.
            /// </summary>
            public Int32 JogStepRate;
            /// <summary>
            /// Gets/Sets the Jog step acceleration.
            /// </summary>
            public Int32 JogStepAcceleration;

            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_JogParameters" /> class.
            /// </summary>
            public KIM_JogParameters(int defaultAcceleration)
            {
                // Both step sizes start equal (250 each), so a non-KCube model that stores a
                // single size starts out consistent.
                JogMode = KIM_JogMode.JogStep;
                JogStepSizeFwd = 250;
                JogStepSizeRev = 250;
                JogStepRate = 500;
                JogStepAcceleration = defaultAcceleration;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_JogParameters" /> class.
            /// </summary>
            /// <param name="source">The source.</param>
            public KIM_JogParameters(KIM_JogParameters source)
            {
                // This is a field-by-field copy, so the new instance shares no state with the
                // source, since all fields are value types.
                JogMode = source.JogMode;
                JogStepSizeFwd = source.JogStepSizeFwd;
                JogStepSizeRev = source.JogStepSizeRev;
                JogStepRate = source.JogStepRate;
                JogStepAcceleration = source.JogStepAcceleration;
            }

            /// <summary>
            /// Equals is implemented explicitly, so callers must cast to IEquatable, as Compare
            /// does. A plain Equals call on the object uses reference equality instead.
            /// </summary>
            bool IEquatable<KIM_JogParameters>.Equals(KIM_JogParameters other)
            {
                // A null comparison target is treated as unequal instead of throwing.
                if (other == null)
                    return false;

                // Every field is compared, including JogStepSizeRev. Because of this, non-KCube
                // data whose reverse size was not mirrored from the forward size counts as
                // different from the defaults.
                return other.JogMode == JogMode &&
                       other.JogStepSizeFwd == JogStepSizeFwd &&
                       other.JogStepSizeRev == JogStepSizeRev &&
                       other.JogStepRate == JogStepRate &&
                       other.JogStepAcceleration == JogStepAcceleration;
            }
        }

        private bool _isKCube;
        private int _defaultAcceleration;

        /// <summary>
        /// Initializes a new instance of the <see cref="JogParameterSettings"/> class.
        /// </summary>
        internal JogParameterSettings(bool isKCube)
            : base(DeviceSettingsSectionIDs.InertialMotorJogSettings, DeviceSettingsUseType.UseEitherSettings, "JogSettings", ReadWriteOptions.All)
        {
            _isKCube = isKCube;
            // The default acceleration depends on the model: 10000 for KCube and 100000 otherwise.
            // Every channel default and every reset takes this value, so it must be set before
            // _defaults is built below.
            _defaultAcceleration = isKCube ? 10000 : 100000;

            _defaults = new InertiaMotorSettings { { Channels.Channel1, new KIM_JogParameters(_defaultAcceleration) }, { Channels.Channel2, new KIM_JogParameters(_defaultAcceleration) },
                { Channels.Channel3, new KIM_JogParameters(_defaultAcceleration) }, { Channels.Channel4, new KIM_JogParameters(_defaultAcceleration) } };
            // _data starts as a per-channel copy of the defaults, not as the same objects. If the
            // instances were shared, editing current values through GetData would also change the
            // defaults and break ResetSettings and Compare.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_JogParameters(item.Value));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JogParameterSettings"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        internal JogParameterSettings(JogParameterSettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorJogSettings, DeviceSettingsUseType.UseEitherSettings, "JogSettings", ReadWriteOptions.All)
        {
            _isKCube = source._isKCube;
            _defaultAcceleration = source._defaultAcceleration;

            // The defaults are rebuilt from the copied acceleration and are not taken from the
            // source. Only _data carries the source's current values, so the clone gets the same
            // model defaults without sharing instances with the source.
            _defaults = new InertiaMotorSettings { { Channels.Channel1, new KIM_JogParameters(_defaultAcceleration) }, { Channels.Channel2, new KIM_JogParameters(_defaultAcceleration) },
                { Channels.Channel3, new KIM_JogParameters(_defaultAcceleration) }, { Channels.Channel4, new KIM_JogParameters(_defaultAcceleration) } };
            // Each KIM_JogParameters is copied, so editing the clone's channels never changes the
            // source's channels, and the other way round.
            _data = source._data.ToDictionary(item => item.Key, item => new KIM_JogParameters(item.Value));
        }

        #region DeviceSettingsSection ABSTRACT OVERRIDES

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type is silently ignored, and the current data stays
            // unchanged.
            var derivedSource = source as JogParameterSettings;
            if (derivedSource != null)
            {
                // The model flag and acceleration are taken from the source along with the data.
                // This keeps the step-size layout used by log, read and write consistent with the
                // copied values. _defaults is left as built for the original model.
                _isKCube = derivedSource._isKCube;
                _defaultAcceleration = derivedSource._defaultAcceleration;

                // The loop relies on Channel1 to Channel4 being contiguous enum values and on both
                // dictionaries holding all four keys. A source without a key would throw
                // KeyNotFoundException here.
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel ++)
                    _data[channel] = new KIM_JogParameters(derivedSource._data[channel]);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new JogParameterSettings(this);
        }

        /// <summary>
        /// Gets the data from the setting section.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        /// <exception cref="System.IndexOutOfRangeException">Invalid channel</exception>
        public KIM_JogParameters GetData(Channels channel)
        {
            // An unknown channel value throws IndexOutOfRangeException instead of
            // KeyNotFoundException. The returned object is the live instance, so changes made to
            // it edit the current settings directly.
            if (_data.ContainsKey(channel))
                return _data[channel];

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Logs the channel device settings to a parameter dictionary.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if set to <c>true</c> [overload].</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is logged here.
            if (!overload)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                    LogSettings(logCollection, channel);
            }
        }

        /// <summary>
        /// Logs the channel device settings to a parameter dictionary.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="channel">The channel.</param>
        public void LogSettings(Dictionary<string, object> logCollection, Channels channel)
        {
            // AddOrReplace is used so that logging again overwrites earlier entries for the same
            // channel keys instead of adding duplicates.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogMode"), _data[channel].JogMode);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogStepRate"), _data[channel].JogStepRate);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogStepAcceleration"), _data[channel].JogStepAcceleration);
            if (_isKCube)
            {
                logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogStepSizeFwd"), _data[channel].JogStepSizeFwd);
                logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogStepSizeRev"), _data[channel].JogStepSizeRev);
            }
            else
            {
                // Non-KCube models log one "JogStepSize" key taken from the forward size, so any
                // value in JogStepSizeRev is not logged for those models.
                logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "JogStepSize"), _data[channel].JogStepSizeFwd);
            }

        }

        /// <summary>
        /// Reads the settings from XML.
        /// </summary>
        /// <param name="xmlElement">The XML element containing the data.</param>
        /// <param name="data">Parameter set from data structure</param>
        /// <param name="defaults">The default for the data structure</param>
        /// <param name="overrideSettings">If true then  data read overrides the data paramter value</param>
        /// <returns>true if read</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref InertiaMotorSettings data, InertiaMotorSettings defaults, bool overrideSettings)
        {
            // The final argument is false here, so a missing section is not created on read.
            // WriteSettings passes true instead.
            XmlElement serializableSettings = XmlUtilities.GetChildElement(xmlElement, Name, false);

            // When the section element is absent, data is left untouched and false is returned, so
            // the caller can tell whether anything was read.
            if (serializableSettings != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    // Each value falls back to the channel default when its element is missing. A
                    // present section therefore fully overwrites all four channels, and values
                    // absent from the file are reset to the defaults rather than kept.
                    data[channel].JogMode = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogMode"), defaults[channel].JogMode);
                    data[channel].JogStepRate = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepRate"), defaults[channel].JogStepRate);
                    data[channel].JogStepAcceleration = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepAcceleration"), defaults[channel].JogStepAcceleration);
                    if (_isKCube)
                    {
                        data[channel].JogStepSizeFwd = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSizeFwd"), defaults[channel].JogStepSizeFwd);
                        data[channel].JogStepSizeRev = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSizeRev"), defaults[channel].JogStepSizeRev);
                    }
                    else
                    {
                        data[channel].JogStepSizeFwd = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSize"), defaults[channel].JogStepSizeFwd);
                        // Non-KCube files carry a single "JogStepSize" per channel, so the reverse
                        // size is mirrored from the forward one. Without this, JogStepSizeRev
                        // would keep whatever value it held before the read, and Compare could
                        // then report a difference against the defaults that never appears in the
                        // file.
                        data[channel].JogStepSizeRev = data[channel].JogStepSizeFwd;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the settings to XML.
        /// </summary>
        /// <param name="xmlElement">The XML element to hold the data</param>
        /// <param name="data"> Parameter set from data structure</param>
        /// <param name="defaults">The defaults for the data</param>
        /// <param name="overrideSettings">If trhe then  data is written overrides the data paramter value</param>
        protected internal override void WriteSettings(XmlElement xmlElement, InertiaMotorSettings data, InertiaMotorSettings defaults, bool overrideSettings)
        {
            XmlElement serializableSettings = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (serializableSettings != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    // The default is passed with each value, together with the fixed argument 4.
                    // This lets the writer relate the value to the default, and Compare uses the
                    // same defaults.
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogMode"), data[channel].JogMode, defaults[channel].JogMode, 4);
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepRate"), data[channel].JogStepRate, defaults[channel].JogStepRate, 4);
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepAcceleration"), data[channel].JogStepAcceleration, defaults[channel].JogStepAcceleration, 4);
                    if (_isKCube)
                    {
                        WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSizeFwd"), data[channel].JogStepSizeFwd, defaults[channel].JogStepSizeFwd, 4);
                        WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSizeRev"), data[channel].JogStepSizeRev, defaults[channel].JogStepSizeRev, 4);
                    }
                    else
                    {
                        // Only the forward size is written for non-KCube models. On read it is
                        // copied into the reverse size, so a reverse size that differs from the
                        // forward one does not survive a write and read.
                        WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "JogStepSize"), data[channel].JogStepSizeFwd, defaults[channel].JogStepSizeFwd, 4);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the settings to defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Each channel gets a fresh copy of its default, so later edits through GetData never
            // change _defaults.
            for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                _data[channel] = new KIM_JogParameters(_defaults[channel]);
        }

        /// <summary>
        /// Determines whether the data parameter matches the supplied default parameter
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(InertiaMotorSettings data, InertiaMotorSettings defaults)
        {
            // Only keys present in data are checked, and each key must also exist in defaults or
            // the indexer throws. An empty data dictionary compares as equal to the defaults.
            return data.All(item => ((IEquatable<KIM_JogParameters>)item.Value).Equals(defaults[item.Key]));
        }

        #endregion // DeviceSettingsSection ABSTRACT OVERRIDES
    }

    /// <summary>
    /// Contains settings for Home Parameters.
    /// </summary>
    public class HomeSettings : StdDeviceSettings<InertiaHomeSettings>
    {
        /// <summary>
        /// The Inertia homing / travel directions
        /// </summary>
        public enum KIM_TravelDirection : Int16
        {
            /// <summary>
            /// Travel in the forward direction
            /// </summary>
            Forward = 0x01,
            /// <summary>
            /// Travel in the reverse direction
            /// </summary>
            Reverse = 0x02
        }

        /// <summary>
        /// Contains settings for Home Parameters for a specific channel
        /// </summary>
        public class KIM_HomeParameters : IEquatable<KIM_HomeParameters>
        {
            /// <summary>
            /// Gets/Sets the HOme Direction.
            /// </summary>
            public KIM_TravelDirection HomeDirection;
            /// <summary>
            /// Gets/Sets the HOme Limit Switch side to use during the homing sequence.
            /// </summary>
            public KIM_TravelDirection HomeLimitSwitch;
            /// <summary>
            /// Gets/Sets the HOme step rate.
            /// </summary>
            public Int32 HomeStepRate;
            /// <summary>
            /// Gets/Sets the Home offset.
            /// </summary>
            public Int32 HomeOffset;

            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_HomeParameters" /> class.
            /// </summary>
            public KIM_HomeParameters()
            {
                // Homing goes in the reverse direction and uses the reverse limit switch by
                // default.
                HomeDirection = KIM_TravelDirection.Reverse;
                HomeLimitSwitch = KIM_TravelDirection.Reverse;
                HomeStepRate = 200;
                HomeOffset = 1000;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="KIM_HomeParameters" /> class.
            /// </summary>
            /// <param name="source">The source.</param>
            public KIM_HomeParameters(KIM_HomeParameters source)
            {
                HomeDirection = source.HomeDirection;
                HomeLimitSwitch = source.HomeLimitSwitch;
                HomeStepRate = source.HomeStepRate;
                HomeOffset = source.HomeOffset;
            }

            /// <summary>
            /// This is an explicit interface implementation, so Compare casts before calling it.
            /// Otherwise object.Equals would compare references.
            /// </summary>
            bool IEquatable<KIM_HomeParameters>.Equals(KIM_HomeParameters other)
            {
                if (other == null)
                    return false;

                return other.HomeDirection == HomeDirection &&
                       other.HomeLimitSwitch == HomeLimitSwitch &&
                       other.HomeStepRate == HomeStepRate &&
                       other.HomeOffset == HomeOffset;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeSettings"/> class.
        /// </summary>
        internal HomeSettings()
            : base(DeviceSettingsSectionIDs.InertialMotorHomeSettings, DeviceSettingsUseType.UseEitherSettings, "HomeSettings", ReadWriteOptions.All)
        {
            _defaults = new InertiaHomeSettings { { Channels.Channel1, new KIM_HomeParameters() }, { Channels.Channel2, new KIM_HomeParameters() },
                { Channels.Channel3, new KIM_HomeParameters() }, { Channels.Channel4, new KIM_HomeParameters() } };
            // Current values start as separate copies of the defaults, so editing one never
            // changes the other.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_HomeParameters(item.Value));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeSettings"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        internal HomeSettings(HomeSettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorHomeSettings, DeviceSettingsUseType.UseEitherSettings, "HomeSettings", ReadWriteOptions.All)
        {
            // The defaults are rebuilt and not copied from the source. Home defaults do not depend
            // on the model, so they always match the source's defaults.
            _defaults = new InertiaHomeSettings { { Channels.Channel1, new KIM_HomeParameters() }, { Channels.Channel2, new KIM_HomeParameters() },
                { Channels.Channel3, new KIM_HomeParameters() }, { Channels.Channel4, new KIM_HomeParameters() } };
            // The current values are copied per channel, so the clone and the source never share
            // parameter instances.
            _data = source._data.ToDictionary(item => item.Key, item => new KIM_HomeParameters(item.Value));
        }

        #region DeviceSettingsSection ABSTRACT OVERRIDES

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of another section type leaves the data unchanged.
            var derivedSource = source as HomeSettings;
            if (derivedSource != null)
            {
                // The loop assumes contiguous Channel1 to Channel4 keys in both dictionaries. A
                // missing key throws.
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                    _data[channel] = new KIM_HomeParameters(derivedSource._data[channel]);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new HomeSettings(this);
        }

        /// <summary>
        /// Gets the data from the setting section.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        /// <exception cref="System.IndexOutOfRangeException">Invalid channel</exception>
        public KIM_HomeParameters GetData(Channels channel)
        {
            // An unknown channel throws IndexOutOfRangeException. The returned instance is live,
            // so edits through it change the current settings.
            if (_data.ContainsKey(channel))
                return _data[channel];

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Logs the channel device settings to a parameter dictionary.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if set to <c>true</c> [overload].</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is logged here.
            if (!overload)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                    LogSettings(logCollection, channel);
            }
        }

        /// <summary>
        /// Logs the channel device settings to a parameter dictionary.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="channel">The channel.</param>
        public void LogSettings(Dictionary<string, object> logCollection, Channels channel)
        {
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "HomeDirection"), _data[channel].HomeDirection);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "HomeLimitSwitch"), _data[channel].HomeLimitSwitch);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "HomeStepRate"), _data[channel].HomeStepRate);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "HomeOffset"), _data[channel].HomeOffset);
        }

        /// <summary>
        /// Reads the settings from XML.
        /// </summary>
        /// <param name="xmlElement">The XML element containing the data.</param>
        /// <param name="data">Parameter set from data structure</param>
        /// <param name="defaults">The default for the data structure</param>
        /// <param name="overrideSettings">If true then  data read overrides the data paramter value</param>
        /// <returns>true if read</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref InertiaHomeSettings data, InertiaHomeSettings defaults, bool overrideSettings)
        {
            XmlElement serializableSettings = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (serializableSettings != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    // As for jog settings, each value falls back to the channel default when its
                    // element is missing, so a present section rewrites all four channels.
                    data[channel].HomeDirection = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeDirection"), defaults[channel].HomeDirection);
                    data[channel].HomeLimitSwitch = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeLimitSwitch"), defaults[channel].HomeLimitSwitch);
                    data[channel].HomeStepRate = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeStepRate"), defaults[channel].HomeStepRate);
                    data[channel].HomeOffset = this.ReadValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeOffset"), defaults[channel].HomeOffset);
                }

                // Returns true once the section exists, even if none of its values were present.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings to XML.
        /// </summary>
        /// <param name="xmlElement">The XML element to hold the data</param>
        /// <param name="data"> Parameter set from data structure</param>
        /// <param name="defaults">The defaults for the data</param>
        /// <param name="overrideSettings">If trhe then  data is written overrides the data paramter value</param>
        protected internal override void WriteSettings(XmlElement xmlElement, InertiaHomeSettings data, InertiaHomeSettings defaults, bool overrideSettings)
        {
            // The section element is created when it is missing, so writing always produces one,
            // unlike the read path.
            XmlElement serializableSettings = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (serializableSettings != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeDirection"), data[channel].HomeDirection, defaults[channel].HomeDirection, 4);
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeLimitSwitch"), data[channel].HomeLimitSwitch, defaults[channel].HomeLimitSwitch, 4);
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeStepRate"), data[channel].HomeStepRate, defaults[channel].HomeStepRate, 4);
                    WriteValue(serializableSettings, InertiaMotor.MakeChannelName(channel, "HomeOffset"), data[channel].HomeOffset, defaults[channel].HomeOffset, 4);
                }
            }
        }

        /// <summary>
        /// Resets the settings to defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Each channel gets a fresh copy of its default, so _defaults stays unchanged.
            for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                _data[channel] = new KIM_HomeParameters(_defaults[channel]);
        }

        /// <summary>
        /// Determines whether the data parameter matches the supplied default parameter
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(InertiaHomeSettings data, InertiaHomeSettings defaults)
        {
            // Only keys in data are checked. Each one must exist in defaults, and an empty data
            // dictionary returns true.
            return data.All(item => ((IEquatable<KIM_HomeParameters>)item.Value).Equals(defaults[item.Key]));
        }

        #endregion // DeviceSettingsSection ABSTRACT OVERRIDES
    }
}
