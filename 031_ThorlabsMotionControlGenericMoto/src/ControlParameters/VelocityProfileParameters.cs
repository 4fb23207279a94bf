using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Profile mode and jerk are stored without unit conversion; this class only copies them.
    /// </summary>
    public class VelocityProfileParameters
    {
        /// <summary>
        /// Clone a VelocityProfileParameters
        /// </summary>
        /// <param name="velocityProfileParameters">The VelocityProfileParameters to clone</param>
        public VelocityProfileParameters( VelocityProfileParameters velocityProfileParameters)
        {
            this._profileMode = velocityProfileParameters._profileMode;
            this._jerk= velocityProfileParameters._jerk;
        }

        /// <summary>
        /// Initialize a new VelocityProfileParameters class in real-world units
        /// </summary>
        public VelocityProfileParameters()
        {
        }
        private VelocityProfileModes _profileMode;
        /// <summary>
        /// Jerk starts at zero and its value is passed unchanged by the clone.
        /// </summary>
        private int _jerk;

        /// <summary>
        /// Values are short-backed and sparse: 0 is trapezoidal and 2 is S-curve, and 1 has no
        /// member.
        /// </summary>
        public enum VelocityProfileModes : short
        {
            /// <summary>
            /// StringValue supplies the display text, which differs from the member name for
            /// S_Curve.
            /// </summary>
            [StringValue(@"Trapezoidal")]
            Trapezoidal = 0,

            [StringValue(@"S-Curve")]
            S_Curve = 2
        }

        /// <summary>
        /// Gets or sets the profileMode mode.
        /// </summary>
        public VelocityProfileModes ProfileMode
        {
            get { return _profileMode; }
            set { _profileMode = value; }
        }

        /// <summary>
        /// Gets or sets the jerk.
        /// </summary>
        public int Jerk
        {
            get { return _jerk; }
            set { _jerk = value; }
        }
    }
}
