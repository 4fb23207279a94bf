/*
 * Public view over the track-and-settle settings of a brushless axis. Unlike the loop-settings
 * classes, its three properties read and write members directly on _internal and do not go through
 * a Data() record. Values are plain ints, with no scaling or checks at this level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Motor.Brushless;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class BrushlessTrackSettleSettings : DeviceSettingsSectionBase
    {
        #region Fields
        private PrivateInternal.Motor.BrushlessTrackSettleSettings _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// The base class takes the wrapped object's UseType, so a null argument fails at once.
        /// </summary>
        internal BrushlessTrackSettleSettings(PrivateInternal.Motor.BrushlessTrackSettleSettings settings)
            : base(settings.UseType)
        {
            this._internal = settings;
        }
        #endregion

        #region Properties
        public int MaxTrackingError
        {
            get { return this._internal.MaxTrackingError; }
            set { this._internal.MaxTrackingError = value; }  
        }

        public int SettledError
        {
            get { return this._internal.SettledError; }
            set { this._internal.SettledError = value; }   
        }

        public int Time
        {
            get { return this._internal.Time; }
            set { this._internal.Time = value; }  
        }
        #endregion

        #region Public Methods
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion
    }
}
