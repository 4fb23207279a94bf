using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Class MoveSimulatorData holds move simulator update parameters with thread-safe access.
    /// </summary>
    public class MoveSimulatorData
    {
        #region Fields

        /// <summary>
        /// Move parameters are held as one value and replaced whole, so readers never see a
        /// half-applied update.
        /// </summary>
        private MoveSimulator.MoveUpdateParams _moveUpdateParams;
        /// <summary>
        /// Private lock object, so outside code cannot lock on it and block the readers and writer
        /// here.
        /// </summary>
        private readonly object _lockObject = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        protected MoveSimulatorData() 
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the move phase.
        /// </summary>
        /// <value>
        /// The move phase.
        /// </value>
        public MoveSimulator.MovePhases MovePhase
        {
            get
            {
                // Each getter locks separately, so reading several properties one after another
                // can mix two updates; use Clone for one consistent set.
                lock (_lockObject)
                {
                    return _moveUpdateParams.MovePhase;
                }
            }
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public decimal Position
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.Position;
                }
            }
        }

        /// <summary>
        /// Gets the velocity.
        /// </summary>
        /// <value>
        /// The velocity.
        /// </value>
        public decimal Velocity
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.Velocity;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is moving.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is moving; otherwise, <c>false</c>.
        /// </value>
        public bool IsMoving
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.IsMoving;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is jogging.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is jogging; otherwise, <c>false</c>.
        /// </value>
        public bool IsJogging
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.IsJogging;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is homing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is homing; otherwise, <c>false</c>.
        /// </value>
        public bool IsHoming
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.IsHoming;
                }
            }
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        public MoveSimulator.Directions Direction
        {
            get
            {
                lock (_lockObject)
                {
                    return _moveUpdateParams.Direction;
                }
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public MoveSimulator.MoveUpdateParams Clone()
        {
            lock (_lockObject)
            {
                // Returning the stored params gives the caller a copy, provided MoveUpdateParams
                // is a struct, which the Clone naming implies.
                return _moveUpdateParams;
            }
        }

        /// <summary>
        /// Updates this instance with the supplied move parameters.
        /// </summary>
        /// <param name="movePars">The move pars.</param>
        public void Update(MoveSimulator.MoveUpdateParams movePars)
        {
            lock (_lockObject)
            {
                // The whole parameter set is swapped under the lock so all getters see either the
                // old or the new set.
                _moveUpdateParams = movePars;
            }
        }
        #endregion
    }
}
