/*
 * Base for one named and identified section of device settings, with XML helpers that subclasses
 * use to read and write single values. Callers drive a section through Reset, ReadSettings and
 * WriteSettings, the override pair, and MergeSettings. The base versions of these do nothing,
 * except MergeSettings, which uses UseType and the merge mode to decide which side's values are
 * kept through the abstract Copy. The write helpers delete a child element when the value equals
 * its default, so files hold only values that differ. The read helpers fall back to the default
 * when an element is missing or unparsable.
 */
using Thorlabs.MotionControl.Tools.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public abstract class DeviceSettingsSectionBase
    {
        internal abstract DeviceSettingsSectionBase Clone();

        public abstract void LogSettings(Dictionary<string, object> logCollection, bool overload);

        internal abstract void Copy(DeviceSettingsSectionBase source);

        /// <summary>
        /// Id, use type and name are fixed here and have private setters, so a section keeps them
        /// for its lifetime.
        /// </summary>
        protected DeviceSettingsSectionBase(DeviceSettingsSectionIDs id,
                                            DeviceSettingsUseType useType,
                                            string name)
        {
            Id = id;
            UseType = useType;
            Name = name;
        }
        public string Name { get; private set; }

        public DeviceSettingsSectionIDs Id { get; private set; }

        public DeviceSettingsUseType UseType { get; private set; }

        /// <summary>
        /// States where a section's values may come from; MergeSettings uses it to choose the
        /// direction of Copy.
        /// </summary>
        public enum DeviceSettingsUseType : short
        {
            OnlyUseDeviceSettings = 1,
            OnlyUseFileSettings = 2,
            UseEitherSettings = 3
        }
        /// <summary>
        /// MergeLoadedSettings is 1, and the next two members follow as 2 and 3.
        /// </summary>
        public enum MergeMode
        {
            MergeLoadedSettings = 1, // File and Device Settings
            MergeModifiedSettings, // Changes applied after File and Device Settings are loaded
            MergeDeviceSettingsOnly // Device Settings Only
        }

        public enum DeviceSettingsUseOptionType : short
        {
            UseDeviceSettings = 1,
            UseFileSettings = 2,
            UseConfiguredSettings = 3
        }

        /// <summary>
        /// Gathers the section's values by calling LogSettings, with overload set to false, into a
        /// fresh EventLogDataItem that serves as the log dictionary.
        /// </summary>
        public EventLogDataItem PropertyList()
        {
            EventLogDataItem dictionary = new EventLogDataItem();
            LogSettings(dictionary, false);
            return dictionary;
        }

        internal virtual void Reset()
        {
        }

        internal virtual void ReadSettings(XmlElement xmlElement)
        {
        }

        internal virtual void WriteSettings(XmlElement xmlElement)
        {
        }

        internal virtual void ReadOverrideSettings(XmlElement xmlElement)
        {
        }
        internal virtual void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
        }

        /// <summary>
        /// For loaded settings, this.Copy(source) is called when file values should win and
        /// source.Copy(this) when device values should win, so the argument order sets the
        /// direction. UseEitherSettings chooses by mergeType, and anything other than
        /// UseFileSettings counts as device. Modified settings are always copied with
        /// this.Copy(source). In device-only mode that copy happens just for OnlyUseDeviceSettings
        /// sections. Other use types or modes leave both sides unchanged.
        /// </summary>
        internal virtual void MergeSettings(DeviceSettingsSectionBase sourceSettings, DeviceSettingsUseOptionType mergeType, MergeMode mergeMode)
        {
            switch (mergeMode)
            {
                case MergeMode.MergeLoadedSettings:
                    switch (UseType)
                    {
                        default:
                            break;
                        case DeviceSettingsUseType.OnlyUseFileSettings:
                            Copy(sourceSettings);
                            break;
                        case DeviceSettingsUseType.OnlyUseDeviceSettings:
                            sourceSettings.Copy(this);
                            break;
                        case DeviceSettingsUseType.UseEitherSettings:
                            if (mergeType == DeviceSettingsUseOptionType.UseFileSettings)
                            {
                                Copy(sourceSettings);
                            }
                            else
                            {
                                sourceSettings.Copy(this);
                            }
                            break;
                    }
                    break;
                case MergeMode.MergeModifiedSettings:
                    Copy(sourceSettings);
                    break;
                case MergeMode.MergeDeviceSettingsOnly:
                    if (UseType == DeviceSettingsUseType.OnlyUseDeviceSettings)
                    {
                        Copy(sourceSettings);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the inner text of the named child, so an element that exists but is empty yields
        /// an empty string, not the default.
        /// </summary>
        internal string ReadString(XmlElement element, string name, string defaultValue)
        {
            var valueElement = XmlUtilities.GetChildElement(element, name);
            if (valueElement == null)
            {
                return defaultValue;
            }
            return valueElement.InnerText;
        }

        /// <summary>
        /// Works the same way as the configuration node's parser: enums go through Enum.Parse,
        /// which can throw. Other types use the reflected Parse methods, and their exceptions
        /// become false with result set to new T().
        /// </summary>
        static bool Parse<T>(string str, out T result) where T : struct
        {
            //an attempt to improve the non-generic implementation of IConvertible,
            //yet still avoid an explicit list of types.
            System.Type type = typeof(T);
            if (type.BaseType == typeof(System.Enum))
            {
                result = (T)Enum.Parse(typeof(T), str);
                return true;
            }
            try
            {
                System.Reflection.MethodInfo parseMethodInfo =
                    type.GetMethod("Parse",
                                   new[] { typeof(string), typeof(CultureInfo) });
                if (parseMethodInfo != null)
                {
                    result = (T)parseMethodInfo.Invoke(null, new object[] { str, CultureInfo.InvariantCulture });
                    return true;
                }
                parseMethodInfo =
                   type.GetMethod("Parse",
                                  new[] { typeof(string) });
                if (parseMethodInfo != null)
                {
                    result = (T)parseMethodInfo.Invoke(null, new object[] { str });
                    return true;
                }
            }
            catch (Exception)
            {
            }
            result = new T();
            return false;
        }

        /// <summary>
        /// Tries the primary name first. Only when that element is missing does it try the
        /// alternate name, through the three-argument overload. A primary element with bad text
        /// returns the default without trying the alternate.
        /// </summary>
        internal T ReadValue<T>(XmlElement element, string name, T defaultValue, string alternateName) where T : struct
        {
            var valueElement = XmlUtilities.GetChildElement(element, name);
            if (valueElement == null)
            {
                return ReadValue(element, alternateName, defaultValue);
            }
            T returnValue;
            if (!Parse(valueElement.InnerText, out returnValue))
            {
                return defaultValue;
            }
            return returnValue;
        }

        internal T ReadValue<T>(XmlElement element, string name, T defaultValue) where T : struct
        {
            // Enums are read as Int16, with the default's numeric value as the fallback, and then
            // converted back. This matches the integer text that WriteValue<T> writes for enums;
            // for example, <Mode>2</Mode> becomes the enum member with value 2.
            if (defaultValue is Enum)
            {
                Enum enumValue = defaultValue as Enum;
                Int16 value = ReadValue<Int16>(element, name, Convert.ToInt16(enumValue));
                return (T)Enum.ToObject(typeof(T), value);
            }
            var valueElement = XmlUtilities.GetChildElement(element, name);
            if (valueElement == null)
            {
                return defaultValue;
            }
            T returnValue;
            if (!Parse(valueElement.InnerText, out returnValue))
            {
                return defaultValue;
            }
            return returnValue;
        }

        internal void WriteValue(XmlElement element, string name, string value, string defaultValue)
        {

            // A value equal to the default removes the element, so reading it back yields the
            // default. The comparison is ordinal string equality, so a value that differs only in
            // case is written.
            if (value == defaultValue)
            {
                XmlUtilities.DeleteChild(element, name);
                return;
            }
            var valueElement = XmlUtilities.GetChildElement(element, name, true);
            valueElement.InnerText = value;
        }

        internal void WriteValue(XmlElement element, string name, decimal value, decimal defaultValue, int dp = 4)
        {
            // Values closer to the default than 10^-dp count as equal. With dp 4, 1.00004 against
            // a default of 1 deletes the element, while 1.23456 is written as "1.2346" after
            // rounding half away from zero.
            decimal dm = (decimal)Math.Pow(10, -dp);
            if (Math.Abs(value - defaultValue) < dm)
            {
                XmlUtilities.DeleteChild(element, name);
                return;
            }
            var valueElement = XmlUtilities.GetChildElement(element, name, true);
            valueElement.InnerText = Math.Round(value, dp, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
        }

        internal void WriteValue(XmlElement element, string name, double value, double defaultValue, int dp = 4)
        {
            // Uses the same tolerance and rounding as the decimal overload, computed in double.
            double dm = Math.Pow(10, -dp);
            if (Math.Abs(value - defaultValue) < dm)
            {
                XmlUtilities.DeleteChild(element, name);
                return;
            }
            var valueElement = XmlUtilities.GetChildElement(element, name, true);
            valueElement.InnerText = Math.Round(value, dp, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
        }

        internal void WriteValue<T>(XmlElement element, string name, T value, T defaultValue, int dp = 4) where T : struct
        {
            // Uses exact equality through Equals with no tolerance; this overload does not use dp.
            if (value.Equals(defaultValue))
            {
                XmlUtilities.DeleteChild(element, name);
                return;
            }
            var valueElement = XmlUtilities.GetChildElement(element, name, true);
            if (typeof(T).IsEnum)
            {
                // Enums are written as their Int32 number, so a member with value 2 becomes "2",
                // which ReadValue reads back through Int16.
                valueElement.InnerText = Convert.ToInt32(Enum.ToObject(value.GetType(), value)).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Written in the invariant culture, like the decimal and double overloads.
                valueElement.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
