using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Modes and polarities for the two trigger ports, stored in the KCubeTriggerConfig section.
    /// </summary>
    public class KCubeTriggerSettings : StdDeviceSettings<KCubeTriggerSettings.KCubeTriggerSettingsData>
    {
        #region EnumsDataTypes

        /// <summary>
        /// The numbers are sent to the device as shorts, so they must stay as they are. Input modes
        /// sit at 0x01 to 0x03 and output modes at 0x0A and up.
        /// </summary>
        public enum KNA_TriggerPortMode : short
        {
            KNA_TrigDisabled         = 0x00,  // Trigger is disabled while remaining adhering to the selected polarity
            KNA_TrigIn_Input         = 0x01,  // Trigger Input to control the NanoTrak circle and tracking processes. The PZ end of stroke signals are also placed on the trigger line while the drive is enabled for monitoring purposes with output priority.
            KNA_TrigIn_Track         = 0x02,  // Trigger Input for Tracking Process
            KNA_TrigIn_Home          = 0x03,  // Trigger Input for Center Search Process
            KNA_TrigOut_Output       = 0x0A,  // Trigger Output controlled by the local control software.The PZ end of stroke signals are also placed on the trigger line while the drive is enabled for monitoring purposes with output priority.
            KNA_TrigOut_TrackingActive = 0x0B, // Trigger Output Driven by internal signal (high when tracking enabled)
            KNA_TrigNotAvailable     = 0x80, // Trigger Disabled for trigger line.The PZ end of stroke signals are also placed on the trigger line while the drive is enabled for monitoring purposes with output priority.
        }

        /// <summary>
        /// Polarity has no zero member. High is the default for both ports.
        /// </summary>
        public enum KNA_TriggerPortPolarity : short
        {
            KNA_TrigPolarityHigh     = 0x01,  // Trigger Input Polarity High (specified from device), Trigger output for Track / Input (high for tracking active)
            KNA_TrigPolarityLow      = 0x02,  // Trigger Input Polarity Low, Trigger Output for Track / Input (Low for tracking active)
        }

        /// <summary>
        /// Compare uses struct value equality over these four fields, so a new field takes part
        /// automatically.
        /// </summary>
        public struct KCubeTriggerSettingsData
        {
            public KNA_TriggerPortMode Trigger1Mode;
            public KNA_TriggerPortPolarity Trigger1Polarity;
            public KNA_TriggerPortMode Trigger2Mode;
            public KNA_TriggerPortPolarity Trigger2Polarity;
        }

        #endregion // EnumsDataTypes

        #region Constructors

        /// <summary>
        /// Both ports default to disabled with high polarity. The data starts as a copy of the
        /// defaults.
        /// </summary>
        internal KCubeTriggerSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings
                  , "KCubeTriggerConfig", StdDeviceSettings<KCubeTriggerSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new KCubeTriggerSettingsData
            {
                Trigger1Mode = KNA_TriggerPortMode.KNA_TrigDisabled,
                Trigger1Polarity = KNA_TriggerPortPolarity.KNA_TrigPolarityHigh,
                Trigger2Mode = KNA_TriggerPortMode.KNA_TrigDisabled,
                Trigger2Polarity = KNA_TriggerPortPolarity.KNA_TrigPolarityHigh
            };
            _data = _defaults;
        }


        /// <summary>
        /// Defaults are rebuilt rather than taken from the source, while the current data is copied
        /// by value from it.
        /// </summary>
        internal KCubeTriggerSettings(KCubeTriggerSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings
                  , "KCubeTriggerConfig", StdDeviceSettings<KCubeTriggerSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new KCubeTriggerSettingsData
            {
                Trigger1Mode = KNA_TriggerPortMode.KNA_TrigDisabled,
                Trigger1Polarity = KNA_TriggerPortPolarity.KNA_TrigPolarityHigh,
                Trigger2Mode = KNA_TriggerPortMode.KNA_TrigDisabled,
                Trigger2Polarity = KNA_TriggerPortPolarity.KNA_TrigPolarityHigh
            };
            _data = source._data;
        }

        #endregion // Constructors

        #region Internal methods

        /// <summary>
        /// Only the trigger data is copied. A source of another type leaves this section unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubeTriggerSettings src = source as KCubeTriggerSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeTriggerSettings(this);
        }

        #endregion // Internal methods

        #region Public methods

        public KNA_TriggerPortMode Trigger1Mode
        {
            get { return _data.Trigger1Mode; }
            set { _data.Trigger1Mode = value; }
        }

        public KNA_TriggerPortPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set { _data.Trigger1Polarity = value; }
        }

        public KNA_TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set { _data.Trigger2Mode = value; }
        }

        public KNA_TriggerPortPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set { _data.Trigger2Polarity = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if(!overload)
            {
                logCollection.AddOrReplace("Trigger1Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trigger2Polarity);
            }
        }

        #endregion // Public methods

        #region Protected Overridden Methods

        /// <summary>
        /// Returns false when the section element is absent. Each missing element falls back to its
        /// value in defaults, which may be the current data when overrideSettings is set.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeTriggerSettingsData data, KCubeTriggerSettingsData defaults, bool overrideSettings)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name);
            if (xmlSectionElement != null)
            {
                data.Trigger1Mode = ReadValue(xmlSectionElement, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue(xmlSectionElement, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue(xmlSectionElement, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue(xmlSectionElement, "Trigger2Polarity", defaults.Trigger2Polarity);

                return true;
            }
            return false;
        }

        /// <summary>
        /// GetChildElement with true creates the section when it is not present, so calling this
        /// always leaves a section element in the XML.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeTriggerSettingsData data, KCubeTriggerSettingsData defaults, bool overrideSettings)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name, true);
            if (xmlSectionElement != null)
            {
                WriteValue(xmlSectionElement, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(xmlSectionElement, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                WriteValue(xmlSectionElement, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(xmlSectionElement, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
            }
        }

        /// <summary>
        /// Restores both ports to disabled with high polarity.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field value equality. A true result means nothing differs from the defaults.
        /// </summary>
        protected internal override bool Compare(KCubeTriggerSettingsData data, KCubeTriggerSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        #endregion // Protected Overriden Methods

        #region Unit Testing

        internal KCubeTriggerSettingsData Data()
        {
            return _data;
        }

        #endregion // Unit Testing
    }
}
