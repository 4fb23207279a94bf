using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The PotentiometerParameters_DeviceUnit object is used when reading or setting the parameter settings associated with the preset position potentiometer on the MFF101 motorised filter flipper.
    /// A single potentiometer has 4 preset positions, implemented using the PotentiometerPosition class.
    /// </summary>
    public class PotentiometerParameters_DeviceUnit
    {
        /// <summary>
        /// Defines each of the four preset position on the potentiometer device.
        /// </summary>
        public class PotentiometerPosition
        {
            /// <summary>
            /// Defines the speed setting for the potentiometer location.
            /// </summary>
            public int Velocity;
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
            /// Constructor to create a new PotentiometerPosition from device units
            /// </summary>
            public PotentiometerPosition(int threshold, int velocity)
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
        /// Reads four positions from the source; a shorter Positions array throws, and a null entry
        /// throws NullReferenceException.
        /// </summary>
        public PotentiometerParameters_DeviceUnit(PotentiometerParameters potentiometerParameters, DeviceUnitConverter deviceUnitConverter)
        {
            _positions = new PotentiometerPosition[4];

            for (int i = 0; i < 4; i++)
            {
                // Only velocity is converted; threshold is an integer in both forms.
                int velocity = deviceUnitConverter.RealToDeviceUnit(potentiometerParameters.Positions[i].Velocity, DeviceUnitConverter.UnitType.Velocity, true);
                PotentiometerPosition position = new PotentiometerPosition(potentiometerParameters.Positions[i].Threshold, velocity);
                _positions[i] = position;
            }
        }

        /// <summary>
        /// Deep copy: each position is a new object, so editing one object's positions never
        /// touches the other's.
        /// </summary>
        public PotentiometerParameters_DeviceUnit(PotentiometerParameters_DeviceUnit potentiometerParameters)
        {
            _positions = new PotentiometerPosition[4];

            for (int i = 0; i < 4; i++)
            {
                PotentiometerPosition position = new PotentiometerPosition(potentiometerParameters._positions[i]);
                _positions[i] = position;
            }
        }

        /// <summary>
        /// Fills all four slots, so neither Positions nor the indexer ever returns a null entry.
        /// </summary>
        public PotentiometerParameters_DeviceUnit() 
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
        public PotentiometerPosition[] Positions
        {
            get { return _positions; }
        }

        /// <summary>
        /// Provides access to the position structure by index.
        /// </summary>
        /// <param name="index">Required index</param>
        public PotentiometerPosition this[uint index]
        {
            get
            {
                // Index is unsigned, so a check against the upper bound alone rejects every
                // out-of-range value.
                if (index >= 4)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return _positions[index];
            }
        }
    }
}
