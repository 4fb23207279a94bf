using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Settings for the use of encoders for position control.
    /// </summary>
    public class EncoderSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Holds the encoder values; this wrapper adds no checks or conversion of its own.
        /// </summary>
        private PrivateInternal.Motor.EncoderSettings _internal;

        internal EncoderSettings(PrivateInternal.Motor.EncoderSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }
        
        /// <summary>
        /// Gets or sets the calibration constant used for conversion between encoder steps and device steps.
        /// </summary>
        public int EncoderCalib
        {
            get
            {
                return _internal.EncoderCalib;
            }
            set
            {
                _internal.EncoderCalib = value;
            }
        }

        /// <summary>
        /// Gets or sets the wnd factor used for conversion between encoder steps and device steps.
        /// </summary>
        public int EncoderSetpointWnd
        {
            get
            {
                return _internal.EncoderSetpointWnd;
            }
            set
            {
                _internal.EncoderSetpointWnd = value;
            }
        }

        /// <summary>
        /// Gets or sets the 1uStep Wnd
        /// </summary>
        public int Encoder1uStepWnd
        {
            get
            {
                return _internal.Encoder1uStepWnd;
            }
            set
            {
                _internal.Encoder1uStepWnd = value;
            }
        }

        /// <summary>
        /// Gets or sets the StopShort
        /// </summary>
        public int EncoderStopShort
        {
            get
            {
                return _internal.EncoderStopShort;
            }
            set
            {
                _internal.EncoderStopShort = value;
            }
        }

        /// <summary>
        /// Gets or sets the EncoderCorrMove
        /// </summary>
        public int EncoderCorrMove
        {
            get
            {
                return _internal.EncoderCorrMove;
            }
            set
            {
                _internal.EncoderCorrMove = value;
            }
        }

        /// <summary>
        /// Gets or sets the EncoderCalibStep
        /// </summary>
        public decimal EncoderCalibStep
        {
            get
            {
                return _internal.EncoderCalibStep;
            }
            set
            {
                _internal.EncoderCalibStep = value;
            }
        }

        /// <summary>
        /// Gets or sets the EncoderCalibDwell
        /// </summary>
        public int EncoderCalibDwell
        {
            get
            {
                return _internal.EncoderCalibDwell;
            }
            set
            {
                _internal.EncoderCalibDwell = value;
            }
        }

        /// <summary>
        /// Gets or sets the EncoderQEPSense
        /// </summary>
        public int EncoderQEPSense
        {
            get
            {
                return _internal.EncoderQEPSense;
            }
            set
            {
                _internal.EncoderQEPSense = value;
            }
        }

        /// <summary>
        /// Returns the property map of the wrapped settings unchanged.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
