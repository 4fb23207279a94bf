/*
 * Public view over a stage-axis settings object. It derives from PhysicalSettings, which is given
 * the whole wrapped object rather than only its UseType. The identity fields and CountsPerUnit
 * pass straight through to _internal without checks, and PropertyList returns the wrapped object's
 * list.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class StageAxisSettings : PhysicalSettings
    {
        #region Fields
        private PrivateInternal.Motor.StageAxisSettings _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// The same settings object goes both to the base class and to _internal, so changes made
        /// through either path reach a single object.
        /// </summary>
        internal StageAxisSettings(PrivateInternal.Motor.StageAxisSettings settings):base(settings)
        {
            this._internal = settings;            
        }
        #endregion

        #region Properties
        public Int32 StageID
        {
            get { return this._internal.StageID; }
            set { this._internal.StageID = value; }  
        }

        public Int32 AxisID
        {
            get { return this._internal.AxisID; }
            set { this._internal.AxisID = value; }   
        }

        public Int32 SerialNumber
        {
            get { return this._internal.SerialNumber; }
            set { this._internal.SerialNumber = value; }   
        }

        /// <summary>
        /// Stored as a plain Int32, and nothing here checks for zero or negative counts.
        /// </summary>
        public Int32 CountsPerUnit
        {
            get { return this._internal.CountsPerUnit; }
            set { this._internal.CountsPerUnit = value; }   
        }

        public String PartNumber
        {
            get { return this._internal.PartNumber; }
            set { this._internal.PartNumber = value; }   
        }
        #endregion

        #region Public Methods
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion
    }
}
