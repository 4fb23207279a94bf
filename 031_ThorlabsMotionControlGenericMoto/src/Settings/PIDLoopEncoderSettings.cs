using System;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.PIDLoopEncoderSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// A class representing the encoder's PID setting.
    /// </summary>
    public class PIDLoopEncoderSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private Thorlabs.MotionControl.PrivateInternal.Motor.PIDLoopEncoderSettings _internal;
         
        /// <summary>
        /// Initializes a new instance of the <see cref="PIDLoopEncoderSettings"/> class.
        /// </summary>
        /// <param name="settings">The internal settings.</param>
        public PIDLoopEncoderSettings( _Internal settings) : base(settings.UseType )
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets or sets the loop mode (between open and closed).
        /// </summary>
        public PIDLoopEncoderParameters.LoopModes LoopMode
        {
            // The loop mode is given and taken as the public LoopModes type with no cast here, so
            // the underlying settings work in that type directly.
            get { return (PIDLoopEncoderParameters.LoopModes)_internal.LoopMode; }
            set { _internal.LoopMode = (_Internal.MOT_PID_LoopMode)value; }
        }

        /// <summary>
        /// Gets or sets the (presently unused) PID calibration coefficient.
        /// </summary>
        public Decimal EncoderPIDCalibCoeff
        {
            get { return _internal.EncoderPIDCalibCoeff; }
            set { _internal.EncoderPIDCalibCoeff = value; }
        }

        /// <summary>
        /// Gets or sets the closed loop error tolerance.  This value represents the encoder count value that the
        /// PID position must be within in order to signal the in position bit has been met. 
        /// </summary>
        public Int32 PIDTolerance
        {
            // Like the other gains and limits, this is written straight to the underlying settings
            // with no validation.
            get { return _internal.PIDTolerance; }
            set { _internal.PIDTolerance = value; }
        }

        /// <summary>
        /// Gets or sets the PID algorithm output limit.
        /// </summary>
        public Int32 PIDOutputLimit
        {
            get { return _internal.PIDOutputLimit; }
            set { _internal.PIDOutputLimit = value; }
        }

        /// <summary>
        /// Gets or sets the PID algorithm derivative gain.
        /// </summary>
        public Int32 DerivativeGain
        {
            get { return _internal.DerivativeGain; }
            set { _internal.DerivativeGain = value; }
        }

        /// <summary>
        /// Gets or sets the PID algorithm integral gain.
        /// </summary>
        public Int32 IntegralGain
        {
            get { return _internal.IntegralGain; }
            set { _internal.IntegralGain = value; }
        }

        /// <summary>
        /// Gets or sets the PID algorithm proportional gain.
        /// </summary>
        public Int32 ProportionalGain
        {
            get { return _internal.ProportionalGain; }
            set { _internal.ProportionalGain = value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
