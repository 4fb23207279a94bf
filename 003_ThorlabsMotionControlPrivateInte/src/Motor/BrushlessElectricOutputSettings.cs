/*
 * Holds one settings section of four integer values in a struct, with a second copy of the struct
 * kept as the defaults. The public properties read and write the working copy, _data. Because the
 * struct is a value type, _data, _defaults and any clone never share storage. ReadSettings and
 * WriteSettings move the four values between _data and a child element found under the given XML
 * element, passing the defaults along with each value. ResetSettings copies the defaults back into
 * _data, and Compare tells whether a set of values equals the defaults.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Defines the type of Brushless Electric Output Settings.
    /// </summary>
    public class BrushlessElectricOutputSettings : StdDeviceSettings<BrushlessElectricOutputSettings.BrushlessElectricOutputSettingsData>
    {
        /// <summary>
        /// Every assignment between _data, _defaults or another section copies all four fields, so
        /// a property setter changes only this section's _data.
        /// </summary>
        public struct BrushlessElectricOutputSettingsData
        {
            public int ContinuousCurrentLimit;
            public int ExcessEnergyLimit;
            public int MotorSignalLimit;
            public int MotorSignalBias;
        }

        internal BrushlessElectricOutputSettings() :
            base(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessElectricOutput",
                ReadWriteOptions.MainSettingsOnly)
        {
            // _defaults is kept apart from _data so that ResetSettings has values to restore and
            // the read and write methods have a default to pass for each field.
            _defaults = new BrushlessElectricOutputSettingsData
            {
                ContinuousCurrentLimit = 0x0000199A, //6554
                ExcessEnergyLimit = 0x00001333, //4915
                MotorSignalLimit = 0, 
                MotorSignalBias = 0x00007FFF //32767
            };
            // Struct assignment makes _data a copy that starts equal to _defaults, so Compare on
            // the two is true until a property is set.
            _data = _defaults;
        }

        /// <summary>
        /// Builds the same defaults as the parameterless constructor but takes the current values
        /// from source. For example, a source whose MotorSignalBias was set to 100 gives a copy
        /// with 100, not the default.
        /// </summary>
        internal BrushlessElectricOutputSettings(BrushlessElectricOutputSettings source) :
            base(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "BrushlessElectricOutput",
                ReadWriteOptions.MainSettingsOnly)
        {
            _defaults = new BrushlessElectricOutputSettingsData
            {
                ContinuousCurrentLimit = 0x0000199A, //6554
                ExcessEnergyLimit = 0x00001333, //4915
                MotorSignalLimit = 0,
                MotorSignalBias = 0x00007FFF //32767
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type is ignored, and _data keeps its current values.
            if (source is BrushlessElectricOutputSettings brushlessMotionControlAlgoSource)
            {
                _data = brushlessMotionControlAlgoSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new BrushlessElectricOutputSettings(this);
        }

        #region Public Properties

        public int ContinuousCurrentLimit
        {
            get => _data.ContinuousCurrentLimit;
            set => _data.ContinuousCurrentLimit = value;
        }

        public int ExcessEnergyLimit
        {
            get => _data.ExcessEnergyLimit;
            set => _data.ExcessEnergyLimit = value;
        }

        public int MotorSignalLimit
        {
            get => _data.MotorSignalLimit;
            set => _data.MotorSignalLimit = value;
        }

        public int MotorSignalBias
        {
            get => _data.MotorSignalBias;
            set => _data.MotorSignalBias = value;
        }

        #endregion

        #region Abstract and Virtuals

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // do nothing on overload

            if (!overload)
            {
                logCollection.AddOrReplace(nameof(BrushlessElectricOutputSettingsData.ContinuousCurrentLimit), _data.ContinuousCurrentLimit);
                logCollection.AddOrReplace(nameof(BrushlessElectricOutputSettingsData.ExcessEnergyLimit), _data.ExcessEnergyLimit);
                logCollection.AddOrReplace(nameof(BrushlessElectricOutputSettingsData.MotorSignalBias), _data.MotorSignalBias);
                logCollection.AddOrReplace(nameof(BrushlessElectricOutputSettingsData.MotorSignalLimit), _data.MotorSignalLimit);
            }
        }
     
        /// <summary>
        /// Looks up the child element without creating it (false). If it is absent, the method
        /// returns false and data keeps what the caller passed in. Otherwise all four fields are
        /// overwritten, each read with its default passed alongside, and the method returns true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref BrushlessElectricOutputSettingsData data,
            BrushlessElectricOutputSettingsData defaults, bool overrideSettings)
        {
            XmlElement parent = xmlElement.GetChildElement(Name, false);
            if (parent != null)
            {
                data.ContinuousCurrentLimit = ReadValue(parent, nameof(BrushlessElectricOutputSettingsData.ContinuousCurrentLimit), defaults.ContinuousCurrentLimit);
                data.ExcessEnergyLimit = ReadValue(parent, nameof(BrushlessElectricOutputSettingsData.ExcessEnergyLimit), defaults.ExcessEnergyLimit);
                data.MotorSignalBias = ReadValue(parent, nameof(BrushlessElectricOutputSettingsData.MotorSignalBias), defaults.MotorSignalBias);
                data.MotorSignalLimit = ReadValue(parent, nameof(BrushlessElectricOutputSettingsData.MotorSignalLimit), defaults.MotorSignalLimit);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, BrushlessElectricOutputSettingsData data,
            BrushlessElectricOutputSettingsData defaults, bool overrideSettings)
        {
            // Unlike ReadSettings, this passes true. The null check still skips writing if no
            // element comes back, and each value is written with its default beside it.
            XmlElement parent = xmlElement.GetChildElement(Name, true);
            if (parent != null)
            {
                WriteValue(parent, nameof(BrushlessElectricOutputSettingsData.ContinuousCurrentLimit), data.ContinuousCurrentLimit, defaults.ContinuousCurrentLimit);
                WriteValue(parent, nameof(BrushlessElectricOutputSettingsData.ExcessEnergyLimit), data.ExcessEnergyLimit, defaults.ExcessEnergyLimit);
                WriteValue(parent, nameof(BrushlessElectricOutputSettingsData.MotorSignalBias), data.MotorSignalBias, defaults.MotorSignalBias);
                WriteValue(parent, nameof(BrushlessElectricOutputSettingsData.MotorSignalLimit), data.MotorSignalLimit, defaults.MotorSignalLimit);
            }
        }

        /// <summary>
        /// One struct assignment restores all four fields. For example, after MotorSignalBias is
        /// set to 100, it is 32767 again.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct Equals compares field by field, so this is true only when all four match.
        /// Changing ContinuousCurrentLimit alone from 6554 to 6000 makes it false.
        /// </summary>
        protected internal override bool Compare(BrushlessElectricOutputSettingsData data,
            BrushlessElectricOutputSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        #endregion
        #region internal Access
        /// <summary>
        /// Returns a copy of the struct, so changing the result leaves this section's values as
        /// they were.
        /// </summary>
        internal BrushlessElectricOutputSettingsData Data()
        {
            return _data;
        }
        #endregion
    }
}
