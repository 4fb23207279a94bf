using System.Collections.Generic;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    /// <summary>
    /// The LaserRampUpSettings manages how the power switching is ramped up.
    /// </summary>
    public class LaserRampUpSettings : StdDeviceSettings<LaserRampUpSettings.LD_RAMPUP>
    {
        /// <summary>
        /// The ramping type used by LaserRampUpSettings.
        /// </summary>
        public enum LD_RAMPUP
        {
            /// <summary>
            /// Sets the power switching immediate - i.e. no ramping
            /// </summary>
            [StringValue("Immediate")]
            LD_RampUpImmediate = 0x00000000,
            /// <summary>
            /// Sets the power switching ramped up in 1/10th steps of the power setpoint
            /// </summary>
            [StringValue("1/10th Step On")]
            LD_RampUpRamped = 0x00000001
        }

        /// <summary>
        /// Stores one enum value. Both the default and the starting value are Immediate, meaning no
        /// ramping.
        /// </summary>
        internal LaserRampUpSettings()
            : base(DeviceSettingsSectionIDs.LaserRampUpSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "LaserRampUpSettings", ReadWriteOptions.All)
        {
            _defaults = LD_RAMPUP.LD_RampUpImmediate;
            _data = LD_RAMPUP.LD_RampUpImmediate;
        }

        /// <summary>
        /// Copies only the current value. The default is set again rather than taken from source.
        /// </summary>
        internal LaserRampUpSettings(LaserRampUpSettings source)
            : base(DeviceSettingsSectionIDs.LaserRampUpSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "LaserRampUpSettings", ReadWriteOptions.All)
        {
            _defaults = LD_RAMPUP.LD_RampUpImmediate;
            _data = source._data;
        }

        /// <summary>
        /// Copies this instance settings (removing options).
        /// </summary>
        /// <param name="source">The source device settings section.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other type, or a null source, is silently ignored and leaves _data
            // unchanged.
            LaserRampUpSettings informationSettings = source as LaserRampUpSettings;
            if (informationSettings != null)
            {
                _data = informationSettings._data;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A new instance of the setting.</returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new LaserRampUpSettings(this);
        }

        /// <summary>
        /// Gets or sets the ramp up mode.
        /// </summary>
        /// <value>The ramp up mode.</value>
        public LD_RAMPUP RampUp
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Log any saved settings.  Called when some problem is found.
        /// </summary>
        /// <param name="logCollection">The  dictionary of settings to log.</param>
        /// <param name="overload">set to false</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("RampUp", _data);
            }
        }

        /// <summary>
        /// Reads settings from the given data settings.
        /// </summary>
        /// <param name="xmlElement">the xml element.</param>
        /// <param name="data">The data to read.</param>
        /// <param name="defaults">The default values to use.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        /// <returns><c>true</c> if settings were read, <c>false</c> otherwise.</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref LD_RAMPUP data, LD_RAMPUP defaults, bool overrideSettings)
        {
            // With false, a missing child element is not created. This returns false and leaves
            // data untouched.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                // If the element exists but has no RampUp value, the defaults are used.
                data = ReadValue(element, "RampUp", defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings to the given data settings.
        /// </summary>
        /// <param name="xmlElement">the xml element.</param>
        /// <param name="data">The data to write.</param>
        /// <param name="defaults">The default values to use.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        protected internal override void WriteSettings(XmlElement xmlElement, LD_RAMPUP data, LD_RAMPUP defaults, bool overrideSettings)
        {
            // With true, the child element is created if absent before writing.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                // Both data and defaults are passed, so WriteValue can compare them; whether a
                // default value is skipped depends on WriteValue.
                WriteValue(element, "RampUp", data, defaults, 4);
            }
        }

        /// <summary>
        /// Resets the settings to their defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compares the specified data value to the default value.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns><c>true</c> if the values are the same, <c>false</c> otherwise.</returns>
        protected internal override bool Compare(LD_RAMPUP data, LD_RAMPUP defaults)
        {
            // Enum Equals compares the underlying values, so two modes are equal only when their
            // numeric codes match.
            return data.Equals(defaults);
        }
    }
}
