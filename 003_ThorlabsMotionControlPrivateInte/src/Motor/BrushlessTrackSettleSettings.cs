/*
 * Holds a settings section of three integers in a struct, with a second copy kept as defaults for
 * reset and for the default values passed to the read and write helpers. Because the struct is a
 * value type, the properties edit only this section's _data, and copies made by the copy
 * constructor or Copy are independent. ReadSettings and WriteSettings move the three values
 * between _data and a child element found under the given XML element. ResetSettings restores the
 * defaults, and Compare checks equality with them.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Defines the type of Brushless track settle settings.
    /// </summary>
    public class BrushlessTrackSettleSettings : StdDeviceSettings<BrushlessTrackSettleSettings.BrushlessTrackSettleSettingsData>
    {
        /// <summary>
        /// Assignments of this struct copy all three fields, so _data, _defaults and other sections
        /// never share storage.
        /// </summary>
        public struct BrushlessTrackSettleSettingsData
        {
            public int Time;
            public int SettledError;
            public int MaxTrackingError;
        }

        internal BrushlessTrackSettleSettings() :
            base(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessTrackSettle",
                ReadWriteOptions.MainSettingsOnly)
        {
            _defaults = new BrushlessTrackSettleSettingsData
            {
                Time = 200,
                SettledError = 20,
                MaxTrackingError = 200
            };
            // Struct copy, so _data starts equal to _defaults, and property setters change only
            // _data.
            _data = _defaults;
        }

        /// <summary>
        /// The defaults are rebuilt with the same three numbers, while the current values are
        /// copied from source, including any that were edited.
        /// </summary>
        internal BrushlessTrackSettleSettings(BrushlessTrackSettleSettings source) :
            base(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessTrackSettle",
                ReadWriteOptions.MainSettingsOnly)
        {
            _defaults = new BrushlessTrackSettleSettingsData
            {
                Time = 200,
                SettledError = 20,
                MaxTrackingError = 200
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of another section type is ignored, and _data is left as it was.
            if (source is BrushlessTrackSettleSettings brushlessMotionControlAlgoSource)
            {
                _data = brushlessMotionControlAlgoSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessTrackSettleSettings(this);
        }

        #region Public Properties

        public int Time
        {
            get => _data.Time;
            set => _data.Time = value;
        }

        public int SettledError
        {
            get => _data.SettledError;
            set => _data.SettledError = value;
        }

        public int MaxTrackingError
        {
            get => _data.MaxTrackingError;
            set => _data.MaxTrackingError = value;
        }

        #endregion

        #region Abstract and Virtuals

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // do nothing on overload

            if (!overload)
            {
                logCollection.AddOrReplace(nameof(BrushlessTrackSettleSettingsData.MaxTrackingError), _data.MaxTrackingError);
                logCollection.AddOrReplace(nameof(BrushlessTrackSettleSettingsData.SettledError), _data.SettledError);
                logCollection.AddOrReplace(nameof(BrushlessTrackSettleSettingsData.Time), _data.Time);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref BrushlessTrackSettleSettingsData data,
            BrushlessTrackSettleSettingsData defaults, bool overrideSettings)
        {
            // Looks up the child element without creating it. When it is absent, the method
            // returns false and data keeps what the caller passed. Otherwise all three fields are
            // overwritten, and the method returns true.
            XmlElement parent = xmlElement.GetChildElement(Name, false);
            if (parent != null)
            {
                // nameof(data.MaxTrackingError) yields just "MaxTrackingError", so the names used
                // here are the plain field names.
                data.MaxTrackingError = ReadValue(parent, nameof(data.MaxTrackingError), defaults.MaxTrackingError);
                data.SettledError = ReadValue(parent, nameof(data.SettledError), defaults.SettledError);
                data.Time = ReadValue(parent, nameof(data.Time), defaults.Time);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, BrushlessTrackSettleSettingsData data,
            BrushlessTrackSettleSettingsData defaults, bool overrideSettings)
        {
            // Passes true where ReadSettings passes false. Each value is written with its default
            // beside it, and the null check skips writing if no element comes back.
            XmlElement parent = xmlElement.GetChildElement(Name, true);
            if (parent != null)
            {
                WriteValue(parent, nameof(data.MaxTrackingError), data.MaxTrackingError, defaults.MaxTrackingError);
                WriteValue(parent, nameof(data.SettledError), data.SettledError, defaults.SettledError);
                WriteValue(parent, nameof(data.Time), data.Time, defaults.Time);
            }
        }

        protected internal override void ResetSettings()
        {
            // Restores all three fields at once. For example, Time set to 500 becomes 200 again.
            _data = _defaults;
        }

        protected internal override bool Compare(BrushlessTrackSettleSettingsData data,
            BrushlessTrackSettleSettingsData defaults)
        {
            // True only when every field matches. Settings of Time 200, SettledError 25 and
            // MaxTrackingError 200 compare unequal because of SettledError alone.
            return data.Equals(defaults);
        }

        #endregion
        #region internal Access
        /// <summary>
        /// Returns a copy of the struct, so edits to the result do not reach this section.
        /// </summary>
        internal BrushlessTrackSettleSettingsData Data()
        {
            return _data;
        }
        #endregion
    }
}
