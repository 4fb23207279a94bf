/*
 * Holds four Int16 drive limits and settings: continuous current limit, excess energy limit, motor
 * signal limit and motor signal bias. Each one is stored exactly as set, with no range checks. The
 * copy constructor duplicates all four, and the default constructor leaves them at 0.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class ElectricOutputParameters
    {
        /// <summary>
        /// Each field is an Int16, so values fall between -32768 and 32767.
        /// </summary>
        private Int16 _continuousCurrentLimit;
        private Int16 _excessEnergyLimit;
        private Int16 _motorSignalBias;
        private Int16 _motorSignalLimit;

        /// <summary>
        /// Copies all four fields; the order of the copies has no effect. A null argument throws a
        /// NullReferenceException.
        /// </summary>
        public ElectricOutputParameters(ElectricOutputParameters electricOutputParameters)
        {
            this._motorSignalBias = electricOutputParameters._motorSignalBias;
            this._continuousCurrentLimit = electricOutputParameters._continuousCurrentLimit;
            this._excessEnergyLimit = electricOutputParameters._excessEnergyLimit;
            this._motorSignalLimit = electricOutputParameters._motorSignalLimit;
        }

        /// <summary>
        /// All four limits start at 0.
        /// </summary>
        public ElectricOutputParameters()
        {
        }

        public Int16 ContinuousCurrentLimit
        {
            get
            {
                return this._continuousCurrentLimit;
            }
            set
            {
                this._continuousCurrentLimit = value;
            }
        }

        public Int16 ExcessEnergyLimit
        {
            get
            {
                return this._excessEnergyLimit;
            }
            set
            {
                this._excessEnergyLimit = value;
            }
        }

        /// <summary>
        /// Stored separately from MotorSignalBias, with no check between the two.
        /// </summary>
        public Int16 MotorSignalLimit
        {
            get
            {
                return this._motorSignalLimit;
            }
            set
            {
                this._motorSignalLimit = value;
            }
        }

        public Int16 MotorSignalBias
        {
            get
            {
                return this._motorSignalBias;
            }
            set
            {
                this._motorSignalBias = value;
            }
        }
    }
}
