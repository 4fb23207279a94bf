/*
 * Public view over hardware trigger settings. The public trigger enums are cast to and from the
 * wrapped object's nested enums by numeric value. The move targets pass through as decimals under
 * names that differ from the wrapped members. PropertyList delegates to the wrapped object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class HardwareTriggeringSettings: DeviceSettingsSectionBase
    {
        #region Fields
        private PrivateInternal.Motor.HardwareTriggeringSettings _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// Unlike the other settings wrappers, this constructor is public. It passes the wrapped
        /// settings' UseType to the base class.
        /// </summary>
        public HardwareTriggeringSettings(PrivateInternal.Motor.HardwareTriggeringSettings settings):base(settings.UseType)
        {
            this._internal = settings;
        }
        #endregion

        #region Properties
        public TriggerInputEnable InputTrigger
        {
            // The cast keeps the number unchanged, so the public enum values must equal those of
            // the wrapped enum.
            get { return (HardwareTriggeringSettings.TriggerInputEnable)this._internal.InputTrigger; }
            set { this._internal.InputTrigger = (PrivateInternal.Motor.HardwareTriggeringSettings.TriggerInputEnable)value; }  
        }

        public TriggerOutputEnable OutputTrigger
        {
            get { return (HardwareTriggeringSettings.TriggerOutputEnable)this._internal.OutputTrigger; }
            set { this._internal.OutputTrigger = (PrivateInternal.Motor.HardwareTriggeringSettings.TriggerOutputEnable)value; }  
        }

        public Decimal MoveAbsolutePosition
        {
            // MoveAbsolutePosition maps to MoveToTarget, and MoveRelativeDistance below maps to
            // MoveRelativeTarget.
            get { return this._internal.MoveToTarget; }
            set { this._internal.MoveToTarget = value; }  
        }

        public Decimal MoveRelativeDistance
        {
            get { return this._internal.MoveRelativeTarget; }
            set { this._internal.MoveRelativeTarget = value; }  
        }
        #endregion

        #region Public Methods
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion

        #region Enums
        /// <summary>
        /// Each move type comes as a Fall/Rise pair whose values differ only in the lowest bit:
        /// 0x02/0x03 relative, 0x04/0x05 absolute, 0x08/0x09 home, with the odd value meaning Rise.
        /// </summary>
        public enum TriggerInputEnable
        {
        [StringValue("Disabled")]
            Input_Disabled   = 0,
        [StringValue("Relative move (Fall)")]
            RelativeMoveHL   = 0x02,
        [StringValue("Relative move (Rise)")]
            RelativeMoveLH   = 0x03,
        [StringValue("Absolute move (Fall)")]
            AbsoluteMoveHL   = 0x04,
        [StringValue("Absolute move (Rise)")]
            AbsoluteMoveLH   = 0x05,
        [StringValue("Move home (Fall)")]
            HomeMoveHL       = 0x08,
        [StringValue("Move home (Rise)")]
            HomeMoveLH       = 0x09,
        }

        /// <summary>
        /// The upper bits pick the event: 0x20 in motion, 0x40 move completed, 0x80 at maximum
        /// velocity. Adding 0x10 turns the Low form into the High form, so 0x20 becomes 0x30.
        /// </summary>
        public enum TriggerOutputEnable
        {
        [StringValue("Disabled")]
            Output_Disabled = 0,
        [StringValue("In motion (Low)")]
            InMotionLO      = 0x20,
        [StringValue("In motion (High)")]
            InMotionHI      = 0x30,
        [StringValue("Move completed (Low)")]
            MoveCompleteLO  = 0x40,
        [StringValue("Move completed (High)")]
            MoveCompleteHI  = 0x50,
        [StringValue("At maximum velocity (Low)")]
            MaxVelocityLO   = 0x80,
        [StringValue("At maximum velocity (High)")]
            MaxVelocityHI   = 0x90,
        }
        #endregion
    }
}
