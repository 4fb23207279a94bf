/*
 * Holds the jog mode and stop mode that jog parameter sets share, and offers each as text for
 * display. Derived classes such as JogParameters_DeviceUnit pass another instance to the protected
 * copy constructor to carry both modes over, then add their own numeric values. The parameterless
 * constructor leaves both fields at zero, which matches no member of either enum.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public abstract class JogParametersBase
    {
        /// <summary>
        /// Backed by Int16, with members numbered 1 to 3. Each member carries a
        /// StringValueAttribute label that JogModeStr reads through GetStringValue.
        /// </summary>
        public enum JogModes : System.Int16
        {            
            [StringValueAttribute("Continuous (Held)")]
            ContinuousHeld  = 0x0001,
            [StringValueAttribute("Single step")]
            SingleStep      = 0x0002,
            [StringValueAttribute("Continuous (Unheld)")]
            ContinuousUnheld = 0x0003,
        };

        public enum StopModes : System.Int16
        {            
            [StringValueAttribute("Stop immediate")]
            Immediate = 0x0001,
            [StringValueAttribute("Profiled stop")]
            Profiled = 0x0002,
        };

        private JogModes    _jogModes;
        private StopModes   _stopModes;

        /// <summary>
        /// Reads both fields straight off the argument, so a null argument throws before anything
        /// is set. Both fields are enum values, so the copy is independent of its source.
        /// </summary>
        protected JogParametersBase(JogParametersBase jogParameters)
        {
            _jogModes   = jogParameters._jogModes;
            _stopModes  = jogParameters._stopModes;
        }

        protected JogParametersBase()
        {
        }

        public JogModes JogMode
        {
            get
            {
                return _jogModes;
            }
            set
            {
                _jogModes = value;
            }
        }

        /// <summary>
        /// Reads the current field on every call, so the label follows any later change to JogMode.
        /// </summary>
        public string JogModeStr
        {
            get
            {
                JogModes mode = _jogModes;
                return mode.GetStringValue();
            }
        }

        public StopModes StopMode
        {
            get
            {
                return _stopModes;
            }
            set
            {
                _stopModes = value;
            }
        }
		
        public string StopModeStr
        {
            get
            {
                StopModes mode = _stopModes;
                return mode.GetStringValue();
            }
        }
    }
}
