using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    #region Settings Structures

    public class KCubeMMISettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Every setter writes straight through to this held settings object. Nothing is validated
        /// or converted here.
        /// </summary>
        private KinesisMMISettings _internal;

        internal KCubeMMISettings(KinesisMMISettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets or sets the wheel mode.
        /// </summary>
        public KCubeWheelMode WheelMode
        {
            // Plain casts between the two enums, so KCubeWheelMode values must stay numerically
            // equal to KMOT_WheelMode (1, 2, 3). Renumbering either side silently remaps modes.
            get { return (KCubeWheelMode)_internal.WheelMode; }
            set { _internal.WheelMode = (KinesisMMISettings.KMOT_WheelMode)value; }
        }

        /// <summary>
        /// Gets the wheel mode formatted as a string
        /// </summary>
        public string WheelModeStr
        {
            get { return EnumAttribute.GetStringValue(WheelMode); }
        }


        /// <summary>
        /// Gets the wheel direction sense formatted as a string
        /// </summary>
        public string DirectionSenseStr
        {
            get { return EnumAttribute.GetStringValue(DirectionSense); }
        }

        /// <summary>
        /// Gets or sets the wheel direction sense.
        /// </summary>
        public WheelDirectionTypes DirectionSense
        {
            // Same numeric mapping rule for the direction sense: 0 disabled, 1 forward, 2 reverse.
            get { return (WheelDirectionTypes)_internal.WheelDirectionSense; }
            set { _internal.WheelDirectionSense = (KinesisMMISettings.KMOT_WheelDirectionSense)value; }
        }

        /// <summary>
        /// Gets or sets the wheel maximum velocity.
        /// </summary>
        public decimal WheelMaxVelocity
        {
            get { return _internal.WheelMaxVelocity; }
            set { _internal.WheelMaxVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the wheel acceleration.
        /// </summary>
        public decimal WheelAcceleration
        {
            get { return _internal.WheelAcceleration; }
            set { _internal.WheelAcceleration = value; }
        }

        /// <summary>
        /// Gets or sets the preset position 1.
        /// </summary>
        public decimal PresetPosition1
        {
            get { return _internal.PresetPos1; }
            set { _internal.PresetPos1 = value; }
        }

        /// <summary>
        /// Gets or sets the preset position 2.
        /// </summary>
        public decimal PresetPosition2
        {
            get { return _internal.PresetPos2; }
            set { _internal.PresetPos2 = value; }
        }

        /// <summary>
        /// Gets or sets the display intensity.
        /// </summary>
        public int DisplayIntensity
        {
            get { return _internal.DisplayIntensity; }
            set { _internal.DisplayIntensity = value; }
        }

        /// <summary>
        /// Gets or sets the display timeout.
        /// </summary>
        public int DisplayTimeout
        {
            get { return _internal.DisplayTimeout; }
            set { _internal.DisplayTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the display dim intensity.
        /// </summary>
        public int DisplayDimIntensity
        {
            get { return _internal.DisplayDimIntensity; }
            set { _internal.DisplayDimIntensity = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        /// <summary>
        /// This enum has no 0 member, so a raw 0 from the device casts to an unnamed value.
        /// </summary>
        public enum KCubeWheelMode
        {
            [StringValue("Velocity Control")] Velocity = 1,
            [StringValue("Jog")] Jog = 2,
            [StringValue("Move To Position")] Move = 3
        }

        public enum WheelDirectionTypes
        {
            [StringValue("Disabled")]   Disabled = 0,
            [StringValue("Forward")]       Forward = 1,
            /// <summary>
            /// The member is called Backward, but its display text is "Reverse".
            /// </summary>
            [StringValue("Reverse")]    Backward = 2
        }

    }
    #endregion
}
