/*
 * Holds one named device-settings section of trigger and move parameters as a single struct, and
 * moves it between memory, XML and a log dictionary. Each instance starts from hard-coded
 * defaults. Clone and Copy duplicate the live struct, ReadSettings fills a caller-supplied struct
 * from a child XML element, and WriteSettings writes one back with each field paired with its
 * default. Public properties edit the fields of the live struct directly, while ResetSettings and
 * Compare work against a separately kept default struct. Because the data is a struct, every
 * assignment here copies it, so two instances never share field state.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class KinesisTriggerParamsSettings : StdDeviceSettings<KinesisTriggerParamsSettings.KCubeTriggerParamsSettingsData>
    {
        #region Constructors

        internal KinesisTriggerParamsSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerParams, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerParams", ReadWriteOptions.All)
        {
            // _defaults is kept apart from _data so ResetSettings can restore these values later.
            // The assignment below copies the struct, so later property setters change only _data
            // and leave these defaults intact.
            _defaults = new KCubeTriggerParamsSettingsData
            {
                TriggerStartPositionFwd = 0m,
                TriggerIntervalFwd = 0m,
                TriggerPulseCountFwd = 1,
                TriggerStartPositionRev = 0m,
                TriggerIntervalRev = 0m,
                TriggerPulseCountRev = 1,
                TriggerPulseWidth = 50000,
                CycleCount = 1,
                AbsoluteMovePosition = 0m,
                RelativeMovePosition = 1m
            };
            _data = _defaults;
        }

        /// <summary>
        /// This is the copy constructor used by Clone. It rebuilds the same defaults but takes the
        /// source's current values, not the source's defaults. The integer literals convert
        /// implicitly to decimal, so these defaults equal those of the parameterless constructor.
        /// </summary>
        internal KinesisTriggerParamsSettings(KinesisTriggerParamsSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerParams, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerParams", ReadWriteOptions.All)
        {
            _defaults = new KCubeTriggerParamsSettingsData
            {
                TriggerStartPositionFwd = 0,
                TriggerIntervalFwd = 0,
                TriggerPulseCountFwd = 1,
                TriggerStartPositionRev = 0,
                TriggerIntervalRev = 0,
                TriggerPulseCountRev = 1,
                TriggerPulseWidth = 50000,
                CycleCount = 1,
                AbsoluteMovePosition = 0,
                RelativeMovePosition = 1
            }; _data = source._data;
        }

        /// <summary>
        /// Current values are replaced only when the source is of this same type. Any other section
        /// type, or null, leaves this instance unchanged without error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KinesisTriggerParamsSettings settings = source as KinesisTriggerParamsSettings;
            if (settings != null)
            {
                _data = settings._data;
            }
        }

        /// <summary>
        /// The result is independent of this instance: the copy constructor copies the struct by
        /// value, so later edits on either object do not affect the other.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new KinesisTriggerParamsSettings(this);
        }
        #endregion // Constructors

        #region Properties


        /// <summary>
        /// Each property reads or writes a field of _data in place. This compiles only because
        /// _data is a field, so a setter changes the stored settings rather than a temporary copy.
        /// </summary>
        public decimal TriggerStartPositionFwd
        {
            get { return _data.TriggerStartPositionFwd; }
            set { _data.TriggerStartPositionFwd = value; }
        }

        public decimal TriggerIntervalFwd
        {
            get { return _data.TriggerIntervalFwd; }
            set { _data.TriggerIntervalFwd = value; }
        }

        public int TriggerPulseCountFwd
        {
            get { return _data.TriggerPulseCountFwd; }
            set { _data.TriggerPulseCountFwd = value; }
        }

        public decimal TriggerStartPositionRev
        {
            get { return _data.TriggerStartPositionRev; }
            set { _data.TriggerStartPositionRev = value; }
        }

        public decimal TriggerIntervalRev
        {
            get { return _data.TriggerIntervalRev; }
            set { _data.TriggerIntervalRev = value; }
        }

        public int TriggerPulseCountRev
        {
            get { return _data.TriggerPulseCountRev; }
            set { _data.TriggerPulseCountRev = value; }
        }

        public int TriggerPulseWidth
        {
            get { return _data.TriggerPulseWidth; }
            set { _data.TriggerPulseWidth = value; }
        }

        public int CycleCount
        {
            get { return _data.CycleCount; }
            set { _data.CycleCount = value; }
        }

        public decimal AbsoluteMovePosition
        {
            get { return _data.AbsoluteMovePosition; }
            set { _data.AbsoluteMovePosition = value; }
        }

        public decimal RelativeMovePosition
        {
            get { return _data.RelativeMovePosition; }
            set { _data.RelativeMovePosition = value; }
        }

        #endregion // Properties
        #region StdDeviceSettingsMethods

        /// <summary>
        /// All ten values are added under their field names only when overload is false. When it is
        /// true, nothing is added and the dictionary stays as it was.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("TriggerStartPositionFwd", _data.TriggerStartPositionFwd);
                logCollection.AddOrReplace("TriggerIntervalFwd", _data.TriggerIntervalFwd);
                logCollection.AddOrReplace("TriggerPulseCountFwd", _data.TriggerPulseCountFwd);
                logCollection.AddOrReplace("TriggerStartPositionRev", _data.TriggerStartPositionRev);
                logCollection.AddOrReplace("TriggerIntervalRev", _data.TriggerIntervalRev);
                logCollection.AddOrReplace("TriggerPulseCountRev", _data.TriggerPulseCountRev);
                logCollection.AddOrReplace("TriggerPulseWidth", _data.TriggerPulseWidth);
                logCollection.AddOrReplace("CycleCount", _data.CycleCount);
                logCollection.AddOrReplace("AbsoluteMovePosition", _data.AbsoluteMovePosition);
                logCollection.AddOrReplace("RelativeMovePosition", _data.RelativeMovePosition);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeTriggerParamsSettingsData data, KCubeTriggerParamsSettingsData defaults, bool overrideSettings)
        {
            // Passing false looks up an existing child element named after this section. If it is
            // absent, the method returns false and data keeps whatever the caller put in it.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (null != element)
            {
                // Each field is read with its matching default handed to ReadValue. Results go
                // into the caller's struct through ref rather than into _data.
                data.TriggerStartPositionFwd = ReadValue(element, "TriggerStartPositionFwd", defaults.TriggerStartPositionFwd);
                data.TriggerIntervalFwd = ReadValue(element, "TriggerIntervalFwd", defaults.TriggerIntervalFwd);
                data.TriggerPulseCountFwd = ReadValue(element, "TriggerPulseCountFwd", defaults.TriggerPulseCountFwd);
                data.TriggerStartPositionRev = ReadValue(element, "TriggerStartPositionRev", defaults.TriggerStartPositionRev);
                data.TriggerIntervalRev = ReadValue(element, "TriggerIntervalRev", defaults.TriggerIntervalFwd);
                data.TriggerPulseCountRev = ReadValue(element, "TriggerPulseCountRev", defaults.TriggerPulseCountRev);
                data.TriggerPulseWidth = ReadValue(element, "TriggerPulseWidth", defaults.TriggerPulseWidth);
                data.CycleCount = ReadValue(element, "CycleCount", defaults.CycleCount);
                data.AbsoluteMovePosition = ReadValue(element, "AbsoluteMovePosition", defaults.AbsoluteMovePosition);
                data.RelativeMovePosition = ReadValue(element, "RelativeMovePosition", defaults.RelativeMovePosition);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, KCubeTriggerParamsSettingsData data, KCubeTriggerParamsSettingsData defaults, bool overrideSettings)
        {
            // Don't know of the section exists.  For now, assume it doesn't and we need to create it, otherwise we're just doing more writes than we have to do
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            // The null check guards all the writes, and each value is handed to WriteValue
            // alongside its default.
            if (null != element)
            {
                WriteValue(element, "TriggerStartPositionFwd", data.TriggerStartPositionFwd, defaults.TriggerStartPositionFwd);
                WriteValue(element, "TriggerIntervalFwd", data.TriggerIntervalFwd, defaults.TriggerIntervalFwd);
                WriteValue(element, "TriggerPulseCountFwd", data.TriggerPulseCountFwd, defaults.TriggerPulseCountFwd);
                WriteValue(element, "TriggerStartPositionRev", data.TriggerStartPositionRev, defaults.TriggerStartPositionRev);
                WriteValue(element, "TriggerIntervalRev", data.TriggerIntervalRev, defaults.TriggerIntervalRev);
                WriteValue(element, "TriggerPulseCountRev", data.TriggerPulseCountRev, defaults.TriggerPulseCountRev);
                WriteValue(element, "TriggerPulseWidth", data.TriggerPulseWidth, defaults.TriggerPulseWidth);
                WriteValue(element, "CycleCount", data.CycleCount, defaults.CycleCount);
                WriteValue(element, "AbsoluteMovePosition", data.AbsoluteMovePosition, defaults.AbsoluteMovePosition);
                WriteValue(element, "RelativeMovePosition", data.RelativeMovePosition, defaults.RelativeMovePosition);
            }
        }

        protected internal override void ResetSettings()
        {
            // Struct assignment copies the stored defaults into _data, so a reset never shares
            // storage with _defaults and can be repeated any number of times.
            _data = _defaults;
        }

        protected internal override bool Compare(KCubeTriggerParamsSettingsData data, KCubeTriggerParamsSettingsData defaults)
        {
            // The struct's value equality compares all ten fields, so this returns true only when
            // every field matches the corresponding default.
            return data.Equals(defaults);
        }
        #endregion // StdDeviceSettingsMethods

        #region Internal Members

        /// <summary>
        /// A copy of the struct is returned, so changes made to the returned value do not reach
        /// this instance.
        /// </summary>
        internal KCubeTriggerParamsSettingsData Data()
        {
            return _data;
        }
        #endregion // Internal Members

        #region iDataSettings Section Specific Structs

        /// <summary>
        /// This is a plain value-type holder for the section.
        /// default(KCubeTriggerParamsSettingsData) has every field at zero, which differs from the
        /// constructor defaults, where both pulse counts, the cycle count and the relative move are
        /// 1.
        /// </summary>
        public struct KCubeTriggerParamsSettingsData
        {
            public decimal TriggerStartPositionFwd;
            public decimal TriggerIntervalFwd;
            public int TriggerPulseCountFwd;
            public decimal TriggerStartPositionRev;
            public decimal TriggerIntervalRev;
            public int TriggerPulseCountRev;
            public int TriggerPulseWidth;
            public int CycleCount;
            public decimal AbsoluteMovePosition;
            public decimal RelativeMovePosition;
        }
        #endregion // iDataSettings Section Specific Structs
    }
}
