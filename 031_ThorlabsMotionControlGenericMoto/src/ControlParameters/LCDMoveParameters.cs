using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The LCDMoveParameters object is used when reading or setting the parameter settings associated with the move settings
    /// of a 3 channel LCD Driver controller.
    /// </summary>
    public class LCDMoveParameters
    {
        #region Fields

        private JogParameters _jogParams;
        private decimal[] _presetPositions;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The jog parameters and the preset array are both copied, so a preset change through
        /// either object does not show in the other.
        /// </summary>
        public LCDMoveParameters(LCDMoveParameters LCDMoveParameters)
        {
            _jogParams = new JogParameters(LCDMoveParameters._jogParams);
            _presetPositions = (decimal[])LCDMoveParameters._presetPositions.Clone();
        }

        /// <summary>
        /// Creates the jog object and a three-element preset array of zeros, so both properties are
        /// non-null from the start.
        /// </summary>
        public LCDMoveParameters()
        {
            _jogParams = new JogParameters();
            _presetPositions = new decimal[3];
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The jog parameters
        /// </summary>
        public JogParameters JogParams
        {
            // Read-only reference; edits go through the returned object.
            get { return _jogParams; }
        }

        /// <summary>
        /// The preset positions.
        /// </summary>
        [TestClientFixedArray(3)]
        public decimal[] PresetPositions
        {
            get { return _presetPositions; }
        }
        #endregion Properties 
    }
}
