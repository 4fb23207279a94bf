using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Backlash and the stepper current factors. The factors are raw ints that receive no unit
    /// conversion.
    /// </summary>
    public class MiscSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private PrivateInternal.Motor.MiscSettings _internal;

        internal MiscSettings(PrivateInternal.Motor.MiscSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets or sets the backlash distance setting (used to control hysteresis).
        /// </summary>	
        public decimal BacklashDistUnit
        {
            get
            {
                return _internal.BacklashDist;
            }
            set
            {
                _internal.BacklashDist = value;
            }
        }

        /// <summary>
        /// Gets or sets the move factor (for stepper motors only). The move factor allows the velocity to be limited in real world units (e.g. mm/s) as the control system is moving at full speed.
        /// </summary>	
        public int MoveFactor
        {
            get
            {
                return _internal.MoveFactor;
            }
            set
            {
                _internal.MoveFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets the rest factor (stepper motor only). The rest factor allows the holding current to be limited in a similar way to the move factor, for battery powered applications.
        /// </summary>	
        public int RestFactor
        {
            get
            {
                return _internal.RestFactor;
            }
            set
            {
                _internal.RestFactor = value;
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
