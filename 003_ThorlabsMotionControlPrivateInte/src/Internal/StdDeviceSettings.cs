/*
 * Implements the section read and write cycle for settings held as a working value and a defaults
 * value of type T, and leaves the format-specific reading, writing, resetting and comparing to
 * subclasses. The four entry points each check their flag in ReadWriteOptions and log exceptions
 * rather than throw them. Main settings are compared with the section's own defaults, while
 * override settings are compared with another section's current data. In both cases the element is
 * deleted when nothing differs.
 */
using System;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public abstract class StdDeviceSettings<T> : DeviceSettingsSectionBase
    {
        /// <summary>
        /// These are bit flags, so options combine: All is 15, MainSettingsOnly is 3 and
        /// Overrideonly is 12.
        /// </summary>
        [Flags]
        public enum ReadWriteOptions
        {
            None = 0,
            ReadSettings = 1,
            WriteSettings = 2,
            ReadOverrideSettings = 4,
            WriteOverrideSettings = 8,

            All = ReadSettings | WriteSettings | ReadOverrideSettings | WriteOverrideSettings,
            MainSettingsOnly = ReadSettings | WriteSettings,
            Overrideonly = ReadOverrideSettings | WriteOverrideSettings,
        }

        private ReadWriteOptions _readWriteOptions = StdDeviceSettings<T>.ReadWriteOptions.All;

        internal StdDeviceSettings(DeviceSettingsSectionIDs id, DeviceSettingsSectionBase.DeviceSettingsUseType useType, string name, ReadWriteOptions readWriteOptions = StdDeviceSettings<T>.ReadWriteOptions.All) : base(id, useType, name)
        {
            _readWriteOptions = readWriteOptions;
        }

        /// <summary>
        /// _data holds the working values and _defaults the reference values that writes compare
        /// against. Neither is set here, so subclasses must initialise them.
        /// </summary>
        protected T _data;
        protected T _defaults;

        protected internal abstract bool ReadSettings(XmlElement xmlElement, ref T data, T defaults, bool overrideSettings);
        protected internal abstract void WriteSettings(XmlElement xmlElement, T data, T defaults, bool overrideSettings);
        protected internal abstract void ResetSettings();
        protected internal abstract bool Compare(T data, T defaults);

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                if (!_readWriteOptions.HasFlag(ReadWriteOptions.ReadSettings))
                {
                    return;
                }
                // A false result from the subclass, such as for a missing section element, resets
                // the data to defaults rather than keeping earlier values.
                if (!ReadSettings(xmlElement, ref _data, _defaults, false))
                {
                    ResetSettings();
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadDeviceSettings, "ReadSettings failed: " + Name, ex);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                if (!_readWriteOptions.HasFlag(ReadWriteOptions.WriteSettings))
                {
                    return;
                }
                // Sections that take values only from the device are removed from the file,
                // whatever their data.
                if (UseType == DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings)
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                    return;
                }
                // Data equal to the defaults is deleted rather than written, which keeps only
                // differing sections in the file.
                if (!Compare(_data, _defaults))
                {
                    WriteSettings(xmlElement, _data, _defaults, false);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadDeviceSettings, "WriteSettings failed: " + Name, ex);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                if (!_readWriteOptions.HasFlag(ReadWriteOptions.ReadOverrideSettings))
                {
                    return;
                }
                // The current data serves as its own defaults, so values missing from the override
                // keep what the main read produced. The result is ignored and nothing is reset.
                ReadSettings(xmlElement, ref _data, _data, true);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadChannelSettings, "ReadOverrideSettings failed: " + Name, ex);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                if (!_readWriteOptions.HasFlag(ReadWriteOptions.WriteOverrideSettings))
                {
                    return;
                }
                // The cast throws if the other section has a different type; the catch below logs
                // that.
                StdDeviceSettings<T> src = (StdDeviceSettings<T>)defaultSettings;

                if (!Compare(_data, src._data))
                {
                    WriteSettings(xmlElement, _data, src._data, true);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.WriteChannelSettings, "WriteOverrideSettings failed: " + Name, ex);
            }
        }
    }
}
