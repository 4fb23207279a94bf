/*
 * Keeps the drive output settings for four channels as one settings section. Each channel has a
 * maximum voltage, a step rate and a step acceleration, and the acceleration default is 10000 on a
 * K-Cube and 100000 on any other device. Current values live in _data and defaults in _defaults,
 * two dictionaries whose entries are separate objects. The constructors, Copy and ResetSettings
 * all allocate fresh parameter objects, so one section's edits never reach another section or the
 * defaults. XML reading and writing, logging and comparison all walk Channel1 to Channel4 and name
 * each value per channel through InertiaMotor.MakeChannelName.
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
    /// The section's data type is a dictionary keyed by channel, so the base class's _data and
    /// _defaults each hold one mutable parameter object per channel.
    /// </summary>
    public class DriveParameterSettings : StdDeviceSettings<Dictionary<Channels, DriveParameterSettings.KIM_DriveOPParameters>>
    {
        #region Inner Classes
        /// <summary>
        /// This is a mutable reference type, so assigning it shares the object; that is why every
        /// copy in this file goes through the copy constructor.
        /// </summary>
        public class KIM_DriveOPParameters : IEquatable<KIM_DriveOPParameters>
        {
            public short MaxVoltage;
            public int StepRate;
            public int StepAcceleration;

            /// <summary>
            /// Only the acceleration varies with the device. For example, new
            /// KIM_DriveOPParameters(10000) gives MaxVoltage 120, StepRate 500 and StepAcceleration
            /// 10000.
            /// </summary>
            public KIM_DriveOPParameters(int defaultAcceleration)
            {
                MaxVoltage = 120;
                StepRate = 500;               // in steps/s
                StepAcceleration = defaultAcceleration; // in steps/s/s , default value for legacy devices. K Cubes overload these default parameters
            }

            /// <summary>
            /// Copies all three fields; a null source throws NullReferenceException.
            /// </summary>
            public KIM_DriveOPParameters(KIM_DriveOPParameters source)
            {
                MaxVoltage = source.MaxVoltage;
                StepRate = source.StepRate;               // in steps/s
                StepAcceleration = source.StepAcceleration; // in steps/s/s
            }

            /// <summary>
            /// Equals is implemented explicitly, so it is reached only through the IEquatable
            /// interface. A null other gives false; otherwise all three fields must match.
            /// </summary>
            bool IEquatable<KIM_DriveOPParameters>.Equals(KIM_DriveOPParameters other)
            {
                if (other == null)
                    return false;

                return (other.MaxVoltage == MaxVoltage && other.StepRate == StepRate && other.StepAcceleration == StepAcceleration);
            }
        }
        #endregion Inner Classes
        
        #region Fields
        /// <summary>
        /// Kept with the section so that the copy constructor and Copy carry the device kind along.
        /// </summary>
        private bool _isKCube;
        /// <summary>
        /// The acceleration used to build each channel's defaults. The copy constructor rebuilds
        /// _defaults from this value rather than copying the source's dictionary.
        /// </summary>
        private int _defaultAcceleration;
        #endregion Fields

        /// <summary>
        /// Constructor.
        /// </summary>
        internal DriveParameterSettings(bool isKCube) :
            base(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DriveOPSettings", ReadWriteOptions.All)
        {
            _isKCube = isKCube;
            // A K-Cube gets 10000 and any other device 100000, so on a K-Cube every channel
            // defaults to 120 V, 500 steps/s and 10000 steps/s/s.
            _defaultAcceleration = isKCube ? 10000 : 100000;
            _defaults = new Dictionary<Channels, KIM_DriveOPParameters>
            {
                { Channels.Channel1, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel2, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel3, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel4, new KIM_DriveOPParameters(_defaultAcceleration) }
            };

            // Copies each default into a new object, so editing _data leaves _defaults intact as
            // the reference for ResetSettings and Compare.
            _data = _defaults.ToDictionary(item => item.Key, item => new KIM_DriveOPParameters(item.Value));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        internal DriveParameterSettings(DriveParameterSettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DriveOPSettings", ReadWriteOptions.All)
        {
            _isKCube = source._isKCube;
            _defaultAcceleration = source._defaultAcceleration;
            _defaults = new Dictionary<Channels, KIM_DriveOPParameters>
            {
                { Channels.Channel1, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel2, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel3, new KIM_DriveOPParameters(_defaultAcceleration) },
                { Channels.Channel4, new KIM_DriveOPParameters(_defaultAcceleration) }
            };

            // Current values are deep copied from the source, so the clone and the source can
            // change independently.
            _data = source._data.ToDictionary(item => item.Key, item => new KIM_DriveOPParameters(item.Value));
        }

        /// <summary>
        /// Copies the settings of the source section into this section.
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type is ignored and leaves this section unchanged.
            DriveParameterSettings fbsSource = source as DriveParameterSettings;
            if (fbsSource != null)
            {
                _isKCube = fbsSource._isKCube;
                _defaultAcceleration = fbsSource._defaultAcceleration;

                // Steps through the enum's underlying values from Channel1 to Channel4 inclusive.
                // Reading fbsSource._data[c] throws KeyNotFoundException if the source lacks any
                // of them.
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    _data[c] = new KIM_DriveOPParameters(fbsSource._data[c]);
                }
            }
        }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DriveParameterSettings(this);
        }

        /// <summary>
        /// Get a drive parameter data set
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public KIM_DriveOPParameters GetData(Channels channel)
        {
            // Returns the live object, so changes made through it alter this section's data
            // directly. An unknown channel throws IndexOutOfRangeException.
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
            // When overload is true, this section adds nothing to the collection.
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
            // Keys combine the channel and the field name, so the four channels' entries stay
            // distinct within one collection.
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "MaxVoltage"), _data[channel].MaxVoltage);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "StepRate"), _data[channel].StepRate);
            logCollection.AddOrReplace(InertiaMotor.MakeChannelName(channel, "StepAcceleration"), _data[channel].StepAcceleration);
        }

        /// <summary>
        /// Reads device settings from XML data.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<Channels, KIM_DriveOPParameters> data, Dictionary<Channels, KIM_DriveOPParameters> defaults, bool overrideSettings)
        {
            // When no child element called Name is found, data is left untouched and false is
            // returned.
            XmlElement dataElement = xmlElement.GetChildElement(Name, false);
            if (dataElement != null)
            { // DriveOPSettings element exists.
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    // Values are written into the existing objects held by data. For each field,
                    // the matching entry from defaults is passed to ReadValue as its default
                    // argument.
                    data[c].MaxVoltage = ReadValue(dataElement, InertiaMotor.MakeChannelName(c, "MaxVoltage"), defaults[c].MaxVoltage);
                    data[c].StepRate = ReadValue(dataElement, InertiaMotor.MakeChannelName(c, "StepRate"), defaults[c].StepRate);
                    data[c].StepAcceleration = ReadValue(dataElement, InertiaMotor.MakeChannelName(c, "StepAcceleration"), defaults[c].StepAcceleration);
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
        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<Channels, KIM_DriveOPParameters> data, Dictionary<Channels, KIM_DriveOPParameters> defaults, bool overrideSettings)
        {
            XmlElement dataElement = xmlElement.GetChildElement(Name, true);
            if (dataElement != null)
            {
                for (Channels c = Channels.Channel1; c <= Channels.Channel4; ++c)
                {
                    // Each value is written with its channel default alongside, under the same
                    // names that ReadSettings reads back.
                    WriteValue(dataElement, InertiaMotor.MakeChannelName(c, "MaxVoltage"), data[c].MaxVoltage, defaults[c].MaxVoltage, 4);
                    WriteValue(dataElement, InertiaMotor.MakeChannelName(c, "StepRate"), data[c].StepRate, defaults[c].StepRate, 4);
                    WriteValue(dataElement, InertiaMotor.MakeChannelName(c, "StepAcceleration"), data[c].StepAcceleration, defaults[c].StepAcceleration, 4);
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
                _data[c] = new KIM_DriveOPParameters(_defaults[c]);
            }
        }

        /// <summary>
        /// Compares this object to the source object.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(Dictionary<Channels, KIM_DriveOPParameters> data, Dictionary<Channels, KIM_DriveOPParameters> defaults)
        {
            // The cast is needed because Equals is implemented explicitly; without it the call
            // would bind to object.Equals, which compares references and is false for distinct
            // objects. The result is true only when every channel in data matches its entry in
            // defaults, and a key missing from defaults throws KeyNotFoundException.
            return data.All(item => ((IEquatable<KIM_DriveOPParameters>)item.Value).Equals(defaults[item.Key]));
        }
    }
}
