using System;
using System.Diagnostics;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Builds an int output as the sum of the target, a periodic drift and random noise, each
    /// switchable through OutputMode, clamped to the range and raised on a timer.
    /// </summary>
    public class OutputSimulator
    {
        #region Fields

        [Flags]
        public enum OutputModes
        {
            Position = 0x01,
            Drift = 0x02,
            Noise = 0x04,
            All = 0x07
        };

        public delegate void OutputUpdatedDelegate(int parameterId, int output);

        /// <summary>   Called the certain elaspsed time. </summary>
        private Timer _simulationTimer;

        private int _outputValue;

        /// <summary> Keep tabs on how it should be behaving. </summary>
        private readonly SimulationData _simulationData;

        private readonly Func<TimeSpan, double, double, double> _simulatorFunction;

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

        public OutputModes OutputMode { get; set; }

        #endregion

        #region Logging

        //Stopwatch for elapsed simulation time
        private Stopwatch _stopWatch = new Stopwatch();

        #endregion

        #region Events

        public event OutputUpdatedDelegate OutputUpdated;

        private short RandomizePosition()
        {
            if (_simulationData.TargetNoise == 0)
            {
                return 0;
            }

            return (short)_random.Next(-_simulationData.TargetNoise, _simulationData.TargetNoise);
        }

        #endregion

        #region Simulation functions

        private readonly object _lockObject = new object();

        /// <summary>
        /// With the default of 36 a full 360-degree cycle of the drift function takes 10 seconds.
        /// </summary>
        private readonly double _cycleTimeFactor = 36;
        public static double SinSim(TimeSpan ts, double range, double cycleFactor)
        {
            // The elapsed time scaled by cycleFactor is an angle in degrees, wrapped to 0..360
            // before conversion to radians.
            double offsetMutliplier = Math.Sin(((ts.TotalSeconds * cycleFactor) % 360) * Math.PI / 180);
            return range * offsetMutliplier;
        }

        public static double CosSim(TimeSpan ts, double range, double cycleFactor)
        {
            double offsetMutliplier = Math.Cos(((ts.TotalSeconds * cycleFactor) % 360) * Math.PI / 180);
            return range * offsetMutliplier;
        }

        public static double SawSim(TimeSpan ts, double range, double cycleFactor)
        {
            // Rises linearly from 0 to just under range over one cycle and then drops back to 0.
            double offsetMutliplier = ((ts.TotalSeconds * cycleFactor) % 360) / 360.0;
            return range * offsetMutliplier;
        }

        /// <summary>
        /// Constructor of generic output simulator
        /// </summary>
        /// <param name="parameterId">The ParameterId of devices</param>
        /// <param name="simulatorFunction">The function which simulates modulation of the device</param>
        /// <param name="cycleTime">Modulation cycle time in second</param>
        /// <param name="minRange">Minimal range of the simulation</param>
        /// <param name="maxRange">Maximum range of the simulation</param>
        public OutputSimulator(int parameterId, Func<TimeSpan, double, double, double> simulatorFunction, double cycleTime, int minRange = short.MinValue, int maxRange = short.MaxValue)
        {
            OutputMode = OutputModes.All;
            _simulatorFunction = simulatorFunction;
            _simulationData = new SimulationData((short)parameterId);

            // Cycle time in seconds becomes degrees per second, e.g. 20 s gives 18; zero or
            // negative keeps the default.
            if(cycleTime > 0)
            {
                _cycleTimeFactor = 360.0 / cycleTime;
            }

            _minRange = minRange;
            _maxRange = maxRange;
            _parameterId = parameterId;

            _outputValue = 0;
            Update(_outputValue);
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

        ~OutputSimulator()
        {
            Dispose(false);               
        }

        public void RequestUpdate()
        {
            Update(_outputValue);
        }

        public void SetTargetOutput(int outputTarget)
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
        /// <param name="range">    The range. </param>
        /// <param name="noise">    The noise. </param>
        public void SetTargetLimits(int range, short noise)
        {
            lock (_lockObject)
            {
                if (range != _simulationData.TargetRange || noise != _simulationData.TargetNoise)
                {   
                    _simulationData.SetTargetLimits(range, noise); 
                    var logParams = new System.Collections.Generic.Dictionary<string, object>();
                    logParams["Target Range"] = _simulationData.TargetRange;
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
            // The stopwatch restarts on every Start, so the drift phase begins again at zero.
            _stopWatch.Restart();
            // Each call creates a new timer without disposing an earlier one, so Stop only stops
            // the most recent.
            _simulationTimer = new Timer(SimulationTimerCallback, 0, interval, interval);
            return true;
        }

        public bool Stop()
        {
            _stopWatch.Stop();

            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }

            return true;
        }
        #endregion

        #region Private methods
        private void Update(int output)
        {
            _outputValue = output;
            var handler = OutputUpdated;
            if (handler != null)
            {
                handler(_parameterId, _outputValue);
            }
        }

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
                // Elapsed time drives only the drift term; a stopped stopwatch freezes the drift
                // at its last phase.
                var elapsedTime = _stopWatch.Elapsed;

                double newOutput = 0;

                if(OutputMode.HasFlag(OutputModes.Position))
                {
                    newOutput += _simulationData.TargetOutput;
                }

                if (OutputMode.HasFlag(OutputModes.Drift) && _simulatorFunction != null)
                {
                    newOutput += _simulatorFunction(elapsedTime, _simulationData.TargetRange, _cycleTimeFactor);
                }

                if (OutputMode.HasFlag(OutputModes.Noise))
                {
                    newOutput += RandomizePosition();
                }

                // The sum is clamped as a double before the int cast, so drift beyond the range
                // limits cannot wrap.
                Update((int)Math.Max(_minRange, Math.Min(_maxRange, newOutput)));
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
            public SimulationData(short paramId)
            {
                ParameterID = paramId;
                TargetOutput = 0;
                TargetRange = 1024;
                TargetNoise = 256;
            }

            /// <summary>
            /// Resets to a quieter profile than the constructor defaults of range 1024 and noise
            /// 256.
            /// </summary>
            public void SetZero()
            {
                TargetOutput = 0;
                TargetRange = 256;
                TargetNoise = 16;
            }

            /// <summary>   Sets the target output. </summary>
            /// <param name="targetOutput"> Target output. </param>
            public void SetTargetOutput(int targetOutput)
            {
                TargetOutput = targetOutput;
            }

            /// <summary>   Sets a target limits. </summary>
            /// <param name="targetRange">  Range of the target. </param>
            /// <param name="targetNoise">  Noise of the target. </param>
            public void SetTargetLimits(int targetRange, short targetNoise)
            {
                TargetRange = targetRange;
                TargetNoise = targetNoise;
            }

            /// <summary>   Clones this object. </summary>
            /// <returns>   A copy of this object. </returns>
            public SimulationData Clone()
            {
                return new SimulationData(ParameterID) { TargetNoise = TargetNoise, TargetOutput = TargetOutput, TargetRange = TargetRange };
            }

            /// <summary>   Gets the target output. </summary>
            /// <value> The target output. </value>
            public int TargetOutput { get; private set; }
            /// <summary>   Gets the range of the target. </summary>
            /// <value> The target range. </value>
            public int TargetRange { get; private set; }
            /// <summary>   Gets the noise of the target. </summary>
            /// <value> The target noise. </value>
            public short TargetNoise { get; private set; }

            public short ParameterID { get; private set; }
        }
        #endregion
    }
}
