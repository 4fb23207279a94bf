using System;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.JoystickSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// A class representing joystick setting.
    /// </summary>
    public class JoystickSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private Thorlabs.MotionControl.PrivateInternal.Motor.JoystickSettings _internal;

        /// <summary>
        /// Initializes a new instance of the <see cref="JoystickSettings"/> class.
        /// </summary>
        /// <param name="settings">The internal settings.</param>
        public JoystickSettings(_Internal settings) : base( settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets the direction sense string (read only).
        /// </summary>
        /// <value>
        /// The direction sense string.
        /// </value>
        public string DirectionSenseStr
        {
            // Derived from DirectionSense on each call, so it is read only and always matches the
            // current direction; Backward shows as "Reverse".
            get { return EnumAttribute.GetStringValue(this.DirectionSense); }
        }

        /// <summary>
        /// Gets or sets the joystick direction.
        /// </summary>
        public DirectionTypes DirectionSense
        {
            // This is a plain integer cast with no check, so the numbers in DirectionTypes must
            // stay equal to those of MOT_TravelDirection; a value with no matching member still
            // casts without error.
            get { return (DirectionTypes)_internal.DirectionSense; }
            // The same integer cast in the other direction, so any DirectionTypes value is written
            // as given.
            set { _internal.DirectionSense = (_Internal.MOT_TravelDirection)value; }
        }

        /// <summary>
        /// Gets or sets the high gear acceleration.
        /// </summary>
        /// <value>The high gear acceleration.</value>
        public Decimal HighGearAccnUnit
        {
            // Accelerations and velocities pass through as decimals with no conversion or check.
            get { return _internal.HighGearAccn; }
            set { _internal.HighGearAccn = value; }
        }

        /// <summary>
        /// Gets or sets the high gear max velocity. This is in units equal to motor settings execpt this value is represent velocity.
        /// </summary>
        /// <value>The high gear max velocity.</value>
        public Decimal HighGearMaxVelUnit
        {
            get { return _internal.HighGearMaxVel; }
            set { _internal.HighGearMaxVel = value; }
        }

        /// <summary>
        /// Gets or sets the low gear acceleration.
        /// </summary>
        /// <value>The low gear acceleration.</value>
        public Decimal LowGearAccnUnit
        {
            get { return _internal.LowGearAccn; }
            set { _internal.LowGearAccn = value; }
        }

        /// <summary>
        /// Gets or sets the low gear max velocity. This is in units equal to motor settings execpt this value is represent velocity.
        /// </summary>
        /// <value>The low gear max velocity.</value>
        public Decimal LowGearMaxVelUnit
        {
            get { return _internal.LowGearMaxVel; }
            set { _internal.LowGearMaxVel = value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            return _internal.PropertyList();
        }

        /// <summary>
        /// The direction senses available for the joystick.
        /// </summary>
        public enum DirectionTypes : Int32
        {
            /// <summary>
            /// This sense is 'Disabled' when the joystick is disabled.
            /// </summary>
            [StringValue("Disabled")]
            Disabled = 0,
            /// <summary>
            /// This sense is 'Forward' when the joystick is deflected in a positive direction (clockwise). This matches a move in the 'Forward' direction.
            /// </summary>
            [StringValue("Forward")]
            Forward = 1,
            /// <summary>
            /// This sense is 'Backward' when the joystick is deflected in a negative direction (anti-clockwise). This matches a move in the 'Reverse' direction.
            /// </summary>
            [StringValue("Reverse")]
            Backward = 2,
        }
    }
}
