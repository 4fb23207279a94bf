using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Settings for the buttons on the device/stage.
    /// </summary>
    public class ButtonSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Button mode and the two preset values, all passed through to the wrapped settings.
        /// </summary>
        private PrivateInternal.Motor.ButtonSettings _internal;

        internal ButtonSettings(PrivateInternal.Motor.ButtonSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }
        
        /// <summary>
        /// Values 1 and 2 are cast directly to and from MOT_ButtonModes. Jog is shown as "Move by"
        /// and Position as "Move to".
        /// </summary>
        public enum ButtonModes
        {
            [StringValueAttribute("Move by")]
            Jog             = 0x01,
            [StringValueAttribute("Move to")]
            Position        = 0x02,
        };

        /// <summary>
        /// Gets or sets the ButtonMode.
        /// When set to ButtonModes.Jog, the buttons are used to jog the motor using the jog parameters.
        /// When set to ButtonModes.Position, the buttons are used to move to preset positions.
        /// </summary>	
        public ButtonModes ButtonMode
        {
            get
            {
                // A plain cast, so an undefined stored value comes back as is and its string value
                // may not resolve.
                return (ButtonModes) _internal.ButtonMode;
            }
            set
            {
                _internal.ButtonMode = (PrivateInternal.Motor.ButtonSettings.MOT_ButtonModes)value;
            }
        }

        /// <summary>
        /// Gets the button mode as its string value.
        /// </summary>
        public string ButtonModeStr { get { return ((Enum)ButtonMode).GetStringValue(); } }

        /// <summary>
        /// Gets or sets the distance moved in Position Mode when button 1 is pressed
        /// </summary>	
        public decimal ButtonPosUnit1
        {
            get
            {
                return _internal.ButtonPos1;
            }
            set
            {
                _internal.ButtonPos1 = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance moved in Position Mode when button 2 is pressed
        /// </summary>	
        public decimal ButtonPosUnit2
        {
            get
            {
                return _internal.ButtonPos2;
            }
            set
            {
                _internal.ButtonPos2 = value;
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
