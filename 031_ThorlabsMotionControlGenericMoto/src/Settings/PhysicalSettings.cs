using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Stage limits and the unit-conversion factors. Changing MMToRealFactor, RealUnits or
    /// TravelMode affects how other settings are read in real units.
    /// </summary>
    public class PhysicalSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private PrivateInternal.Motor.PhysicalSettings _internal;

        internal PhysicalSettings(PrivateInternal.Motor.PhysicalSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }
        
        /// <summary>
        /// Gets or sets if the device will use the device units for 'enumeration' or motor/actuator units for 'motion' parameters.
        /// </summary>	
        /// <value>If true, then the device will use 'device units' for ALL parameters.  If false, then the device will use 'device units' for 'enumeration' and 'motor/actuator units for 'motion' parameters. </value>
        public bool UseDeviceUnits
        {
            get
            {
                return _internal.UseDeviceUnits;
            }
            set
            {
                _internal.UseDeviceUnits = value;
            }
        }
        
        /// <summary>
        /// Values 1 and 2 are passed through to the wrapped settings without a cast. A default of 0
        /// is not defined and has no string.
        /// </summary>
        public enum TravelModes
        {
            [StringValue("Linear")]
            Linear      = 0x01,
            [StringValue("Rotational")]
            Rotational  = 0x02
        }

        /// <summary>
        /// Travel mode
        /// </summary>
        public TravelModes TravelMode
        {
            get
            {
                return (PhysicalSettings.TravelModes)_internal.TravelMode;
            }
            set
            {
                _internal.TravelMode = (PrivateInternal.Motor.PhysicalSettings.MOT_TravelModes)value;
            }
        }

        /// <summary>
        /// Gets TravelMode for the current device as a string.  This will report either Linear or Rotational.
        /// </summary>	
        public string TravelModeStr { get { return ((Enum)TravelMode).GetStringValue(); } }

        /// <summary>
        /// The values 0 and 1 are cast directly to and from MOT_DirectionSense, so the two enums
        /// must stay numerically aligned.
        /// </summary>
        public enum DirectionSense
        {
            [StringValue("Normal")]
            Normal = 0,
            [StringValue("Reverse")]
            Reverse = 1,
        }

        /// <summary>
        /// Direction Sense.
        /// </summary>
        public DirectionSense DirSense
        {
            get
            {
                return (DirectionSense)_internal.DirSense;
            }
            set
            {
                _internal.DirSense = (PrivateInternal.Motor.PhysicalSettings.MOT_DirectionSense)value;
            }
        }

        /// <summary>
        /// Gets the direction sense mode a s a string.  Normal or Reverse.
        /// </summary>	
        public string DirSenseStr { get { return ((Enum)DirSense).GetStringValue(); } }
        
        /// <summary>
        /// Gets or sets the minimum position of the device
        /// </summary>	
        public decimal MinPosUnit
        {
            get
            {
                return _internal.MinPos;
            }
            set
            {
                _internal.MinPos = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum position of the device
        /// </summary>	
        public decimal MaxPosUnit
        {
            get
            {
                return _internal.MaxPos;
            }
            set
            {
                _internal.MaxPos = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the maximum acceleration of the device 
        /// </summary>	
        public decimal MaxAccnUnit
        {
            get
            {
                return _internal.MaxAccn;
            }
            set
            {
                _internal.MaxAccn = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum velocity of the device 
        /// </summary>	
        public decimal MaxVelUnit
        {
            get
            {
                return _internal.MaxVel;
            }
            set
            {
                _internal.MaxVel = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the maximum continuous velocity of the device 
        /// </summary>	
        public decimal MaxContinuousVelUnit
        {
            get
            {
                return _internal.MaxContinuousVel;
            }
            set
            {
                _internal.MaxContinuousVel = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the MaxContinuousVelLimited value.
        /// </summary>	
        public bool RestrictedContinuousVel
        {
            get
            {
                return _internal.RestrictedContinuousVel;
            }
            set
            {
                _internal.RestrictedContinuousVel = value;

            }
        }

        /// <summary>
        /// Gets and sets the MMToMicroStep factor.  This is used to convert between MicroSteps and user realworld units such as mm or degrees.
        /// </summary>	
        public decimal MMToRealFactor
        {
            get
            {
                return _internal.MMToRealFactor;
            }
            set
            {
                _internal.MMToRealFactor = value;
            }
        }

        /// <summary>
        /// Gets the real world units.. This is used to specify the real world measurement, eg mm or degrees in relation to the MicroStep value
        /// </summary>
        public string RealUnits
        {
            get
            {
                return _internal.RealUnits;
            }
            set
            {
                _internal.RealUnits = value;
            }
        }

        /// <summary>
        /// Gets the number of decimal places 'real word' values should be displayed to.
        /// </summary>
        public int DisplayDP
        {
            get
            {
                return _internal.DisplayDP;
            }
            set
            {
                _internal.DisplayDP = value;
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
