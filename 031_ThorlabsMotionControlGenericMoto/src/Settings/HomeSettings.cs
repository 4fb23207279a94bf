using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Home Settings
    /// </summary>
    public class HomeSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Home direction and limit switch are stored as raw casts, so any pairing can be set. The
        /// remarks on HomeDir list the valid combinations.
        /// </summary>
        private PrivateInternal.Motor.HomeSettings _internal;

        internal HomeSettings(PrivateInternal.Motor.HomeSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }
        
        /// <summary>
        /// The numeric values are cast directly to and from MOT_TravelDirection, so they must match
        /// that enum. The display strings read Forward and Reverse.
        /// </summary>
        public enum HomeDirection
        {
            [StringValue("Forward")]
            Clockwise = 1,

            [StringValue("Reverse")]
            CounterClockwise = 2,
        }

        /// <summary>
        /// Gets HomeDirection.
        /// </summary>	
        /// <remarks>! be sure to set the HomeLimitSwitch accordingly !</remarks>	
        /// <remarks> Setting values with reverse mode </remarks>	
        /// <list type="table">	
        ///	<listheader><term>HomeDirection</term> <description> HomeLimitSwitch</description></listheader>
        ///	<item><term>Reverse </term> <description> Reverse or Forward</description></item>  
        ///	<item><term>Forward </term> <description> Reverse or Forward</description></item>  
        /// </list>
        /// <remarks> Setting values with forward mode </remarks>	
        /// <list type="table">			
        ///	<listheader><term>HomeDirection</term> <description> HomeLimitSwitch</description></listheader>
        ///	<item><term>Reverse </term> <description> Forward</description></item> 
        ///	<item><term>Forward </term> <description> Reverse</description></item> 
        /// </list>
        public HomeDirection HomeDir
        {
            get
            {
                // A plain enum cast, so a stored value other than 1 or 2 comes back undefined and
                // its string value may not resolve.
                return (HomeDirection)_internal.HomeDir;
            }
            set
            {
                _internal.HomeDir = (PrivateInternal.Motor.HomeSettings.MOT_TravelDirection)value;
            }
        }

        /// <summary>
        /// Gets the string value for 'HomeDir'
        /// </summary>
        public string HomeDirStr { get { return ((Enum)HomeDir).GetStringValue(); } }

        /// <summary>
        /// The values 0, 1 and 4 are cast directly to and from MOT_HomeLimitSwitchDirection, so
        /// they are not consecutive. ClockwiseHard is shown as "Reverse (Hard)".
        /// </summary>
        public enum HomeLimSwitches
        {
            [StringValueAttribute("Ignore")]
            Ignore = 0,
            [StringValueAttribute("Reverse (Hard)")]
            ClockwiseHard = 1,
            [StringValueAttribute("Forward (Hard)")]
            CounterClockwiseHard = 4
        }

        /// <summary>
        /// Gets HomeLimitSwitch.
        /// !See the HomeSettings.HomeDir property for valid values.
        /// </summary>	
        public HomeLimSwitches HomeLimitSwitch
        {
            get
            {
                return (HomeLimSwitches)_internal.HomeLimitSwitch;
            }
            set
            {
                _internal.HomeLimitSwitch = (PrivateInternal.Motor.HomeSettings.MOT_HomeLimitSwitchDirection)value;
            }
        }

        /// <summary>
        /// Gets the string value for 'HomeLimitSwitch'. 
        /// </summary>
        public string HomeLimitSwitchStr { get { return ((Enum)HomeLimitSwitch).GetStringValue(); } }

        /// <summary>
        /// Gets HomeVel.
        /// </summary>	
        public decimal HomeVel
        {
            get
            {
                return _internal.HomeVel;
            }
            set
            {
                _internal.HomeVel = value;
            }
        }

        /// <summary>
        /// Gets HomeZeroOffset.
        /// </summary>	
        public decimal HomeZeroOffset
        {
            get
            {
                return _internal.HomeZeroOffset;
            }
            set
            {
                _internal.HomeZeroOffset = value;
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
