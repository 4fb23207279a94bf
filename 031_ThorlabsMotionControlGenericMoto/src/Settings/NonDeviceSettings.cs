/*
 * Wraps a PrivateInternal.Motor.NonDeviceSettings object and exposes its three boolean flags,
 * FlashLEDLimitSwitch, FlashLEDIdent and IlluminateLEDMove. Reads and writes go straight through
 * to the wrapped object. PropertyList hands back that object's own property dictionary, so this
 * class keeps no state beyond the reference.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class NonDeviceSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private PrivateInternal.Motor.NonDeviceSettings _internal;

        /// <summary>
        /// A null settings argument throws in the base call when UseType is read, before the field
        /// is assigned.
        /// </summary>
        internal NonDeviceSettings(PrivateInternal.Motor.NonDeviceSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets or sets FlashLEDLimitSwitch.
        /// </summary>	
        public bool FlashLEDLimitSwitch
        {
            get
            {
                return _internal.FlashLEDLimitSwitch;
            }
            // Stores the value on the wrapped object right away, so other holders of that object
            // see it at once.
            set
            {

                _internal.FlashLEDLimitSwitch = value;
            }
        }

        /// <summary>
        /// Gets or sets FlashLEDIdent
        /// </summary>	
        public bool FlashLEDIdent
        {
            get
            {
                return _internal.FlashLEDIdent;
            }
            set
            {
                _internal.FlashLEDIdent = value;
            }
        }

        /// <summary>
        /// Gets or sets IlluminateLEDMove
        /// </summary>	
        public bool IlluminateLEDMove
        {
            get
            {
                return _internal.IlluminateLEDMove;
            }
            set
            {
                _internal.IlluminateLEDMove = value;
            }
        }

        /// <summary>
        /// Delegates entirely to the wrapped object, so the keys and values come from there rather
        /// than from this class's properties.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
