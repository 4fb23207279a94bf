using System;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.DCServoSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Exposes the DC servo loop constants as raw Int32 values, with no scaling or range checks.
    /// </summary>
    public class DCServoSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private Thorlabs.MotionControl.PrivateInternal.Motor.DCServoSettings _internal;

        internal DCServoSettings(Thorlabs.MotionControl.PrivateInternal.Motor.DCServoSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }
       
        /// <summary>
        /// Gets or sets the DC servo parameter. Used by the Servo Loop Algorithm
        /// </summary>
        /// <value>The DC servo parameter.</value>
        public Int32 DCServo
        {
            // Each property reads and writes the underlying settings directly, so no change is
            // held here and none can be undone.
            get { return _internal.DCServo; }
            set { _internal.DCServo = value; }
        }

        /// <summary>
        /// Gets or sets the Proportional constant. Used by the Servo Loop Algorithm
        /// </summary>
        /// <value>The Proportional Limit.</value>
        public Int32 DCProp
        {
            get { return _internal.DCProp; }
            set { _internal.DCProp = value; }
        }
        
        /// <summary>
        /// Gets or sets the Integral constant. Used by the Servo Loop Algorithm
        /// </summary>
        /// <value>The Integral Limit.</value>
        public Int32 DCInt
        {
            get { return _internal.DCInt; }
            set { _internal.DCInt = value; }
        }
        
        /// <summary>
        /// Gets or sets the Derivitave constant. Used by the Servo Loop Algorithm
        /// </summary>
        /// <value>The Derivative Limit.</value>
        public Int32 DCDiff
        {
            get { return _internal.DCDiff; }
            set { _internal.DCDiff = value; }
        }
        
        /// <summary>
        /// Gets or sets the Integral Limit. Used by the Servo Loop Algorithm
        /// </summary>
        /// <value>The Integral Limit.</value>
        public Int32 DCIntLim
        {
            get { return _internal.DCIntLim; }
            set { _internal.DCIntLim = value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            // The property list comes from the underlying settings and reflects any values set
            // through this wrapper.
            return _internal.PropertyList();
        }
    }
}
