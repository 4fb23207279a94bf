/*
 * Holds which terminal of a laser diode is grounded, as one LD_POLARITY settings section named
 * "LaserPolaritySettings" with LD_CathodeGrounded as both starting value and default. The base
 * StdDeviceSettings reads and writes it through the element's "Polarity" attribute with
 * ReadSettings and WriteSettings. It restores the default with ResetSettings and tests against it
 * with Compare. Copy and Clone duplicate only the current polarity.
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
    // settings file equivilent (setting for LaserPolarity)
    //	<StdDriverConnect>
    //		<LaserPolaritySettings Polarity = "LD_CathodeGrounded"/>
    //	</StdDriverConnect>



    public class LaserPolaritySettings : StdDeviceSettings<LaserPolaritySettings.LD_POLARITY>
    {
        /// <summary>
        /// Int-backed with values 0x01 and 0x02 and no member at 0, so an unassigned value matches
        /// neither name. Each member carries a StringValue text, "Cathode" or "Anode", alongside
        /// its identifier.
        /// </summary>
        public enum LD_POLARITY
        {
            [StringValue("Cathode")] LD_CathodeGrounded = 0x01,
            [StringValue("Anode")] LD_AnodeGrounded = 0x02,
        }

        internal LaserPolaritySettings()
            :
            base(DeviceSettingsSectionIDs.LaserPolaritySettings, DeviceSettingsUseType.UseEitherSettings,
                "LaserPolaritySettings", ReadWriteOptions.All)
        {
            // Starting value and default are the same, so a new section compares equal to its
            // defaults and ResetSettings leaves it unchanged.
            _defaults = LD_POLARITY.LD_CathodeGrounded;
            _data = LD_POLARITY.LD_CathodeGrounded;
        }

        internal LaserPolaritySettings(LaserPolaritySettings source)
            :
            base(DeviceSettingsSectionIDs.LaserPolaritySettings, DeviceSettingsUseType.UseEitherSettings,
                "LaserPolaritySettings", ReadWriteOptions.All)
        {
            _defaults = LD_POLARITY.LD_CathodeGrounded;
           // The source's polarity is taken while the default is fixed to LD_CathodeGrounded here.
           _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            LaserPolaritySettings src = source as LaserPolaritySettings;
            // A section of another type is silently ignored.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new LaserPolaritySettings(this);
        }

        public LD_POLARITY Polarity
        {
            get { return _data; }
            set { _data = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // The enum is boxed into the log under "Polarity"; nothing is logged when overload
                // is true.
                logCollection.AddOrReplace("Polarity", _data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref LD_POLARITY data,
                                                      LD_POLARITY defaults, bool overrideSettings)
        {
            // If the element is missing, false is returned and data is not touched; otherwise the
            // one attribute is read with the default supplied.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (settingsRoot != null)
            {
                data = this.ReadValue(settingsRoot, "Polarity", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, LD_POLARITY data,
                                                       LD_POLARITY defaults, bool overrideSettings)
        {
            // The write path asks GetChildElement with true, where the read path uses false.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "Polarity", data, defaults);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(LD_POLARITY data, LD_POLARITY defaults)
        {
            // True only when the polarity is LD_CathodeGrounded, by comparing the underlying int
            // values.
            return data.Equals(defaults);
        }
    }
}
