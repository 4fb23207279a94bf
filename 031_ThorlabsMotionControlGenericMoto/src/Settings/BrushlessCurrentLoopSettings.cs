/*
 * Public view over the current-loop settings held by a BrushlessCurrentLoopSettingsBase. Every
 * property reads and writes through _internal.Data(), so this class stores no values of its own
 * besides that reference. Phase translates between the public PhaseTypes enum and
 * MOT_CurrentLoopPhases by a plain numeric cast. PhaseStr turns the phase into display text.
 * PropertyList hands back the wrapped object's own list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class BrushlessCurrentLoopSettings: DeviceSettingsSectionBase
    {
        #region Fields
        private BrushlessCurrentLoopSettingsBase _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// The base class receives the wrapped settings' UseType. Because that member is read
        /// before the body runs, a null argument fails here.
        /// </summary>
        internal BrushlessCurrentLoopSettings(BrushlessCurrentLoopSettingsBase settings):base(settings.UseType)
        {
            this._internal = settings;
        }
        #endregion

        #region Properties
        public int DeadErrorBand
        {
            get { return this._internal.Data().DeadErrorBand;}
            set { this._internal.Data().DeadErrorBand = value;}   
        }

        public int FeedForward
        {
            get { return this._internal.Data().FeedForward; }
            set { this._internal.Data().FeedForward = value; }  
        }

        public int IntegralGain
        {
            get { return this._internal.Data().IntegralGain; }
            set { this._internal.Data().IntegralGain = value; }  
        }

        public int ProportionalGain
        {
            get { return this._internal.Data().ProportionalGain; }
            set { this._internal.Data().ProportionalGain = value; }  
        }

        public int IntegralLimit
        {
            get { return this._internal.Data().IntegralLimit; }
            set { this._internal.Data().IntegralLimit = value; }  
        }

        public String PhaseStr
        {
            // Returns the StringValue text of the current phase. For example, PhaseAB gives "Phase
            // A & B".
            get { return EnumAttribute.GetStringValue(this.Phase); }
        }
        public PhaseTypes Phase
        {
            // The enums are mapped by number, so PhaseA=0, PhaseB=1 and PhaseAB=2 must line up
            // with MOT_CurrentLoopPhases. A stored value with no match comes back as an unnamed
            // PhaseTypes.
            get { return (PhaseTypes)this._internal.Data().Phase; }
            set { this._internal.Data().Phase = (MOT_CurrentLoopPhases)value; }  
        }

        public byte Index
        {
            get { return this._internal.Data().Index; }
            set { this._internal.Data().Index = value; }  
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the wrapped object's list unchanged, so the listed names and values are whatever
        /// that object reports.
        /// </summary>
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion

        #region Enums
        public enum PhaseTypes
        {
        /// <summary>
        /// The StringValue attributes supply the text that PhaseStr returns.
        /// </summary>
        [StringValue("Phase A")]
            PhaseA,
        [StringValue("Phase B")]
            PhaseB,
        [StringValue("Phase A & B")]
            PhaseAB
        }
        #endregion
    }
}
