using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Channels = Thorlabs.MotionControl.PrivateInternal.InertiaMotor.InertiaMotor.Channels;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    #region Enums
    /// <summary>
    /// Holds the setup of the two trigger lines: the channel, mode and polarity of each. The data
    /// is a struct, so every assignment of _data or _defaults copies it by value.
    /// </summary>
    public class TriggerConfigSettings : StdDeviceSettings<TriggerConfigSettings.TriggerConfigSettingssData>
    {
        /// <summary> Defines the trigger mode. </summary>	
        public enum KIM_TrigModes : short
        {
            /// <summary> trigger disabled. </summary>	
            Trig_Disabled = 0x00, //!< Input mode; Not used, Output mode; Logic level zero.

            /// <summary> Input mode; GPI default to relative move trigger, Output mode; GPO General Purpose output logic one. </summary>
            Trig_In_GPI = 0x01,

            /// <summary> Input mode; Each trigger results in move one step, Output mode; Set when a relative move is in progress. </summary>	
            Trig_InRelativeMove = 0x02,

            /// <summary> Input mode; Each trigger results in move to absolute position, Output mode; Set when absolute move in progress. </summary>	
            Trig_InAbsoluteMove = 0x03,

            /// <summary> Input mode; Each trigger resets the counter to the default (zero) position. </summary>
            Trig_InResetCount = 0x04,

            /// <summary> Output mode; General Purpose output logic zero. </summary>	
            Trig_Out_GP0 = 0x0A,

            /// <summary> Output mode; Set when a move is in progress. </summary>	
            Trig_Out_InMotion = 0x0B,

            /// <summary> Output mode; Set when reach max velocity reached during move. </summary>	
            Trig_Out_AtMaxVelocity = 0x0C,

            /// <summary> Output mode; One pulse on position step in positive direction. </summary>	
            Trig_Out_PosStepFwd = 0x0D,

            /// <summary> Output mode; One pulse on position step in negative direction. </summary>	
            Trig_Out_PosStepRev = 0x0E,

            /// <summary> Output mode; One pulse on any position step..</summary>	
            Trig_Out_PosStepBoth = 0x0F,

            /// <summary> Output mode; Set while in the forward limit. </summary>	
            Trig_Out_AtFwdLimit = 0x10,

            /// <summary> Output mode; Set while in the reverse limit. </summary>	
            Trig_Out_AtRevLimit = 0x11,

            /// <summary> Output mode; Set while in the either limit.</summary>	
            Trig_Out_AtEitherLimit = 0x12
        };

        /// <summary> Defines the trigger polarity. </summary>	
        public enum KIM_TrigPolarities : short
        {
            /// <summary> Active high i.e. high input = trigger for IN, On = high for out.</summary>	
            Trig_High = 0x01,

            /// <summary> Active low i.e. low input = trigger for IN, On = low for out. </summary>	
            Trig_Low = 0x02
        };


        /// <summary>
        /// Structure to handle settings for Inertia Motors
        /// </summary>
        public struct TriggerConfigSettingssData
        {
            /// <summary>The trigger 1 channel. </summary>	
            public Channels TrigChannel1;
            /// <summary>The trigger 2 channel. </summary>	
            public Channels TrigChannel2;
            /// <summary>Configures the trigger 1 mode.. </summary>	
            public KIM_TrigModes Trig1Mode;
            /// <summary>Configures the trigger 1 polarity.. </summary>	
            public KIM_TrigPolarities Trig1Polarity;
            /// <summary>Configures the trigger 2 mode.. </summary>	
            public KIM_TrigModes Trig2Mode;
            /// <summary>Configures the trigger 2 polarity.. </summary>	
            public KIM_TrigPolarities Trig2Polarity;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerConfigSettings" /> class.
        /// </summary>
        internal TriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.InertialMotorTriggerConfigSettings, DeviceSettingsUseType.UseEitherSettings, "TriggerConfigSettings",
                ReadWriteOptions.All)
        {
            // Set the default values for this.
            _defaults.TrigChannel1 = Channels.Channel1;
            // Both triggers default to disabled and active-high, and both point at Channel1.
            _defaults.Trig1Mode = KIM_TrigModes.Trig_Disabled;
            _defaults.Trig1Polarity = KIM_TrigPolarities.Trig_High;
            _defaults.TrigChannel2 = Channels.Channel1;
            _defaults.Trig2Mode = KIM_TrigModes.Trig_Disabled;
            _defaults.Trig2Polarity = KIM_TrigPolarities.Trig_High;
            // A struct copy, so _data and _defaults stay separate afterwards.
            _data = _defaults;
        }

        internal TriggerConfigSettings(TriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.InertialMotorTriggerConfigSettings, DeviceSettingsUseType.UseEitherSettings, "TriggerConfigSettings",
                ReadWriteOptions.All)
        {
            // Set the default values for this.
            _defaults.TrigChannel1 = Channels.Channel1;
            _defaults.Trig1Mode = KIM_TrigModes.Trig_Disabled;
            _defaults.Trig1Polarity = KIM_TrigPolarities.Trig_High;
            _defaults.TrigChannel2 = Channels.Channel1;
            _defaults.Trig2Mode = KIM_TrigModes.Trig_Disabled;
            _defaults.Trig2Polarity = KIM_TrigPolarities.Trig_High;
            // The struct is copied by value, giving the clone its own data.
            _data = source._data;
        }

        #endregion

        #region ISettingsData Members

        /// <summary>
        /// Copies the data from the source object.
        /// </summary>
        /// <param name="source">The source data must be of type TriggerConfigSettings.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            TriggerConfigSettings src = source as TriggerConfigSettings;
            if (src != null)
            {
                // Copied by value. A source of any other type leaves _data unchanged.
                _data = src._data;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Returns a cloned copy of the data.</returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerConfigSettings(this);
        }

        /// <summary>
        /// The TrigChannel1 property.
        /// </summary>
        public Channels TrigChannel1
        {
            get { return _data.TrigChannel1; }
            // Writes straight into the _data field. It must not go through a local copy of the
            // struct, or the change would be lost.
            set { _data.TrigChannel1 = value; }
        }

        /// <summary>
        /// The TrigChannel2 property.
        /// </summary>
        public Channels TrigChannel2
        {
            get { return _data.TrigChannel2; }
            set { _data.TrigChannel2 = value; }
        }

        /// <summary>
        /// The Trig1Mode property.
        /// </summary>
        public KIM_TrigModes Trig1Mode
        {
            get { return _data.Trig1Mode; }
            set { _data.Trig1Mode = value; }
        }

        /// <summary>
        /// The Trig1Polarity property.
        /// </summary>
        public KIM_TrigPolarities Trig1Polarity
        {
            get { return _data.Trig1Polarity; }
            set { _data.Trig1Polarity = value; }
        }

        /// <summary>
        /// The Trig2Mode property.
        /// </summary>
        public KIM_TrigModes Trig2Mode
        {
            get { return _data.Trig2Mode; }
            set { _data.Trig2Mode = value; }
        }

        /// <summary>
        /// The Trig2Polarity property.
        /// </summary>
        public KIM_TrigPolarities Trig2Polarity
        {
            get { return _data.Trig2Polarity; }
            set { _data.Trig2Polarity = value; }
        }

        /// <summary>
        /// Logs the settings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if true, only write the healthiness information if there is an
        ///             overload condition</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // There is no healthiness to report, this only applies to system level device settings.
            if (!overload)
            {
                // Enum values are stored as enum objects, not numbers.
                logCollection.AddOrReplace("Trigger1Channel", _data.TrigChannel1);
                logCollection.AddOrReplace("Trigger1Mode", _data.Trig1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trig1Polarity);
                logCollection.AddOrReplace("Trigger2Channel", _data.TrigChannel2);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trig2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trig2Polarity);
            }
        }

        #endregion

        #region Internal Methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerConfigSettingssData data, TriggerConfigSettingssData defaults, bool overrideSettings)
        {
            // With false, a missing section leaves data as it was and returns false.
            XmlElement tmpElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (tmpElement != null)
            {
                // Absent values fall back to the defaults passed in. The names must match the ones
                // written in WriteSettings.
                data.Trig1Mode = ReadValue(tmpElement, "Trigger1Mode", defaults.Trig1Mode);
                data.Trig1Polarity = ReadValue(tmpElement, "Trigger1Polarity", defaults.Trig1Polarity);
                data.TrigChannel1 = ReadValue(tmpElement, "Trigger1Channel", defaults.TrigChannel1);
                data.Trig2Mode = ReadValue(tmpElement, "Trigger2Mode", defaults.Trig2Mode);
                data.Trig2Polarity = ReadValue(tmpElement, "Trigger2Polarity", defaults.Trig2Polarity);
                data.TrigChannel2 = ReadValue(tmpElement, "Trigger2Channel", defaults.TrigChannel2);
                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, TriggerConfigSettingssData data, TriggerConfigSettingssData defaults, bool overrideSettings)
        {
            XmlElement tmpElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (tmpElement != null)
            {
                // The names match ReadSettings. The meaning of the last argument of 0x04 belongs
                // to WriteValue and is not shown in this class.
                WriteValue(tmpElement, "Trigger1Mode", data.Trig1Mode, defaults.Trig1Mode, 0x04);
                WriteValue(tmpElement, "Trigger1Polarity", data.Trig1Polarity, defaults.Trig1Polarity, 0x04);
                WriteValue(tmpElement, "Trigger1Channel", data.TrigChannel1, defaults.TrigChannel1, 0x04);
                WriteValue(tmpElement, "Trigger2Mode", data.Trig2Mode, defaults.Trig2Mode, 0x04);
                WriteValue(tmpElement, "Trigger2Polarity", data.Trig2Polarity, defaults.Trig2Polarity, 0x04);
                WriteValue(tmpElement, "Trigger2Channel", data.TrigChannel2, defaults.TrigChannel2, 0x04);
            }
        }

        protected internal override void ResetSettings()
        {
            // A struct copy restores all six fields at once.
            _data = _defaults;
        }

        protected internal override bool Compare(TriggerConfigSettingssData data, TriggerConfigSettingssData defaults)
        {
            // ValueType.Equals compares the fields of both structs, so this is true only when all
            // six match the defaults.
            return data.Equals(defaults);
        }

        #endregion
    }
}
