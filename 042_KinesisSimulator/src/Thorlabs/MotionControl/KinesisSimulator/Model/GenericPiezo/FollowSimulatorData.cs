/*
 * Holds the most recent piezo status behind one lock, so readers on other threads never see a
 * half-replaced status. Update swaps in a whole new status, and the getters and Clone read from
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class FollowSimulatorData
    {
        #region Private Fields

        /// <summary>
        /// Guards every read and the replacement of _status.
        /// </summary>
        private readonly object _lockObject = new object();
        
        private PiezoStatus _status = new PiezoStatus();

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so only derived types can create an instance.
        /// </summary>
        protected FollowSimulatorData()
        { }
        #endregion

        #region Public Properties
        
        public Int16 Position
        {
            get
            {
                lock (_lockObject)
                {
                    return _status.Position;
                }
            }
        }
        
        public Int16 Voltage
        {
            get
            {
                lock (_lockObject)
                {
                    return _status.Voltage;
                }
            }
        }
        
        public Boolean IsClosedLoop
        {
            get
            {
                lock (_lockObject)
                {
                    return _status.IsClosedLoop;
                }
            }
        }

        private UInt32 Status
        {
            get
            {
                lock (_lockObject)
                {
                    return _status.Status;
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// Monitor locks are re-entrant, so the property getters called inside can take _lockObject
        /// again. The whole snapshot is therefore read under one hold, and an Update cannot land
        /// between the fields.
        /// </summary>
        public PiezoStatus Clone()
        {
            lock (_lockObject)
            {
                return new PiezoStatus
                {
                    Position = Position,
                    Voltage = Voltage,
                    Status = Status
                };
            }
        }

        public void Update(PiezoStatus status)
        {
            lock (_lockObject)
            {
                // Swaps the whole status under the lock, so readers see either the old value or
                // the new one, never a mix.
                _status = status;
            }
        }

        #endregion

        #endregion

    }
}
