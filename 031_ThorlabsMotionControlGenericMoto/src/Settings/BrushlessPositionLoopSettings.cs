/*
 * Public view over a brushless position-loop settings object. Each property reads and writes one
 * member of _internal.Data(), and there is no scaling, unit conversion or range check at this
 * level. The class therefore only renames and exposes what the wrapped object holds. PropertyList
 * also delegates, so the listed values always reflect the wrapped data and not a separate copy
 * kept here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class BrushlessPositionLoopSettings : DeviceSettingsSectionBase
    {
        #region Fields
        private PrivateInternal.Motor.BrushlessPositionLoopSettings _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// The base class receives the wrapped settings' UseType, so a null argument fails before
        /// the assignment runs. The same object is kept for all later reads and writes.
        /// </summary>
        internal BrushlessPositionLoopSettings(PrivateInternal.Motor.BrushlessPositionLoopSettings settings):base(settings.UseType)
        {
            this._internal = settings;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The value is passed through as a plain int. Any limit on it is applied only where the
        /// data is used, not in this class.
        /// </summary>
        public int AccelerationFeedForward
        {
            get { return this._internal.Data().AccelerationFeedForward; }
            set { this._internal.Data().AccelerationFeedForward = value; }  
        }

        public int DerivativeRecalculationTime
        {
            get { return this._internal.Data().DerivativeRecalculationTime; }
            set { this._internal.Data().DerivativeRecalculationTime = value; }   
        }

        public int DerivativeGain
        {
            get { return this._internal.Data().DerivativeGain; }
            set { this._internal.Data().DerivativeGain = value; }   
        }
        
        public int FactorForOutput
        {
            get { return this._internal.Data().FactorForOutput; }
            set { this._internal.Data().FactorForOutput = value; }   
        }

        public int IntegralGain
        {
            get { return this._internal.Data().IntegralGain; }
            set { this._internal.Data().IntegralGain = value; }   
        }

        public int IntegralLimit
        {
            get { return this._internal.Data().IntegralLimit; }
            set { this._internal.Data().IntegralLimit = value; }   
        }

        public int PositionErrorLimit
        {
            get { return this._internal.Data().PositionErrorLimit; }
            set { this._internal.Data().PositionErrorLimit = value; }   
        }

        public int ProportionalGain
        {
            get { return this._internal.Data().ProportionalGain; }
            set { this._internal.Data().ProportionalGain = value; }   
        }

        public int VelocityFeedForward
        {
            get { return this._internal.Data().VelocityFeedForward; }
            set { this._internal.Data().VelocityFeedForward = value; }   
        }

        /// <summary>
        /// A byte, unlike the int gains above. A value written here goes straight into the same
        /// Data() record the other properties use.
        /// </summary>
        public byte Index
        {
            get { return this._internal.Data().Index; }
            set { this._internal.Data().Index = value; }   
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns whatever list the wrapped object builds, so the names and values follow its
        /// rules.
        /// </summary>
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion
    }
}
