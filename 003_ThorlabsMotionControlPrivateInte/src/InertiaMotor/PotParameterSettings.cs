/*
 * Stores one maximum step rate per channel for the four channels of an inertia motor controller as
 * a device settings section. It uses the same scheme as the button section: a defaults dictionary
 * and a data dictionary, each keyed by channel, with entries copied through the copy constructor
 * whenever they move between the two. ReadSettings fills the data from the child element named by
 * Name, falling back to each channel's default. WriteSettings emits the values with their
 * defaults, and Compare reports whether every channel still matches its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    public class PotParameterSettings : StdDeviceSettings<Dictionary<Channels, PotParameterSettings.TIM_PotParameters>>
    {
        /// <summary>
        /// Equals is an explicit interface implementation, so only a call through IEquatable
        /// compares MaxStepRate.
        /// </summary>
        public class TIM_PotParameters : IEquatable<TIM_PotParameters>
        {
            public int MaxStepRate;

            /// <summary>
            /// The default rate for every channel is 1000.
            /// </summary>
            public TIM_PotParameters()
            {
                MaxStepRate = 1000;
            }

            public TIM_PotParameters(TIM_PotParameters source)
            {
                MaxStepRate = source.MaxStepRate;
            }

            bool IEquatable<TIM_PotParameters>.Equals(TIM_PotParameters other)
            {
                if (other == null)
                {
                    return false;
                }

                return other.MaxStepRate == MaxStepRate;
            }
        }


        internal PotParameterSettings() :
            base(DeviceSettingsSectionIDs.InertialMotorPotSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PotSettings", ReadWriteOptions.All)
        {
            // The defaults hold all four channels, Channel1 to Channel4, which every loop in this
            // class indexes.
            _defaults = new Dictionary<Channels, TIM_PotParameters>
            {
                { Channels.Channel1, new TIM_PotParameters() },
                { Channels.Channel2, new TIM_PotParameters() },
                { Channels.Channel3, new TIM_PotParameters() },
                { Channels.Channel4, new TIM_PotParameters() }
            };

            // The data begins as separate copies of the defaults, so the two dictionaries share no
            // instances.
            _data = _defaults.ToDictionary(item => item.Key, item => new TIM_PotParameters(item.Value));
        }


        internal PotParameterSettings(PotParameterSettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorPotSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PotSettings", ReadWriteOptions.All)
        {
            // The defaults are rebuilt fresh instead of being copied from the source section.
            _defaults = new Dictionary<Channels, TIM_PotParameters>
            {
                { Channels.Channel1, new TIM_PotParameters() },
                { Channels.Channel2, new TIM_PotParameters() },
                { Channels.Channel3, new TIM_PotParameters() },
                { Channels.Channel4, new TIM_PotParameters() }
            };

            // The data is duplicated from the source per entry, so the clone and the source can
            // change independently.
            _data = source._data.ToDictionary(item => item.Key, item => new TIM_PotParameters(item.Value));
        }


        /// <summary>
        /// Does nothing when the source is not a PotParameterSettings. Otherwise it copies each
        /// channel in turn, which requires the source to hold every key from Channel1 to Channel4.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PotParameterSettings sourceTyped = source as PotParameterSettings;

            if (sourceTyped != null)
            {
                for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
                {
                    _data[channel] = new TIM_PotParameters(sourceTyped._data[channel]);
                }
            }
        }


        internal override DeviceSettingsSectionBase Clone()
        {
            return new PotParameterSettings(this);
        }


        /// <summary>
        /// Hands back the stored object itself, so assigning MaxStepRate on the result alters this
        /// section. A channel that is not present raises IndexOutOfRangeException.
        /// </summary>
        public TIM_PotParameters GetData(Channels channel)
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
        /// Logs all four channels only when overload is false.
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

        public void LogSettings(Dictionary<string, object> logCollection, Channels channel)
        {
            // One entry per channel, named through InertiaMotor.MakeChannelName.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "MaxPotStepRate"), _data[channel].MaxStepRate);
        }

        /// <summary>
        /// Returns false without touching the data when the section's child element is absent.
        /// Otherwise each channel's existing object is updated in place, with its default as the
        /// fallback for the read.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<Channels, TIM_PotParameters> data, Dictionary<Channels, TIM_PotParameters> defaults, bool overrideSettings)
        {
            XmlElement pSettingsNode = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (pSettingsNode != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; c++)
                {
                    data[c].MaxStepRate = ReadValue(pSettingsNode, InertiaMotor.MakeChannelName(c, "MaxPotStepRate"), defaults[c].MaxStepRate);
                }


                return true;
            }

            return false;
        }


        /// <summary>
        /// Writes each channel's rate together with its default.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<Channels, TIM_PotParameters> data, Dictionary<Channels, TIM_PotParameters> defaults, bool overrideSettings)
        {
            const int floatPrecision = 4;   // 4 decimal places is sufficient

            XmlElement pSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (pSettingsElement != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; c++)
                {
                    WriteValue(pSettingsElement, InertiaMotor.MakeChannelName(c, "MaxPotStepRate"), data[c].MaxStepRate, defaults[c].MaxStepRate, floatPrecision);
                }
            }
        }


        /// <summary>
        /// Each channel gets a new copy of its default, keeping the defaults unchanged by later
        /// edits.
        /// </summary>
        protected internal override void ResetSettings()
        {
            for (Channels channel = Channels.Channel1; channel <= Channels.Channel4; channel++)
            {
                _data[channel] = new TIM_PotParameters(_defaults[channel]);
            }
        }


        /// <summary>
        /// For example, with Channel3 at 1200 and its default at 1000, All returns false. With all
        /// four channels at 1000 it returns true.
        /// </summary>
        protected internal override bool Compare(Dictionary<Channels, TIM_PotParameters> data, Dictionary<Channels, TIM_PotParameters> defaults)
        {
            return data.All(item => ((IEquatable<TIM_PotParameters>)item.Value).Equals(defaults[item.Key]));
        }
    }
}
