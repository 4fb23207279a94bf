using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The PotentiometerParameters object is used when reading or setting the parameter settings associated with the preset position potentiometer on the MFF101 motorised filter flipper.
    /// A single potentiometer has 4 preset positions, implemented using the PotentiometerPosition structure.
    /// </summary>
    public class PotentiometerParameters
    {
        /// <summary>
        /// Defines each of the four preset position on the potentiometer device.
        /// </summary>
        public class PotentiometerPosition
        {
            /// <summary>
            /// Defines the speed setting for the potentiometer location.
            /// </summary>
            public decimal Velocity;
            /// <summary>
            /// Defines the threshold setting for the potentiometer location.
            /// </summary>
            public int Threshold;

            /// <summary>
            /// Constructor to create a new PotentiometerPosition from an existing one
            /// </summary>
            public PotentiometerPosition(PotentiometerPosition source)
            {
                Velocity = source.Velocity;
                Threshold = source.Threshold;
            }

            /// <summary>
            /// Constructor to create a new PotentiometerPosition from real units
            /// </summary>
            public PotentiometerPosition(int threshold, decimal velocity)
            {
                Velocity = velocity;
                Threshold = threshold;
            }

            /// <summary>
            /// Constructor to create a new PotentiometerPosition
            /// </summary>
            public PotentiometerPosition() { }
        }

        private PotentiometerPosition[] _positions;

        /// <summary>
        /// Reads the four positions through the source indexer, which throws
        /// ArgumentOutOfRangeException for an index of four or more.
        /// </summary>
        public PotentiometerParameters(PotentiometerParameters_DeviceUnit potentiometerParameters, DeviceUnitConverter deviceUnitConverter)
        {
            _positions = new PotentiometerPosition[4];

            for (int i = 0; i < 4; i++)
            {
                // DeviceUnitToRoundedReal may round the velocity, so a round trip may not keep the
                // exact decimal.
                decimal velocity = deviceUnitConverter.DeviceUnitToRoundedReal(potentiometerParameters[(uint)i].Velocity, DeviceUnitConverter.UnitType.Velocity, true);
                PotentiometerPosition position = new PotentiometerPosition(potentiometerParameters[(uint)i].Threshold, velocity);
                _positions[i] = position;
            }
        }

        /// <summary>
        /// Deep copy of all four positions; the two objects share no position objects.
        /// </summary>
        public PotentiometerParameters(PotentiometerParameters potentiometerParameters)
        {
            _positions = new PotentiometerPosition[4];

            for (int i = 0; i < 4; i++)
            {
                PotentiometerPosition position = new PotentiometerPosition(potentiometerParameters._positions[i]);
                _positions[i] = position;
            }
        }

        /// <summary>
        /// Fills all four slots, so each Positions entry is non-null from the start.
        /// </summary>
        public PotentiometerParameters() 
        { 
            _positions = new PotentiometerPosition[4];

            PotentiometerPosition position;

            // Initialise array properties to ensure marshalling works correctly 
            position = new PotentiometerPosition();
            _positions[0] = position;

            position = new PotentiometerPosition();
            _positions[1] = position;

            position = new PotentiometerPosition();
            _positions[2] = position;

            position = new PotentiometerPosition();
            _positions[3] = position;
        }

        /// <summary>
        /// Preset position details
        /// </summary>
        [TestClientFixedArray(4)]
        public PotentiometerPosition[] Positions
        {
            get { return _positions; }
        }
    }
}
