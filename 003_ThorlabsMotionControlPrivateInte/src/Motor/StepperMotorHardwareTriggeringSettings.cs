using System;
using System.Collections.Generic;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    // Only a single use type is currently supported for HardwareTrigger options.
    /// <summary> Stepper motor Hardware Triggering Settings.</summary>
    public class StepperMotorHardwareTriggeringSettings : StdDeviceSettings<StepperMotorHardwareTriggeringSettings.StepperHardwareTriggeringSettingssData>
    {
        /// <summary> Internal trigger options. Only a single use type is currently supported for HardwareTrigger options.</summary>
        public enum TriggerActionMode : int
        {   
            /// <summary>
            /// These values are distinct bits, but only one action is stored in ActionMode at a
            /// time.
            /// </summary>
            MoveRelative    = 0x00000010, 
            MoveAbsolute    = 0x00000020, 
            Home            = 0x00000040, 
        };
        /// <summary> Internal trigger options. Only a single use type is currently supported for HardwareTrigger options.</summary>
        public enum TriggerEnableMode : int
        {
            Disabled        = 0x00000000, // no trigger actions
            TrigInEnabled   = 0x00000001, // enable TRIG IN
            TrigOutEnabled  = 0x00000002, // enable TRIG OUT
            /// <summary>
            /// TrigInOutEnabled is the bitwise OR of the two single enables, so it has the value 3.
            /// </summary>
            TrigInOutEnabled = TrigInEnabled | TrigOutEnabled // enable both
        };

        /// <summary> Internal settings data struct. </summary>
        public struct StepperHardwareTriggeringSettingssData
        {
            /// <summary> Triggering modes.</summary>
            public TriggerEnableMode TriggerEnable;

            /// <summary> Actions that trigger a move</summary>
            public TriggerActionMode ActionMode;

            /// <summary> Target for move absolute (in distance units).</summary>
            public decimal MoveToTarget;

            /// <summary> Target for move relative (in distance units).</summary>
            public decimal MoveRelativeTarget;
        }
        #region Constructors
        /// <summary> Constructs the settings for Stepper motor Hardware Triggering Settings.</summary>       
        internal StepperMotorHardwareTriggeringSettings()
            : base(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings,
                    DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                    "StepperHardwareTriggereing",
                    ReadWriteOptions.All)
        {
            // Default values: triggering is off, the action is a relative move of 0.1 distance
            // units, and the absolute target is 0.
            StepperHardwareTriggeringSettingssData defaults = new StepperHardwareTriggeringSettingssData { };
            defaults.TriggerEnable = TriggerEnableMode.Disabled;
            defaults.ActionMode = TriggerActionMode.MoveRelative;
            defaults.MoveToTarget = 0;
            defaults.MoveRelativeTarget = new decimal(0.1);
            // _defaults is kept apart from _data so ResetSettings and the override comparison can
            // still see the defaults after _data changes.
            _defaults = defaults;
            _data = _defaults;
        }

        /// <summary> Constructs the Stepper motor Hardware Triggering settings from another one supplied.</summary>       
        /// <remarks> This constructor is called by the Clone method.</remarks>
        internal StepperMotorHardwareTriggeringSettings(StepperMotorHardwareTriggeringSettings source)
            : base(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings,
                    DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                    "StepperHardwareTriggereing",
                    ReadWriteOptions.All)
        {
            // The defaults are set again here instead of being copied from the source, so a
            // clone's defaults are always the built-in values.
            StepperHardwareTriggeringSettingssData defaults = new StepperHardwareTriggeringSettingssData { };
            defaults.TriggerEnable = TriggerEnableMode.Disabled;
            defaults.ActionMode = TriggerActionMode.MoveRelative;
            defaults.MoveToTarget = 0;
            defaults.MoveRelativeTarget = new decimal(0.1);
            _defaults = defaults;
            // _data is a struct, so this assignment copies the source values and the clone does
            // not share them.
            _data = source._data;
        }
        #endregion
        // Overides of base class
        #region
        /// <summary> Copies the stepper motor settings from another one supplied.</summary>       
        /// <param name="source">The source settings collection to copy from.</param>       
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            StepperMotorHardwareTriggeringSettings sourceStepper = source as StepperMotorHardwareTriggeringSettings;
            // A source of any other section type is ignored and _data is left unchanged.
            if (sourceStepper != null)
            {
                _data = sourceStepper._data;
            }
        }
        /// <summary> Clone the settings.</summary>       
        internal override DeviceSettingsSectionBase Clone()
        {
            return new StepperMotorHardwareTriggeringSettings(this);
        }

        // Public properties accessors. Instrument specific names used for serialisation.
        /// <summary> Trigger Enable Mode.</summary>
        public TriggerEnableMode TriggerEnable
        {
            get { return _data.TriggerEnable; }
            set { _data.TriggerEnable = value; }
        }
        /// <summary> Action Mode.</summary>
        public TriggerActionMode ActionMode
        {
            get { return _data.ActionMode; }
            set { _data.ActionMode = value; }
        }
        /// <summary> Target to Move To.</summary>
        public decimal MoveToTarget
        {
            get { return _data.MoveToTarget; }
            set { _data.MoveToTarget = value; }
        }
        /// <summary> Target to Move Relative.</summary>
        public decimal MoveRelativeTarget
        {
            get { return _data.MoveRelativeTarget; }
            set { _data.MoveRelativeTarget = value; }
        }

        /// <summary> Logging for the settings</summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("TriggerEnable", _data.TriggerEnable);
                logCollection.AddOrReplace("ActionMode", _data.ActionMode);
                logCollection.AddOrReplace("MoveToTarget", _data.MoveToTarget);
                logCollection.AddOrReplace("MoveRelativeTarget", _data.MoveRelativeTarget);
            }
        }
        // Overides of standard base class generic functions.
        protected internal override bool ReadSettings(XmlElement xmlElement, ref StepperHardwareTriggeringSettingssData data, StepperHardwareTriggeringSettingssData defaults, bool overrideSettings)
        {   // Parse the XML element...
            // A missing child element leaves data unchanged and returns false; a present element
            // with missing values falls back to each default.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name);
            if (childElement != null)
            {
                // Read the individual settings.
                data.TriggerEnable = ReadValue<TriggerEnableMode>(childElement, "TriggerEnable", defaults.TriggerEnable);
                data.ActionMode = ReadValue<TriggerActionMode>(childElement, "ActionMode", defaults.ActionMode);
                data.MoveToTarget = ReadValue<decimal>(childElement, "MoveToTarget", defaults.MoveToTarget);
                // A missing entry takes its value from defaults, not from the current data, so a
                // partial element resets the absent fields.
                data.MoveRelativeTarget  = ReadValue<decimal>(childElement, "MoveRelativeTarget", defaults.MoveRelativeTarget);
                return true;
            }
            return false;
        }
        protected internal override void WriteSettings(XmlElement xmlElement, StepperHardwareTriggeringSettingssData data, StepperHardwareTriggeringSettingssData defaults, bool overrideSettings)
        {   // Parse the XML element...
            // The child element is created if it is absent, so writing always produces the section
            // element.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (childElement != null)
            {
                // Each value is written alongside its default; the 4 is passed the same way for
                // enum and decimal values.
                WriteValue(childElement, "TriggerEnable", data.TriggerEnable, defaults.TriggerEnable, 4);
                WriteValue(childElement, "ActionMode", data.ActionMode, defaults.ActionMode, 4);
                WriteValue(childElement, "MoveToTarget", data.MoveToTarget, defaults.MoveToTarget, 4);
                WriteValue(childElement, "MoveRelativeTarget", data.MoveRelativeTarget, defaults.MoveRelativeTarget, 4);
            }
        }
        protected internal override void ResetSettings()
        {   // Clasic default case
            // Resets the triggering data to the constructor defaults.
            _data = _defaults;
        }
        // Compares the settings portion of the data to see if is the same as the default values.
        protected internal override bool Compare(StepperMotorHardwareTriggeringSettings.StepperHardwareTriggeringSettingssData data, StepperMotorHardwareTriggeringSettings.StepperHardwareTriggeringSettingssData defaults)
        {   // Short cut...
            // Uses the struct's field-by-field equality. Decimal equality compares by value, so
            // 0.1 and 0.10 count as equal.
            return data.Equals(defaults);
        }
        internal StepperHardwareTriggeringSettingssData Data() { return _data; }
        #endregion      
    }
}
