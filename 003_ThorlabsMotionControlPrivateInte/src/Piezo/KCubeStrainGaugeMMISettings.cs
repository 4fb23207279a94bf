/*
 * Keeps three display values for a KCube strain gauge as shorts in one struct: intensity, timeout
 * and dim intensity. Both constructors set the defaults to 60, 10 and 2. The struct maps to a
 * child XML element named `KCubeMMI`, with one named value per field, through `ReadSettings` and
 * `WriteSettings`. `ResetSettings` and `Compare` use the defaults as the baseline. `Copy`, `Clone`
 * and `Data` move the struct by value, so instances never share state.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class KCubeStrainGaugeMMISettings : StdDeviceSettings<KCubeStrainGaugeMMISettings.KCubeStrainGaugeMMISettingsData>
    {
        /// <summary>
        /// This is a value-type struct, so each assignment to or from `_data` copies all three
        /// shorts together.
        /// </summary>
        public struct KCubeStrainGaugeMMISettingsData
        {
            public short DisplayIntensity;
            public short DisplayTimeout;
            public short DisplayDimIntensity;
        }

        /// <summary>
        /// The section id and the XML name `KCubeMMI` tie this class to that element. The defaults
        /// are set field by field before `_data` copies them.
        /// </summary>
        internal KCubeStrainGaugeMMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI")
        {
            _defaults.DisplayIntensity = 60;
            _defaults.DisplayTimeout = 10;
            _defaults.DisplayDimIntensity = 2;
            _data = _defaults;
        }

        /// <summary>
        /// Repeats the same default values so that a clone's `Compare` and `ResetSettings` use the
        /// same baseline as the source. Only `_data` comes from `source`.
        /// </summary>
        internal KCubeStrainGaugeMMISettings(KCubeStrainGaugeMMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI")
        {
            _defaults.DisplayIntensity = 60;
            _defaults.DisplayTimeout = 10;
            _defaults.DisplayDimIntensity = 2;
            _data = source._data;
        }

        /// <summary>
        /// A source of any other type makes the as-cast null, and the current values are then kept
        /// unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubeStrainGaugeMMISettings copySource = source as KCubeStrainGaugeMMISettings;
            if ( copySource != null )
            {
                _data = copySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeStrainGaugeMMISettings(this);
        }

        public short DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        public short DisplayTimeout
        {
            get { return _data.DisplayTimeout; }
            set { _data.DisplayTimeout = value; }
        }

        public short DisplayDimIntensity
        {
            get { return _data.DisplayDimIntensity; }
            set { _data.DisplayDimIntensity = value; }
        }


        /// <summary>
        /// The first key is logged without a prefix, while the other two carry `MMI_Params.`. Log
        /// readers therefore see key names that differ from the XML names for those two fields.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if ( !overload )
            {
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
                logCollection.AddOrReplace("MMI_Params.DisplayTimeout", _data.DisplayTimeout);
                logCollection.AddOrReplace("MMI_Params.DisplayDimIntensity", _data.DisplayDimIntensity);
            }
        }

        /// <summary>
        /// Each field is read under its XML name and passed its own default. If the section element
        /// is absent, this returns false and `data` keeps its prior values.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeStrainGaugeMMISettingsData data, KCubeStrainGaugeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if ( element != null )
            {
                data.DisplayIntensity = ReadValue(element, "DisplayIntensity", defaults.DisplayIntensity);
                data.DisplayTimeout = ReadValue(element, "DisplayTimeout", defaults.DisplayTimeout);
                data.DisplayDimIntensity = ReadValue(element, "DisplayDimIntensity", defaults.DisplayDimIntensity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls `GetChildElement` with true, where `ReadSettings` passes false. Each `WriteValue`
        /// call receives both the live value and its default.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeStrainGaugeMMISettingsData data, KCubeStrainGaugeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if ( element != null )
            {
                WriteValue(element, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
                WriteValue(element, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout);
                WriteValue(element, "DisplayDimIntensity", data.DisplayDimIntensity, defaults.DisplayDimIntensity);
            }
        }

        /// <summary>
        /// Restores all three fields at once by copying the default struct.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when all three fields match. For example, 60, 10 and 2 gives true, and 60, 10
        /// and 3 gives false.
        /// </summary>
        protected internal override bool Compare(KCubeStrainGaugeMMISettingsData data, KCubeStrainGaugeMMISettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// The caller receives a copy. Writing to its fields does not reach this instance.
        /// </summary>
        internal KCubeStrainGaugeMMISettingsData Data()
        {
            return _data;
        }
    }
}
