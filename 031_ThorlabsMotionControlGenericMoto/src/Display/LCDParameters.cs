/*
 * Holds four integer display and joystick settings with plain get and set, doing no conversion,
 * range checks or device access. A new instance starts with every value at zero.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Display
{
    public class LCDParameters
    {
        public LCDParameters()
        {
        }

        #region Fields
        private int _JSsensitivity;
        private int _displayIntensity;
        private int _displayTimeout;
        private int _displayDimIntensity;
        #endregion

        #region Properties
        /// <summary>
        /// Backed by _JSsensitivity, whose casing differs from this property's name.
        /// </summary>
        public int JSSensitivity
        {
            get { return _JSsensitivity; }
            set { _JSsensitivity = value; }
        }
        public int DisplayIntensity
        {
            get { return _displayIntensity; }
            set { _displayIntensity = value; }
        }
        public int DisplayTimeout
        {
            get { return _displayTimeout; }
            set { _displayTimeout = value; }
        }
        public int DisplayDimIntensity
        {
            get { return _displayDimIntensity; }
            set { _displayDimIntensity = value; }
        }
        #endregion
    }
}
