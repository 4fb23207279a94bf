using System;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Produces one short output that steps toward a target at a rate chosen by how far away it is,
    /// plus random noise, raised on a timer.
    /// </summary>
    public class RampedOutputSimulator
    {
        #region Fields

        public delegate void OutputUpdatedDelegate(int parameterId, short output, short rate);

        /// <summary>   Called the certain elaspsed time. </summary>
        private Timer _simulationTimer;

        private short _outputValue;

        private short _outputRate;

        /// <summary> Keep tabs on how it should be behaving. </summary>
        private readonly SimulationData _simulationData;

        /// <summary>   The maxium valid range. </summary>
        private readonly int _maxRange;

        /// <summary>   The minimum valid range. </summary>
        private readonly int _minRange;

        private readonly int _parameterId;

        /// <summary>
        /// The simulator timer is callback faster than can process reality e.g. the recorded value change before the log entry can be processed
        /// this flag breaks that behavior
        /// </summary>
        private bool _busy;

        /// <summary>
        /// The _random number generator class instance shared/reused for all instances of this class
        /// </summary>
        private static readonly Random _random = new Random((int)(DateTime.Now.Ticks % UInt32.MaxValue));

        private readonly object _lockObject = new object();

        #endregion

        #region Events

        public event OutputUpdatedDelegate OutputUpdated;

        private short RandomizePosition()
        {
            if (_simulationData.TargetNoise == 0)
            {
                return 0;
            }

            // Random.Next excludes its upper bound, so with noise 20 the offset is in -20..19.
            return (short)_random.Next(-_simulationData.TargetNoise, _simulationData.TargetNoise);
        }

        public void RequestUpdate()
        {
            Update(_outputValue, _outputRate);
        }

        #endregion


        #region Construction
        /// <summary>
        /// The constructor raises OutputUpdated with zero, but no handler can be attached yet, so
        /// only the fields are set.
        /// </summary>
        public RampedOutputSimulator(int parameterId, int minRange = short.MinValue, int maxRange = short.MaxValue)
        {
            _simulationData = new SimulationData((short)parameterId);

            _minRange = minRange;
            _maxRange = maxRange;
            _parameterId = parameterId;

            _outputValue = 0;
            _outputRate = 0;
            Update(_outputValue, _outputRate);
        }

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

        ~RampedOutputSimulator()
        {
            Dispose(false);
        }

        public void SetTargetOutput(short outputTarget)
        {
            lock (_lockObject)
            {
                if (outputTarget != _simulationData.TargetOutput)
                {
                    _simulationData.SetTargetOutput(outputTarget);
                    var logParams = new System.Collections.Generic.Dictionary<string, object>();
                    logParams["Target Output"] = _simulationData.TargetOutput;
                    EventLogManager.DefaultLogger.RecordDiagnostic(9999, "StrainGauge", "SetTargetOutput", logParams);
                }
            }
        }

        /// <summary>   Sets a target limits. </summary>
        /// <param name="noise">    The noise. </param>
        public void SetTargetLimits(short noise)
        {
            lock (_lockObject)
            {
                if (noise != _simulationData.TargetNoise)
                {
                    _simulationData.SetTargetLimits(noise);
                    var logParams = new System.Collections.Generic.Dictionary<string, object>();
                    logParams["Target Noise"] = _simulationData.TargetNoise;
                    EventLogManager.DefaultLogger.RecordDiagnostic(9999, "StrainGauge", "SetTargetLimits", logParams);
                }
            }
        }

        /// <summary>   Gets the current simulation data. </summary>
        /// <value> The current simulation data. </value>
        public SimulationData CurrentSimulationData
        {
            get { return _simulationData.Clone(); }
        }

        public bool Start(int interval)
        {
            // Each call creates a new timer without disposing an earlier one, so Stop only stops
            // the most recent.
            _simulationTimer = new Timer(SimulationTimerCallback, 0, interval, interval);
            return true;
        }

        public bool Stop()
        {
            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }

            return true;
        }
        #endregion

        #region Private methods
        private void Update(short output, short rate)
        {
            _outputValue = output;
            _outputRate = rate;
            var handler = OutputUpdated;
            if (handler != null)
            {
                handler(_parameterId, _outputValue, _outputRate);
            }
        }

        /// <summary>
        /// The busy flag drops ticks that arrive while an update is still running; the lock
        /// serialises against the setters.
        /// </summary>
        private void SimulationTimerCallback(object deviceID)
        {
            // ignore the call if we are busy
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
                catch (Exception ex)
                {
                    // Exceptions inside UpdateSimulation are caught there, so this wrap is only
                    // reached by failures outside it, and it is rethrown on a timer thread.
                    throw new SimulatorException("Simulator Timer Exception", ex);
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
                _simulationData.UpdateCurrentOutput();
                double newOutput = _simulationData.CurrentOutput + RandomizePosition();

                // The result is clamped to the configured range before the short cast, e.g. 32760
                // plus noise 19 stays at 32767 by default.
                Update((short)Math.Max(_minRange, Math.Min(_maxRange, newOutput)), _simulationData.CurrentRate);
            }
            catch (Exception)
            {
                //not much can be done with it
            }
        }
        #endregion

        #region Simulation Data Class

        public class SimulationData
        {
            /// <summary>
            /// Distance bands with the step size used in each; the final 0 band stops the search
            /// for any distance.
            /// </summary>
            private readonly int[] _bands = { 1000, 200, 100, 25, 0 };
            private readonly int[] _bandRates = { 100, 25, 10, 5, 0 };

            public SimulationData(short paramId)
            {
                ParameterID = paramId;
                TargetOutput = 2000;
                CurrentOutput = 2000;
                CurrentRate = 100;
                TargetNoise = 20;
            }

            /// <summary>   Sets the target output. </summary>
            /// <param name="targetOutput"> Target output. </param>
            public void SetTargetOutput(short targetOutput)
            {
                TargetOutput = targetOutput;
            }

            /// <summary>   Updates the current output. </summary>
            public void UpdateCurrentOutput()
            {
                // Step example from 2000 toward 2500: distance 500 falls in the 200 band, so the
                // step is 25 and the output becomes 2025.
                if (CurrentOutput != TargetOutput)
                {
                    int diff = TargetOutput - CurrentOutput;
                    int direction = (diff < 0) ? -1 : 1;

                    var absValue = Math.Abs(diff);
                    var index = 0;

                    // skip bands until you hit the right magnitude band
                    for (; absValue < _bands[index]; ++index) ;

                    // Inside a band the step is capped at that band's rate; in the last band
                    // (distance under 25) the whole distance is taken, so the target is reached
                    // exactly.
                    if (absValue > _bandRates[index] && _bands[index] != 0)
                    {
                        absValue = _bandRates[index];
                    }

                    CurrentRate = (short)(absValue);
                    CurrentOutput = (short)(CurrentOutput + (absValue * direction));
                }
                else
                {
                    CurrentRate = 0;
                }
            }

            /// <summary>   Sets a target limits. </summary>
            /// <param name="targetNoise">  Noise of the target. </param>
            public void SetTargetLimits(short targetNoise)
            {
                TargetNoise = targetNoise;
            }

            /// <summary>   Clones this object. </summary>
            /// <returns>   A copy of this object. </returns>
            public SimulationData Clone()
            {
                return new SimulationData(ParameterID) { TargetNoise = TargetNoise, TargetOutput = TargetOutput, CurrentOutput = CurrentOutput, CurrentRate = CurrentRate };
            }

            /// <summary>   Gets the target output. </summary>
            /// <value> The target output. </value>
            public short TargetOutput { get; private set; }

            public short CurrentOutput { get; private set; }

            public short CurrentRate { get; private set; }

            /// <summary>   Gets the noise of the target. </summary>
            /// <value> The target noise. </value>
            public short TargetNoise { get; private set; }

            public short ParameterID { get; private set; }

        }
        #endregion
    }
}
