/*
 * Holds one strain gauge hub setting, the analog output channel, in a single-field struct that the
 * base class keeps twice, as live `_data` and as `_defaults`. The constructors fill both.
 * `ReadSettings` and `WriteSettings` move the struct to and from a child XML element named
 * `AnalogOutputSettings`. `ResetSettings` and `Compare` work against the defaults. `Copy`, `Clone`
 * and `Data` pass the struct around by value, so no two instances share state.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class AnalogOutputSettings : StdDeviceSettings<AnalogOutputSettings.AnalogOutputSettingsData>
    {
        /// <summary>
        /// Because this is a struct, every assignment of `_data` copies the value, so an edit on
        /// one instance never shows in another.
        /// </summary>
        public struct AnalogOutputSettingsData
        {
            public TSG_Hub_Analogue_Modes AnalogOutput;
        }

        /// <summary>
        /// The enum is backed by short and names only channels 1 and 2. Any other short cast into
        /// it is kept as a bare number.
        /// </summary>
        public enum TSG_Hub_Analogue_Modes : short
        {
            TSG_HubChannel1 = 1,
            TSG_HubChannel2 = 2
        }

        /// <summary>
        /// Sets channel 1 as the default, then starts the live data equal to the defaults.
        /// </summary>
        internal AnalogOutputSettings()
            : base(DeviceSettingsSectionIDs.StrainGaugeAnalogOutputSettings, DeviceSettingsUseType.UseEitherSettings, "AnalogOutputSettings")
        {
            _defaults.AnalogOutput = TSG_Hub_Analogue_Modes.TSG_HubChannel1;
            _data = _defaults;
        }

        /// <summary>
        /// This copy constructor is used by `Clone`. It rebuilds the defaults and takes only the
        /// live values from `source`.
        /// </summary>
        internal AnalogOutputSettings(AnalogOutputSettings source)
            : base(DeviceSettingsSectionIDs.StrainGaugeAnalogOutputSettings, DeviceSettingsUseType.UseEitherSettings, "AnalogOutputSettings")
        {
            _defaults.AnalogOutput = TSG_Hub_Analogue_Modes.TSG_HubChannel1;
            _data = source._data;
        }

        /// <summary>
        /// If `source` is another section type, the as-cast gives null and the call changes
        /// nothing, with no error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            AnalogOutputSettings copySource = source as AnalogOutputSettings;
            if ( copySource != null )
            {
                _data = copySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AnalogOutputSettings(this);
        }

        public TSG_Hub_Analogue_Modes AnalogOutput
        {
            get { return _data.AnalogOutput; }
            set{_data.AnalogOutput = value;}
        }

        /// <summary>
        /// When `overload` is true, nothing is logged.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if ( !overload )
            {
                logCollection.AddOrReplace("AnalogOutput", _data.AnalogOutput);

            }
        }

        /// <summary>
        /// When no child matches `Name`, this returns false and leaves `data` as it was. The
        /// `overrideSettings` flag is not read here.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref AnalogOutputSettingsData data, AnalogOutputSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if ( element != null )
            {
                data.AnalogOutput = ReadValue(element, "AnalogOutput", defaults.AnalogOutput);
                return true;
            }
            return false;
        }
        protected internal override void WriteSettings(XmlElement xmlElement, AnalogOutputSettingsData data, AnalogOutputSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if ( element != null )
            {
                WriteValue(element, "AnalogOutput", data.AnalogOutput, defaults.AnalogOutput);
            }
        }
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        /// <summary>
        /// `ValueType.Equals` compares every field, so any field added to the struct is included in
        /// the comparison.
        /// </summary>
        protected internal override bool Compare(AnalogOutputSettingsData data, AnalogOutputSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        
        /// <summary>
        /// Returns a copy of the struct. Changing the result does not change this instance.
        /// </summary>
        internal AnalogOutputSettingsData Data()
        {
            return _data;
        }
    }
}
