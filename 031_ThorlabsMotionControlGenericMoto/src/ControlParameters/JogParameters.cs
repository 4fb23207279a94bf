namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Jog parameters for devices measured in real world units.
    /// Jog parameters consist of jog velocity parameters, the step size and the jog mode.
    /// </summary>
    public partial class JogParameters : JogParametersBase
    {
        private VelocityParameters _velocityParams;
        private decimal _stepSize; // Real world units (mm)

        /// <summary>
        /// Initialises a new instance of the <see cref="JogParameters"/> class.
        /// </summary>
        /// <param name="jogParameters">The jog parameters to copy.</param>
        public JogParameters(JogParameters jogParameters) : base(jogParameters)
        {
            _stepSize = jogParameters._stepSize;
            // Throws if the source has no velocity parameters, because the VelocityParameters copy
            // constructor reads fields from its argument.
            _velocityParams = new VelocityParameters(jogParameters._velocityParams);
        }

        /// <summary>
        /// Gets or sets the step size.
        /// </summary>
        /// <value>The step size.</value>
        public decimal StepSize
        {
            get { return _stepSize; }
            set { _stepSize = value; }
        }

        /// <summary>
        /// Gets the velocity parameters.
        /// </summary>
        /// <value>The velocity parameters.</value>
        public VelocityParameters VelocityParams
        {
            get { return _velocityParams; }
        }
    }
}
