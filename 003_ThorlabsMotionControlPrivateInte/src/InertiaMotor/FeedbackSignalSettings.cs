/*
 * Keeps the feedback signal setup for four channels as one settings section. Each channel has a
 * signal mode (disabled, limit switch or encoder) and an encoder constant, and every channel
 * defaults to disabled with constant 0, with nothing depending on the device kind. Current values
 * in _data and defaults in _defaults are separate dictionaries of separate objects. The
 * constructors, Copy and ResetSettings allocate new objects so that no two dictionaries hold the
 * same one. Reading, writing, logging and comparison walk Channel1 to Channel4 and name each value
 * per channel through InertiaMotor.MakeChannelName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    /// <summary>
    /// The data type is a channel-keyed dictionary of mutable parameter objects.
    /// </summary>
    public class FeedbackSignalSettings : StdDeviceSettings<Dictionary<Channels, FeedbackSignalSettings.KIM_FeedbackSigParams>>
    {
        /// <summary>
        /// Backed by short, so each mode is a 16-bit value of 0, 1 or 2.
        /// </summary>
        public enum KIM_FBSignalMode : short
        {
            FB_Disabled   = 0,        /// <summary> LimitSwitch and Encoder are disabled </summary>
            FB_LimitSwitch = 1,       /// <summary> Limit switches are enabled </summary>
            FB_Encoder    = 2         /// <summary> Encoder is enabled </summary>
        }

        /// <summary>
        /// A reference type with public mutable fields; copies in this file go through the copy
        /// constructor so that no object is shared.
        /// </summary>
        public class KIM_FeedbackSigParams : IEquatable<KIM_FeedbackSigParams>
        {
            public KIM_FBSignalMode FeedbackSignalMode;
            public int EncoderConst;   //default = 0

            /// <summary>
            /// This is the default for every channel: feedback disabled and encoder constant 0.
            /// </summary>
            public KIM_FeedbackSigParams()
            {
                FeedbackSignalMode = KIM_FBSignalMode.FB_Disabled;
                EncoderConst = 0;
            }

            /// <summary>
            /// Copies both fields; a null source throws NullReferenceException.
            /// </summary>
            public KIM_FeedbackSigParams(KIM_FeedbackSigParams source)
            {
                FeedbackSignalMode = source.FeedbackSignalMode;
                EncoderConst = source.EncoderConst;
            }

            /// <summary>
            /// Equals is implemented explicitly, so it is reached only through the interface. A
            /// null other gives false; otherwise mode and constant must both match.
            /// </summary>
            bool IEquatable<KIM_FeedbackSigParams>.Equals(KIM_FeedbackSigParams other)
            {
                if (other == null) return false;

                return (other.FeedbackSignalMode == FeedbackSignalMode && other.EncoderConst == EncoderConst);
            }

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal FeedbackSignalSettings() :
            base(DeviceSettingsSectionIDs.InertialMotorFBSigSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "FeedbackSignalSettings", ReadWriteOptions.All)
        {
            // All four channels get identical defaults.
            _defaults = new Dictionary<Channels, KIM_FeedbackSigParams>
            {
                { Channels.Channel1, new KIM_FeedbackSigParams() },
                { Channels.Channel2, new KIM_FeedbackSigParams() },
                { Channels.Channel3, new KIM_FeedbackSigParams() },
                { Channels.Channel4, new KIM_FeedbackSigParams() }
            };

            // Each default is copied into a new object, so edits to _data leave _defaults as the
            // reference for ResetSettings and Compare.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_FeedbackSigParams(item.Value));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        internal FeedbackSignalSettings(FeedbackSignalSettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorFBSigSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "FeedbackSignalSettings", ReadWriteOptions.All)
        {
            // Defaults are rebuilt rather than taken from the source; because they take no
            // device-dependent values, they come out the same.
            _defaults = new Dictionary<Channels, KIM_FeedbackSigParams>
            {
                { Channels.Channel1, new KIM_FeedbackSigParams() },
                { Channels.Channel2, new KIM_FeedbackSigParams() },
                { Channels.Channel3, new KIM_FeedbackSigParams() },
                { Channels.Channel4, new KIM_FeedbackSigParams() }
            };

            // Current values are deep copied, so the clone and the source change independently.
            _data = source._data.ToDictionary(item => item.Key, item => new KIM_FeedbackSigParams(item.Value));
        }
        
        /// <summary>
        /// Copies the settings of the source section into this section.
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type leaves this section unchanged.
            FeedbackSignalSettings fbsSource = source as FeedbackSignalSettings;
            if (fbsSource != null)
            {
                // Walks the enum values from Channel1 through Channel4 inclusive; a source missing
                // any of them throws KeyNotFoundException.
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    _data[c] = new KIM_FeedbackSigParams(fbsSource._data[c]);
                }
            }
        }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new FeedbackSignalSettings(this);
        }

        /// <summary>
        /// Get a feedback signal data set
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public KIM_FeedbackSigParams GetData(Channels channel)
        {
            // Returns the live object, so changes made through it alter this section directly. An
            // unknown channel throws IndexOutOfRangeException.
            if(_data.ContainsKey(channel))
                return _data[channel];

            throw new IndexOutOfRangeException();
        }


        /// <summary>
        /// Gets a dictionary containing all parameter settings and values.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"></param>
        public override void LogSettings(Dictionary<string, Object> logCollection, bool overload)
        {
            // Nothing is added to the collection when overload is true.
            if (overload == false)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    LogSettings(logCollection, c);
                }
            }

        }
        /// <summary>
        /// Gets a dictionary containing all parameter settings and values.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="channel"></param>
        public void LogSettings(Dictionary<string, Object> logCollection, Channels channel)
        {
            // The mode goes into the collection as the enum value itself, not as its number.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "FeedbackSignalMode"), _data[channel].FeedbackSignalMode);
            // The log key is EncoderConst, while the XML name used by ReadSettings and
            // WriteSettings is EncoderConstant.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "EncoderConst"), _data[channel].EncoderConst);
        }

        /// <summary>
        /// Reads device settings from XML data.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<Channels, KIM_FeedbackSigParams> data, Dictionary<Channels, KIM_FeedbackSigParams> defaults, bool overrideSettings)
        {
            // When no child element called Name is found, data is left untouched and false is
            // returned.
            XmlElement dataElement = xmlElement.GetChildElement(Name, false);
            if (dataElement != null)
            { // FeedbackSignalSettings element exists.
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    // Fields are set on the existing objects in data, each with its channel
                    // default passed to ReadValue as the fallback.
                    data[c].FeedbackSignalMode = ReadValue<KIM_FBSignalMode>(dataElement, InertiaMotor.MakeChannelName(c, "FeedbackSignalMode"), defaults[c].FeedbackSignalMode);
                    // Reads EncoderConstant, the same name WriteSettings uses, so a saved value
                    // reads back into the same field.
                    data[c].EncoderConst = ReadValue(dataElement, InertiaMotor.MakeChannelName(c, "EncoderConstant"), defaults[c].EncoderConst);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes device settings to XML data.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<Channels, KIM_FeedbackSigParams> data, Dictionary<Channels, KIM_FeedbackSigParams> defaults, bool overrideSettings)
        {
            XmlElement dataElement = xmlElement.GetChildElement(Name, true);
            if (dataElement != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    // Each value is written with its channel default alongside, under the same
                    // names that ReadSettings reads back.
                    WriteValue(dataElement, InertiaMotor.MakeChannelName(c, "FeedbackSignalMode"), data[c].FeedbackSignalMode, defaults[c].FeedbackSignalMode, 4);
                    WriteValue(dataElement, InertiaMotor.MakeChannelName(c, "EncoderConstant"), data[c].EncoderConst, defaults[c].EncoderConst, 4);
                }
            }

        }

        /// <summary>
        /// Resets the settings.
        /// </summary>
        protected internal override void ResetSettings()
        {
            for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
            {
                // Each channel gets a fresh copy of its default, so later edits to _data cannot
                // alter _defaults.
                _data[c] = new KIM_FeedbackSigParams(_defaults[c]);
            }
        }

        /// <summary>
        /// Compares this object to the source object.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(Dictionary<Channels, KIM_FeedbackSigParams> data, Dictionary<Channels, KIM_FeedbackSigParams> defaults)
        {
            // The cast is needed because Equals is implemented explicitly; without it the call
            // would bind to object.Equals and compare references. The result is true only when
            // every channel in data matches defaults, and a key missing from defaults throws
            // KeyNotFoundException.
            return data.All(item => ((IEquatable<KIM_FeedbackSigParams>)item.Value).Equals(defaults[item.Key]));
        }
    }

}
