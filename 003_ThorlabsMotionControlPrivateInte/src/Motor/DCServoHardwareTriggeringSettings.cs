namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.PrivateInternal.Internal;

    /// <summary>
    /// Device settings manager for DC servo hardware triggering settings. 
    /// </summary>
    public class DCServoHardwareTriggeringSettings : StdDeviceSettings<DCServoHardwareTriggeringSettings.DCServoHardwareTriggeringSettingssData>
    {
        #region local variables
        /// <summary>
        /// TrigInOutEnabled (0x03) is the bitwise OR of TrigInEnabled (0x01) and TrigOutEnabled
        /// (0x02). Any new value must keep this bit layout.
        /// </summary>
        public enum TriggerEnableMode : int {
            Disabled            = 0x00,
            TrigInEnabled       = 0x01,
            TrigOutEnabled      = 0x02,
            TrigInOutEnabled    = 0x03
        };

        /// <summary>
        /// Each action occupies its own bit above the enable bits (0x10, 0x20, 0x40), so the two
        /// enums never share a bit.
        /// </summary>
        public enum TriggerActionMode : int {
            MoveRelative    = 0x10,
            MoveAbsolute    = 0x20,
            Home            = 0x40
        };

        /// <summary>
        /// Values persist under their field names. Renaming a field changes nothing on disk, but
        /// renaming an XML key breaks existing files.
        /// </summary>
        public struct DCServoHardwareTriggeringSettingssData
        {
            public TriggerEnableMode    TriggerEnable;
            public TriggerActionMode    ActionMode;
            public decimal              MoveToTarget;
            public decimal              MoveRelativeTarget;
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        internal DCServoHardwareTriggeringSettings()
            : base
              (
                  DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings,
                  DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                  "DCServoHardwareTriggereing",
                  ReadWriteOptions.All
              )
        {
            // Factory state: triggers disabled, relative move of 0.1 and absolute target 0. With
            // triggers disabled the targets have no effect until enabled.
            _defaults = new DCServoHardwareTriggeringSettingssData()
            {
                TriggerEnable = TriggerEnableMode.Disabled,
                ActionMode = TriggerActionMode.MoveRelative,
                MoveToTarget = 0.0M,
                MoveRelativeTarget = 0.1M
            };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source object.</param>
        internal DCServoHardwareTriggeringSettings(DCServoHardwareTriggeringSettings source)
            : base
            (
                DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings,
                DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                "DCServoHardwareTriggereing",
                ReadWriteOptions.All
            )
        {
            _defaults = new DCServoHardwareTriggeringSettingssData()
            {
                TriggerEnable = TriggerEnableMode.Disabled,
                ActionMode = TriggerActionMode.MoveRelative,
                MoveToTarget = 0.0M,
                MoveRelativeTarget = 0.1M
            };
            // Only the data comes from the source. Both constructors must keep identical defaults.
            _data = source._data;
        }

        /// <summary>
        /// Copy to this object.
        /// </summary>
        /// <param name="source">Source object.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A non-matching source leaves this object unchanged.
            DCServoHardwareTriggeringSettings src = source as DCServoHardwareTriggeringSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns><see cref="DeviceSettingsSectionBase"/></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DCServoHardwareTriggeringSettings(this);
        }


        #region Device Settings

        //Set and get the Hardware trigger settings for the DC Servo motor movement. 
        public TriggerEnableMode TriggerEnable
        {
            get
            {
                return _data.TriggerEnable;
            }
            set
            {
                _data.TriggerEnable = value;
            }
        }

        //Set and get the action to performed when a trigger occurs.
        public TriggerActionMode ActionMode
        {
            get
            {
                return _data.ActionMode;
            }
            set
            {
                _data.ActionMode = value;
            }
        }

        //The absolute position to move to when a trigger occurs (ie if IO output triggered when reach a position)
        public decimal MoveToTarget
        {
            get
            {
                return _data.MoveToTarget;
            }
            set
            {
                _data.MoveToTarget = value;
            }
        }

        //The Distance of the move when a trigger occurs
        public decimal MoveRelativeTarget
        {
            get
            {
                return _data.MoveRelativeTarget;
            }
            set
            {
                _data.MoveRelativeTarget = value;
            }
        }

        #endregion

        #region DeviceSettingsSectionBase implementation

        /// <summary>
        /// Log our settings to the provided log collection.
        /// </summary>
        /// <param name="logCollection"><see cref="Dictionary<string, object>"/> of settings to be logged.</param>
        /// <param name="overload">When <c>true</c> add "overload" to the name of the device being logged.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Enums are logged as enum values, not as their raw numbers.
            if (!overload)
            {
                logCollection.AddOrReplace("TriggerEnable", _data.TriggerEnable);
                logCollection.AddOrReplace("ActionMode", _data.ActionMode);
                logCollection.AddOrReplace("MoveToTarget", _data.MoveToTarget);
                logCollection.AddOrReplace("MoveRelativeTarget", _data.MoveRelativeTarget);
            }
        }


        /// <summary>
        /// Parse xml to get our settings.
        /// </summary>
        /// <param name="xmlElement">xml section that contains our settings information.</param>
        /// <param name="data">Current settings</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set all members are updated with a value either from settings or default</param>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DCServoHardwareTriggeringSettingssData data, DCServoHardwareTriggeringSettingssData defaults, bool overrideSettings)
        {
            // Missing section: false is returned and the current data is kept.
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if (element != null)
            {
                // Enum fields are read through the generic reader with their enum defaults as
                // fallback.
                data.TriggerEnable = ReadValue<TriggerEnableMode>(element, "TriggerEnable", defaults.TriggerEnable);
                data.ActionMode = ReadValue<TriggerActionMode>(element, "ActionMode", defaults.ActionMode);
                data.MoveToTarget = ReadValue<decimal>(element, "MoveToTarget", defaults.MoveToTarget);
                data.MoveRelativeTarget = ReadValue<decimal>(element, "MoveRelativeTarget", defaults.MoveRelativeTarget);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Write our settings to XML.
        /// </summary>
        /// <param name="xmlElement">xml section that will hold our our settings.</param>
        /// <param name="data">Current data</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set then write all information.</param>
        protected internal override void WriteSettings(XmlElement xmlElement, DCServoHardwareTriggeringSettingssData data, DCServoHardwareTriggeringSettingssData defaults, bool overrideSettings)
        {
            // Always yields an element to write into, creating it when missing.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                // Enums are written through the generic writer, typed to match the ReadValue calls
                // above so a round trip restores the same value.
                WriteValue<TriggerEnableMode>(element, "TriggerEnable", data.TriggerEnable, defaults.TriggerEnable);
                WriteValue<TriggerActionMode>(element, "ActionMode", data.ActionMode, defaults.ActionMode);
                WriteValue(element, "MoveToTarget", data.MoveToTarget, defaults.MoveToTarget);
                WriteValue(element, "MoveRelativeTarget", data.MoveRelativeTarget, defaults.MoveRelativeTarget);
            }
        }

        /// <summary>
        /// Reset all settings back to factory defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }


        /// <summary>
        /// Compare current data to provided data.
        /// </summary>
        /// <param name="data">Data being compared to current data.</param>
        /// <param name="defaults">Default data</param>
        /// <returns></returns>
        protected internal override bool Compare(DCServoHardwareTriggeringSettingssData data, DCServoHardwareTriggeringSettingssData defaults)
        {
            // Equality covers all four fields, including both targets, even when triggering is
            // disabled.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Returns a struct copy.
        /// </summary>
        internal DCServoHardwareTriggeringSettingssData Data()
        {
            return _data;
        }


        #endregion

    }
}
