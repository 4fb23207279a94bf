using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The LCDMoveParameters_DeviceUnit object is used when reading or setting the parameter settings associated with the move settings
    /// of a 3 channel LCD Driver controller.
    /// </summary>
    public class LCDMoveParameters_DeviceUnit
    {
        #region Fields

        private JogParameters_DeviceUnit _jogParameters;
        private int[] _presetPositions;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Expects the source to hold at least three preset positions; a shorter array throws
        /// IndexOutOfRangeException in the loop below.
        /// </summary>
        public LCDMoveParameters_DeviceUnit(LCDMoveParameters LCDMoveParameters, DeviceUnitConverter deviceUnitConverter)
        {
            // Jog settings are converted by their own device-unit type with the same converter.
            _jogParameters = new JogParameters_DeviceUnit(LCDMoveParameters.JogParams, deviceUnitConverter);
            _presetPositions = new int[3];
            // The controller keeps exactly three preset positions, each converted as a length.
            for (uint i = 0; i < 3; i++)
            {
                int deviceUnit = deviceUnitConverter.RealToDeviceUnit(LCDMoveParameters.PresetPositions[i], DeviceUnitConverter.UnitType.Length, true);
                _presetPositions[i] = deviceUnit;
            }
        }

        public LCDMoveParameters_DeviceUnit(LCDMoveParameters_DeviceUnit LCDMoveParameters)
        {
            // The jog parameters and the preset array are both copied, so the copy shares nothing
            // with the source.
            _jogParameters = new JogParameters_DeviceUnit(LCDMoveParameters._jogParameters);
            // Each object holds its own array, so writing a preset through one does not change the
            // other.
            _presetPositions = (int[])LCDMoveParameters._presetPositions.Clone();
        }

        /// <summary>
        /// Creates an empty jog object and a zeroed three-element preset array, so neither property
        /// returns null.
        /// </summary>
        public LCDMoveParameters_DeviceUnit()
        {
            _jogParameters = new JogParameters_DeviceUnit();
            _presetPositions = new int[3];
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The jog parameters.
        /// </summary>
        public JogParameters_DeviceUnit JogParams 
        {
            // Read-only reference; callers change the jog settings through the returned object
            // rather than replacing it.
            get { return _jogParameters; }
        }

        /// <summary>
        /// The preset positions.
        /// </summary>
        public int[] PresetPositions
        {
            // Returns the live array; element writes change this object directly.
            get { return _presetPositions; }
        }
        #endregion Properties
    }
}
