/*
 * Holds the three Int16 gains of a temperature controller's feedback loop in one struct, with
 * defaults of 15 proportional, 4 integral and 60 derivative. The settings framework moves these
 * values between the struct and an XML child element named after this section, and checks them
 * against the defaults through Compare. The XML element names end in "Index" rather than "Gain".
 * Because the data is a struct, each assignment between _data, _defaults and another instance
 * copies all three gains rather than sharing them.
 */
namespace Thorlabs.MotionControl.PrivateInternal.TEC
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Control settings for a Temperature controller.
    /// </summary>
    public class FeedbackLoopSettings : StdDeviceSettings<FeedbackLoopSettings.FeedbackLoopSettingsData>
    {
        #region constructor

        /// <summary>
        /// Forward definition of the SettingsBase type, required for the DeviceSettingsFactory to work.
        /// </summary>
        internal FeedbackLoopSettings()
            : base(
                DeviceSettingsSectionIDs.TECFeedbackLoopSettings,
                DeviceSettingsUseType.UseEitherSettings,
                "FeedbackLoopSettings",
                ReadWriteOptions.All
            )
        {
            // Both constructors build the defaults from the same three constants, so a clone
            // always gets these values as defaults, whatever the source held.
            _defaults = new FeedbackLoopSettingsData()
            {
                ProportionalGain = FeedbackLoopSettings.PROP_GAIN,
                IntegralGain = FeedbackLoopSettings.INT_GAIN,
                DerivativeGain = FeedbackLoopSettings.DIFF_GAIN,
            };

            // Struct assignment copies the values, so later edits through the gain properties
            // change _data but leave _defaults at 15, 4 and 60.
            _data = _defaults;
        }

        internal FeedbackLoopSettings(FeedbackLoopSettings source)
            : base(
                DeviceSettingsSectionIDs.TECFeedbackLoopSettings,
                DeviceSettingsUseType.UseEitherSettings,
                "FeedbackLoopSettings",
                ReadWriteOptions.All
            )
        {
            _defaults = new FeedbackLoopSettingsData()
            {
                ProportionalGain = FeedbackLoopSettings.PROP_GAIN,
                IntegralGain = FeedbackLoopSettings.INT_GAIN,
                DerivativeGain = FeedbackLoopSettings.DIFF_GAIN,
            };

            // Only the current values come from the source, copied by value, so the clone and the
            // source can then be edited independently.
            _data = source._data;
        }

        #endregion

        #region Cloning

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other type, or null, gives null here, and the call then leaves _data
            // unchanged without raising an error.
            FeedbackLoopSettings s = source as FeedbackLoopSettings;
            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new FeedbackLoopSettings(this);
        }
        #endregion

        #region Public Settings Properties

        // Public accessors to the settings data.

        /// <summary>Derivative gain constant</summary>
        public Int16 DerivativeGain {
            get
            {
                return this._data.DerivativeGain;
            }
            set
            {
                // Assigns the field inside _data in place, since _data holds the struct itself;
                // the other two gain setters work the same way.
                this._data.DerivativeGain = value;
            }
        }

        /// <summary>
        /// Integral gain constant
        /// </summary>
        public Int16 IntegralGain {
            get
            {
                return this._data.IntegralGain;
            }
            set
            {
                this._data.IntegralGain = value;
            }
        }
        /// <summary>
        /// Proportional gain constant
        /// </summary>
        public Int16 ProportionalGain {
            get
            {
                return this._data.ProportionalGain;
            }
            set
            {
                this._data.ProportionalGain = value;
            }
        }
        #endregion            

        #region Public methods

        /// <summary>
        /// Writes the Device settings to the event log.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">true to overload the settings</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is logged. The log keys reuse the XML element names,
            // not the property names.
            if (!overload)
            {
                logCollection.AddOrReplace("ProportionalIndex", _data.ProportionalGain);
                logCollection.AddOrReplace("IntegralIndex", _data.IntegralGain);
                logCollection.AddOrReplace("DerivativeIndex", _data.DerivativeGain);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the device settings.
        /// </summary>
        protected internal override Boolean ReadSettings(XmlElement xmlElement, ref FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, Boolean overrideSettings)
        {
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, false);

            // When the section is absent, data keeps whatever the caller passed in and false is
            // returned.
            if (xmlChildElement != null)
            {
                // Because data is passed by ref, these assignments change the caller's struct one
                // field at a time; each read is given the matching default gain.
                data.IntegralGain = this.ReadValue<Int16>(xmlChildElement, "IntegralIndex", defaults.IntegralGain);
                data.ProportionalGain = this.ReadValue<Int16>(xmlChildElement, "ProportionalIndex", defaults.ProportionalGain);
                // Unlike the other two gains, the derivative read also passes the name
                // "DifferentialIndex" to ReadValue.
                data.DerivativeGain = this.ReadValue<Int16>(xmlChildElement, "DerivativeIndex", defaults.DerivativeGain, "DifferentialIndex");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the device settings.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, Boolean overrideSettings)
        {
            // Passes true where ReadSettings passes false; the null check below still guards the
            // writes.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, true);

            if (xmlChildElement != null)
            {
                // Each gain is written with its default alongside, under the same names
                // ReadSettings reads, so a written section reads back into the same three fields.
                this.WriteValue(xmlChildElement, "DerivativeIndex", data.DerivativeGain, defaults.DerivativeGain);
                this.WriteValue(xmlChildElement, "IntegralIndex", data.IntegralGain, defaults.IntegralGain);
                this.WriteValue(xmlChildElement, "ProportionalIndex", data.ProportionalGain, defaults.ProportionalGain);
            }
        }

        /// <summary>
        /// Resets these settings to default.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Copies the default struct into _data, so a reset restores 15, 4 and 60 even after
            // the properties have changed the current values.
            this._data = _defaults;
        }

        /// <summary>
        /// Compares the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults)
        {
            // Uses the struct's value equality, so the result is true only when all three gains
            // match; for example, 15, 4, 61 against the defaults 15, 4, 60 gives false.
            return data.Equals(defaults);
        }
        #endregion

        #region Private Data (private members and structures)

        /// <summary>
        /// The PROP_GAIN contant
        /// </summary>
        private const short PROP_GAIN = 15;
        /// <summary>
        /// The INT_GAIN constant
        /// </summary>
        private const short INT_GAIN = 4;
        /// <summary>
        /// The DIFF_GAIN constant
        /// </summary>
        private const short DIFF_GAIN = 60;

        /// <summary>
        /// The settings structure that holds this data.
        /// </summary>
        public struct FeedbackLoopSettingsData
        {
            /// <summary>
            /// The derivative gain
            /// </summary>
            public Int16 DerivativeGain;
            /// <summary>
            /// The integral gain
            /// </summary>
            public Int16 IntegralGain;
            /// <summary>
            /// The proportional gain
            /// </summary>
            public Int16 ProportionalGain;
        }
        #endregion Private Data
    }
}
