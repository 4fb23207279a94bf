using System;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;


namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class FollowSimulator : FollowSimulatorData
    {
        #region Members
        private static readonly Random _random = new Random((int)(DateTime.Now.Ticks % uint.MaxValue));
        private Timer _simulationTimer;
        private short _targetPosition;
        private short _targetVoltage;
        private bool _busy;


        #endregion

        #region Public Interface
        private short RandomizePosition(short minPos, short maxPos)
        {
            return (short)_random.Next(minPos, maxPos);
        }
        public delegate void StatusUpdatedDelegate(PiezoStatus status);
        public event StatusUpdatedDelegate StatusUpdated;

        public void RequestUpdate()
        {
            Update();
        }
        #endregion

        #region Properties
        private PiezoControlMode _controlMode = PiezoControlMode.OpenLoop;
        #endregion

        public FollowSimulator(short channelNo, int minPosition, int maxPosition, short? integrationFactor = null)
        {
            if (integrationFactor != null) 
            {
                _integrationFactor = (short)integrationFactor;
            }

            PiezoStatus status = new PiezoStatus
            {
                IsClosedLoop = false,
                ChannelEnabled = true,
                IsActive = true,
                IsActuatorFitted = true,
                IsFeedbackConnected = false,
                IsZeroed = false,
                IsZeroing = false,
            };

            Update(status);
        }

        #region IDisposable Members
        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                Stop();
                Disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Closes the resource, when Garbage Collecter disposes the object for exception-safety.
        /// </summary>
        ~FollowSimulator()
        {
            Dispose(false);
        }

        #endregion
        private readonly object _lockObject = new object();

        private short _integrationFactor = 50;   // The amount to integrate the motion

        /// <summary>
        /// Called to initialize the voltage in the simulation
        /// </summary>
        public void SetOutputVoltage(short voltage)
        {
            lock(_lockObject) 
            {
                _targetVoltage = voltage;
            }
        }
        /// <summary>
        /// Called to initialize the position in the simulation
        /// </summary>
        public void SetOutputPosition(short position)
        {
            lock (_lockObject)
            {
                _targetPosition = position;
            }
        }
        public void SetZeroFlags(bool zeroing, bool zeroed) 
        {
            var stat = Clone();
            stat.IsZeroed = zeroed;
            stat.IsZeroing = zeroing;
            Update(stat);
            Update();
        }

        public void SetChannelEnabled( bool enabled) 
        {
            var stat = Clone();
            stat.ChannelEnabled = enabled;
            Update(stat);
            Update();
        }
        /// <summary>
        /// Called to set the control mode
        /// </summary>
        public void SetControlMode(PiezoControlMode controlMode)
        {
            lock (_lockObject)
            {
                _controlMode = controlMode;
                var stat = Clone();
                stat.IsClosedLoop = controlMode == PiezoControlMode.ClosedLoop;
                Update(stat);
                Update();
            }
        }

        private bool UpdateCurrentState(short position, short voltage)
        {
            var stat = Clone();
            stat.IsClosedLoop = _controlMode == PiezoControlMode.ClosedLoop;
            stat.Position = position;
            stat.Voltage = voltage;
            Update(stat);
            Update();
            return true;
        }
        public bool PopulateStatusStruct(out PiezoStatusStruct status)
        {
            status = new PiezoStatusStruct();

            lock (_lockObject)
            {
                var clone = Clone();
                status.Position = clone.Position;
                status.Voltage = clone.Voltage;
                status.Status = clone.Status;
            }
            return true;
        }

        #region Timer and Threading
        public bool Start()
        {
            _simulationTimer = new Timer(SimulationTimerCallback, 0, 50, 50);
            
            return true;
        }
        public bool Stop()
        {
            if (_simulationTimer != null) {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }
            return true;
        }
        private void Update()
        {
            if (StatusUpdated != null) {
                StatusUpdated(Clone());
            }

        }
        private void SimulationTimerCallback(object deviceID)
        {
#if DEBUG
            if (_busy) {
                System.Diagnostics.Debug.WriteLine("SimulationTimerCallback Busy");
            }
#endif
            if (!_busy)
            {
                _busy = true;
                try
                {
                    lock (_lockObject)
                    {
                        UpdateSimulation();
                    }
                }
                catch (Exception e)
                {
                    throw new SimulatorException("Simulator Timer Exception", e);
                }
                finally
                {
                    _busy = false;
                }
            }
        }

        private void UpdateSimulation()
        {
            try
            {
            // Is closed loop or open loop
            if (IsClosedLoop)
            {
                short currentPos = Position;
                Int16 dif = (Int16)(currentPos - _targetPosition);

                if (dif < 0)
                {
                    dif = (Int16)Math.Max(Int16.MinValue / _integrationFactor, dif);
                }
                else
                {
                    dif = (Int16)Math.Min(Int16.MaxValue / _integrationFactor, dif);
                }
                currentPos = (short)(currentPos - dif);
                UpdateCurrentState(currentPos, Voltage);
            }
            else
            {

                short currentVoltage = Voltage;

                Int16 dif = (Int16)(currentVoltage - _targetVoltage);
                if (dif < 0)
                {
                    dif = (Int16)Math.Max(Int16.MinValue / _integrationFactor, dif);
                }
                else
                {
                    dif = (Int16)Math.Min(Int16.MaxValue / _integrationFactor, dif);
                }
                currentVoltage = (short)(currentVoltage - dif);
                UpdateCurrentState(Position, currentVoltage);
            }
            }
            catch (System.Exception)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("UpdateSimulation Exception");
#endif
            }

        }
        #endregion
    }
}
