/*
 * Stores one decimal calibration factor for a laser diode device as a settings section whose XML
 * element is "PowerCalibrationFactorSettings" and whose attribute is "CalibFactor", with 1.0 as
 * both starting value and default. The base StdDeviceSettings loads and saves it through
 * ReadSettings and WriteSettings, restores it with ResetSettings and tests it with Compare. Copy
 * and Clone move only the current factor. The public property is WACalibFactor, while the log key
 * and the XML attribute are both "CalibFactor".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using XmlUtilities = Thorlabs.MotionControl.Tools.Common.XmlUtilities;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    // settings file equivilent ...
    //			<StdPMDGUI_UI>
    //				<PowerCalibrationFactorSettings CalibFactor = "1.0"/>
    //		</ StdPMDGUI_UI>

    

    public class PowerCalibFactorSettings : StdDeviceSettings<decimal>
    {
        internal PowerCalibFactorSettings()
            :
            base(DeviceSettingsSectionIDs.LaserPowerFactorSettings, DeviceSettingsUseType.UseEitherSettings,
                "PowerCalibrationFactorSettings", ReadWriteOptions.All)
        {
            // Starting value and default match, so a fresh section equals its defaults.
            _defaults = 1.0m;
            _data = 1.0m;
        }

        internal PowerCalibFactorSettings(PowerCalibFactorSettings source)
            :
            base(DeviceSettingsSectionIDs.LaserPowerFactorSettings, DeviceSettingsUseType.UseEitherSettings,
                "PowerCalibrationFactorSettings", ReadWriteOptions.All)
        {
            _defaults = 1.0m;
           // The source's factor is copied; the default is the literal 1.0, not taken from the
           // source.
           _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PowerCalibFactorSettings src = source as PowerCalibFactorSettings;
            // A section of any other type fails the cast and nothing is copied.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PowerCalibFactorSettings(this);
        }

        /// <summary>
        /// No range check is applied, so zero or negative factors are stored as given.
        /// </summary>
        public decimal WACalibFactor
        {
            get { return _data; }
            set { _data = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // The log key is "CalibFactor", not the property name; with overload true nothing
                // is added.
                logCollection.AddOrReplace("CalibFactor", _data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref decimal data,
                                                      decimal defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // A missing element returns false and leaves data as supplied; otherwise CalibFactor
            // is read with the default passed along.
            if (settingsRoot != null)
            {
                data = this.ReadValue(settingsRoot, "CalibFactor", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, decimal data,
                                                       decimal defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "CalibFactor", data, defaults);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(decimal data, decimal defaults)
        {
            // Decimal equality is by value and ignores scale, so a factor read back as 1.00 still
            // equals the 1.0 default.
            return data.Equals(defaults);
        }
    }
}
