/*
 * Holds the front-panel button settings for the four channels of an inertia motor controller as
 * one device settings section. Each channel has a mode and two preset positions. Defaults and live
 * data are kept in two separate dictionaries keyed by channel. Whenever an entry moves between
 * dictionaries it is copied with the copy constructor, so editing one never changes the other.
 * ReadSettings and WriteSettings move the values between an XML child element and the data,
 * Compare tests the data against the defaults, and ResetSettings, Copy and Clone restore or
 * duplicate the data.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    public class ButtonParameterSettings : StdDeviceSettings<Dictionary<Channels, ButtonParameterSettings.TIM_ButtonParameters>>
    {
        /// <summary>
        /// Backed by short, so Jog is stored as 1 and Position as 2.
        /// </summary>
        public enum TIM_ButtonsMode : short
        {
            Jog = 1,
            Position = 2
        };

        /// <summary>
        /// Equality is implemented only explicitly through IEquatable, so a caller must cast to the
        /// interface to get the field-by-field test, as Compare does.
        /// </summary>
        public class TIM_ButtonParameters : IEquatable<TIM_ButtonParameters>
        {
            public TIM_ButtonsMode  ButtonMode;	        // Button mode (jog or position mode)
            public int              Position1;	        // Preset position 1 - jogstep or absolute position
            public int              Position2;	        // Preset position 2 - jogstep or absolute position

            /// <summary>
            /// Every channel default comes from this constructor: Position mode with both presets
            /// at 500.
            /// </summary>
            public TIM_ButtonParameters()
            {
                ButtonMode = TIM_ButtonsMode.Position;
                Position1 = 500;
                Position2 = 500;
            }

            /// <summary>
            /// All three fields are value types, so the new instance shares nothing with the
            /// source.
            /// </summary>
            public TIM_ButtonParameters(TIM_ButtonParameters source)
            {
                ButtonMode = source.ButtonMode;
                Position1 = source.Position1;
                Position2 = source.Position2;
            }

            bool IEquatable<TIM_ButtonParameters>.Equals(TIM_ButtonParameters other)
            {
                if (other == null)
                {
                    return false;
                }

                return ((other.ButtonMode == ButtonMode) &&
                        (other.Position1 == Position1) &&
                        (other.Position2 == Position2));
            }
        }


        internal ButtonParameterSettings() :
            base(DeviceSettingsSectionIDs.InertialMotorButtonSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "ButtonParameterSettings", ReadWriteOptions.All)
        {
            // One entry for each of the four channels; the loops in the other methods expect
            // exactly these keys.
            _defaults = new Dictionary<Channels, TIM_ButtonParameters>
            {
                { Channels.Channel1, new TIM_ButtonParameters() },
                { Channels.Channel2, new TIM_ButtonParameters() },
                { Channels.Channel3, new TIM_ButtonParameters() },
                { Channels.Channel4, new TIM_ButtonParameters() }
            };

            // Data starts as per-entry copies of the defaults, so editing a channel's data leaves
            // its default unchanged.
            _data = _defaults.ToDictionary(item => item.Key, item => new TIM_ButtonParameters(item.Value));
        }


        internal ButtonParameterSettings(ButtonParameterSettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorButtonSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "ButtonParameterSettings", ReadWriteOptions.All)
        {
            // The defaults are rebuilt from scratch here rather than taken from the source.
            _defaults = new Dictionary<Channels, TIM_ButtonParameters>
            {
                { Channels.Channel1, new TIM_ButtonParameters() },
                { Channels.Channel2, new TIM_ButtonParameters() },
                { Channels.Channel3, new TIM_ButtonParameters() },
                { Channels.Channel4, new TIM_ButtonParameters() }
            };

            // Only the data is cloned from the source, entry by entry.
            _data = source._data.ToDictionary(item => item.Key, item => new TIM_ButtonParameters(item.Value));
        }


        /// <summary>
        /// A source of any other type is ignored without error. Otherwise each channel from
        /// Channel1 to Channel4 is replaced by a copy, and a source missing any of these keys
        /// throws KeyNotFoundException.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ButtonParameterSettings sourceTyped = source as ButtonParameterSettings;

            if (sourceTyped != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    _data[channel] = new TIM_ButtonParameters(sourceTyped._data[channel]);
                }
            }
        }


        internal override DeviceSettingsSectionBase Clone()
        {
            return new ButtonParameterSettings(this);
        }


        /// <summary>
        /// Returns the live instance rather than a copy, so a caller's edits change this section
        /// directly. A channel that is not present throws IndexOutOfRangeException.
        /// </summary>
        public TIM_ButtonParameters GetData(Channels channel)
        {
            if (_data.ContainsKey(channel))
            {
                return _data[channel];
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// When overload is true nothing is logged; otherwise every channel is logged in turn.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    LogSettings(logCollection, channel);
                }
            }
        }

        /// <summary>
        /// Adds three entries per channel. AddOrReplace lets repeated logging into the same
        /// collection overwrite earlier values.
        /// </summary>
        public void LogSettings(Dictionary<string, object> logCollection, Channels channel)
        {
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "ButtonMode"), _data[channel].ButtonMode);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "ButtonPosition1"), _data[channel].Position1);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "ButtonPosition2"), _data[channel].Position2);
        }

        /// <summary>
        /// If the child element named by Name is not found, the method returns false and leaves the
        /// data untouched. Otherwise it writes into the existing objects in data in place, passing
        /// each channel's default as the fallback value.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<Channels, TIM_ButtonParameters> data, Dictionary<Channels, TIM_ButtonParameters> defaults, bool overrideSettings)
        {
            XmlElement pSettingsNode = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (pSettingsNode != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; c++)
                {
                    data[c].ButtonMode = ReadValue(pSettingsNode, InertiaMotor.MakeChannelName(c, "ButtonMode"), defaults[c].ButtonMode);
                    data[c].Position1 = ReadValue(pSettingsNode, InertiaMotor.MakeChannelName(c, "ButtonPosition1"), defaults[c].Position1);
                    data[c].Position2 = ReadValue(pSettingsNode, InertiaMotor.MakeChannelName(c, "ButtonPosition2"), defaults[c].Position2);
                }


                return true;
            }

            return false;
        }


        /// <summary>
        /// Each value is written alongside its matching default from the same channel.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<Channels, TIM_ButtonParameters> data, Dictionary<Channels, TIM_ButtonParameters> defaults, bool overrideSettings)
        {
            const int floatPrecision = 4;   // 4 decimal places is sufficient

            XmlElement pSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (pSettingsElement != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; c++)
                {
                    WriteValue(pSettingsElement, InertiaMotor.MakeChannelName(c, "ButtonMode"), data[c].ButtonMode, defaults[c].ButtonMode, floatPrecision);
                    WriteValue(pSettingsElement, InertiaMotor.MakeChannelName(c, "ButtonPosition1"), data[c].Position1, defaults[c].Position1, floatPrecision);
                    WriteValue(pSettingsElement, InertiaMotor.MakeChannelName(c, "ButtonPosition2"), data[c].Position2, defaults[c].Position2, floatPrecision);
                }
            }
        }


        /// <summary>
        /// Fresh copies are used so that later edits to the data cannot reach the defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
            {
                _data[channel] = new TIM_ButtonParameters(_defaults[channel]);
            }
        }


        /// <summary>
        /// True only if every channel equals its default. For example, if Channel2 Position1 is 600
        /// while its default is 500, All stops at Channel2 and returns false. A data key absent
        /// from defaults throws.
        /// </summary>
        protected internal override bool Compare(Dictionary<Channels, TIM_ButtonParameters> data, Dictionary<Channels, TIM_ButtonParameters> defaults)
        {
            return data.All(item => ((IEquatable<TIM_ButtonParameters>)item.Value).Equals(defaults[item.Key]));
        }
    }
}
