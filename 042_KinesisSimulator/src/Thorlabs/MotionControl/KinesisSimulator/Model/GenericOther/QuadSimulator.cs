/*
 * Simulates a quadrant detector. QuadStatus holds loop-mode flags in an inherited bit word, along
 * with X/Y position-difference, sum and demanded-position readings. QuadSimulator seeds the device
 * parameter store and then runs three OutputSimulator instances (sum, X and Y). Their
 * OutputUpdated callbacks write the readings into the shared Status under a lock and republish it.
 * Each republish packs Status into a FixedQuadStatus, writes it to several store entries on
 * GenericQuad, and raises StatusUpdated. InitializeSimulation must run before SimulateDemandedPos,
 * SimulateClosedLoopPosition, SimulateOperatingMode or SetTargetOutput, because those methods
 * dereference the output simulators it creates.
 */
using System;
using System.Runtime.InteropServices;

using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.OutputSimulator;
using Thorlabs.MotionControl.Tools.Logging;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// Loop-mode flags live in bits 0x1, 0x2 and 0x4 of the inherited word, and channel enabled
    /// lives in 0x80000000. The detector readings and the operating mode are plain auto-properties
    /// outside that word.
    /// </summary>
    public class QuadStatus : StatusBase
    {
        private const uint IsMonitoringMask = 0x00000001;
        private const uint IsOpenLoopMask = 0x00000002;
        private const uint IsClosedLoopMask = 0x00000004;

        private const uint ChannelEnabledMask = 0x80000000;

        /// <summary>
        /// The default state is channel enabled and open loop, with monitoring and closed loop off.
        /// That sets bits 0x80000000 and 0x2, which together give the 0x80000002 that
        /// InitializeSimulation seeds into Parameter9.
        /// </summary>
        public QuadStatus() : base()
        {
            ChannelEnabled = true;
            IsMonitoring = false;
            IsClosedLoop = false;
            IsOpenLoop = true;
        }

        /// <summary>
        /// Copies only the Status word. The flags match the source, but PosDifferenceX/Y, Sum,
        /// DemandedPosX/Y and OperatingMode keep their defaults.
        /// </summary>
        public QuadStatus(QuadStatus status)
        {
            Status = status.Status;
        }

        #region properties

        public bool IsMonitoring
        {
            get
            {
                return IsSet(IsMonitoringMask);
            }
            set
            {
                Set(IsMonitoringMask, value);
            }
        }

        public bool IsOpenLoop
        {
            get
            {
                return IsSet(IsOpenLoopMask);
            }
            set
            {
                Set(IsOpenLoopMask, value);
            }
        }

        public bool IsClosedLoop
        {
            get
            {
                return IsSet(IsClosedLoopMask);
            }
            set
            {
                Set(IsClosedLoopMask, value);
            }
        }

        public bool ChannelEnabled
        {
            get
            {
                return IsSet(ChannelEnabledMask);
            }
            set
            {
                Set(ChannelEnabledMask, value);
            }
        }

        public short PosDifferenceX
        {
            get;
            set;
        }

        public short PosDifferenceY
        {
            get;
            set;
        }

        public ushort Sum
        {
            get;
            set;
        }

        public short DemandedPosX
        {
            get;
            set;
        }

        public short DemandedPosY
        {
            get;
            set;
        }

        public QD_OperatingMode OperatingMode
        {
            get;
            set;
        }
        #endregion

    }


    public class QuadSimulator : SimulatorBase
    {
        /// <summary>
        /// The data list is non-null only when SetTargetOutput publishes, and it then holds the X
        /// and Y simulation data. operatingMode is non-null only when SimulateOperatingMode
        /// publishes.
        /// </summary>
        public delegate void StatusUpdatedDelegate(QuadStatus status, List<SimulationData> data, QD_OperatingMode? operatingMode);
        public event StatusUpdatedDelegate StatusUpdated;

        protected OutputSimulator _outputSimulatorX;
        protected OutputSimulator _outputSimulatorY;
        protected OutputSimulator _outputSimulatorSum;

        /// <summary>
        /// OnOutputUpdate and UpdateStatus(bool) both lock this object, and OnOutputUpdate reaches
        /// UpdateStatus(bool) while already holding it. C# lock is re-entrant on the same thread,
        /// so this nested acquisition does not deadlock.
        /// </summary>
        private readonly object _lockObject = new object();
        protected object LockObject { get { return _lockObject; } }

        /// <summary>
        /// Set by SimulateDemandedPos from ParameterD. SimulateOperatingMode uses it as the X/Y
        /// target when it leaves closed loop. It stays at zero until SimulateDemandedPos first
        /// finds data.
        /// </summary>
        protected QD_Position _currentDemandedPosition;
        /// <summary>
        /// Reset to (0,0) by every SimulateClosedLoopPosition call. SimulateOperatingMode uses it
        /// as the target on entering closed loop.
        /// </summary>
        protected QD_CloseLoopPosition _CurrentClosedLoopPosition;

        /// <summary>
        /// This is null when the base GenericDevice is not a GenericQuadDevice, and every store
        /// access in this class goes through it.
        /// </summary>
        protected GenericQuadDevice GenericQuad
        {
            get
            {
                return GenericDevice as GenericQuadDevice;
            }
        }

        protected QuadStatus Status
        {
            get;
            private set;
        }

        public QuadSimulator(long deviceID, int deviceType, byte deviceAddress, GenericQuadDevice GenericQuad) : base(deviceID, deviceType, deviceAddress, GenericQuad)
        {
            Status = new QuadStatus();
        }

        public override void InitializeSimulator()
        {
            // The three simulators exist only after InitializeSimulation, so before that the
            // update requests are skipped entirely.
            if (_outputSimulatorSum != null && _outputSimulatorX != null && _outputSimulatorY != null)
            {
                _outputSimulatorSum.RequestUpdate();
                _outputSimulatorX.RequestUpdate();
                _outputSimulatorY.RequestUpdate();
            }
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }

        /// <summary>
        /// The Disposed check skips repeated disposal. The output simulators are disposed before
        /// the base, and the null-conditional calls allow disposal before InitializeSimulation has
        /// created them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                _outputSimulatorX?.Dispose();
                _outputSimulatorY?.Dispose();
                _outputSimulatorSum?.Dispose();

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Seeds default parameters into GenericQuad's store, publishes an initial status with
        /// initialUpdate set, and then builds and starts the three output simulators. The minimum
        /// demands are -Int16.MaxValue, which is -32767 rather than -32768, so the demand range is
        /// symmetric.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID)
        {
            //  base settings
            GenericQuad.UpdateData<byte>(DeviceConstants.Getters.PZ_GET_NUMCHANNELS, DeviceAddress, 1);
            GenericQuad.UpdateData<UInt16>(DeviceConstants.Getters.PZ_GET_MAXDACVALUE, DeviceAddress, 0);

            // setting for Parameter1
            GenericQuad.UpdateData<QD_LoopParametersEx>(DeviceConstants.SubParameters.Parameter1,
                new QD_LoopParametersEx()
                {
                    proportionalGain = 0.005f,
                    derivativeGain = 0.6f,
                    integralGain = 0.004f,
                }
            );


            // setting for Parameter3 
            GenericQuad.UpdateData<FixedQuadReading>(DeviceConstants.SubParameters.Parameter3, new FixedQuadReading());

            // setting for Parameter5
            GenericQuad.UpdateData<QD_PositionDemandParameters>(DeviceConstants.SubParameters.Parameter5,
                new QD_PositionDemandParameters()
                {
                    maxXdemand = Int16.MaxValue,
                    maxYdemand = Int16.MaxValue,
                    minXdemand = (Int16)(-1 * Int16.MaxValue),
                    minYdemand = (Int16)(-1 * Int16.MaxValue),
                    lowVoltageOutputRoute = QD_LowVoltageRoute.QD_SMAOnly,
                    openLoopOption = QD_OpenLoopHoldValues.QD_HoldOnZero,
                    xFeedbackSignedGain = Int16.MaxValue,
                    yFeedbackSignedGain = Int16.MaxValue,
                }
            );

            // setting for Parameter7
            GenericQuad.UpdateData<Int16>(DeviceConstants.SubParameters.Parameter7, 0x00000001);

            // setting for Parameter9
            GenericQuad.UpdateData<UInt32>(DeviceConstants.SubParameters.Parameter9, 0x80000002);

            // setting for ParameterB
            GenericQuad.UpdateData<QD_MMIParams>(DeviceConstants.SubParameters.ParameterB,
                new QD_MMIParams()
                {
                    displayIntensity = 60,
                    displayMode = 0,
                    displayDimTimeout = 0x0000040A,
                }
            );

            // setting for ParameterD
            GenericQuad.UpdateData<QD_Position>(DeviceConstants.SubParameters.ParameterD,
                new QD_Position()
                {
                    _x = 0,
                    _y = 0,
                }
            );

            // setting for ParameterE
            GenericQuad.UpdateData<QD_LoopParameters>(DeviceConstants.SubParameters.ParameterE,
                new QD_LoopParameters()
                {
                    proportionalGain = 1.00f,
                    derivativeGain = 0.0f,
                    integralGain = 0.75f,
                    lowPassFilterCutOffFreq = 1000.00f,
                    lowPassFilterEnabled = QD_FilterEnable.QD_Disabled,
                    notchFilterEnabled = QD_FilterEnable.QD_Disabled,
                    notchFilterCenterFrequency = 300.00f,
                    notchFilterQ = 15.00f,
                }
            );

            // Runs before the simulators exist. That works because UpdateStatus(bool) reads only
            // Status, so the first published readings are all zero.
            UpdateStatus(true);

            // sum simulation
            _outputSimulatorSum = new OutputSimulator(1, OutputSimulator.SinSim, 20d, 0, 65535);
            // The ids 1, 2 and 3 passed to the constructors are the values OnOutputUpdate switches
            // on. The sum range 0..65535 matches the UInt16 it is cast to, and its initial target
            // is 0x1000, which is 4096.
            _outputSimulatorSum.SetTargetOutput(0x1000);
            _outputSimulatorSum.SetTargetLimits(256, 32);
            _outputSimulatorSum.OutputUpdated += OnOutputUpdate;

            // x simulation
            _outputSimulatorX = new OutputSimulator(2, OutputSimulator.SinSim, 10d, -32768, 32767);
            // The X output range -32768..32767 matches the Int16 cast in OnOutputUpdate. X starts
            // targeted at zero with limits (32, 2).
            _outputSimulatorX.SetTargetOutput(0);
            _outputSimulatorX.SetTargetLimits(32, 2);
            _outputSimulatorX.OutputUpdated += OnOutputUpdate;

            // y simulation
            _outputSimulatorY = new OutputSimulator(3, OutputSimulator.CosSim, 10d, -32768, 32767);
            // Y uses the cosine generator instead of sine and gets wider limits than X: 0x200,
            // which is 512, and 32.
            _outputSimulatorY.SetTargetOutput(0);
            _outputSimulatorY.SetTargetLimits(0x200, 32);
            _outputSimulatorY.OutputUpdated += OnOutputUpdate;

            // The handlers are attached before Start, so the first outputs produced already reach
            // OnOutputUpdate.
            _outputSimulatorSum.Start(150);
            _outputSimulatorX.Start(150);
            _outputSimulatorY.Start(150);

            return true;
        }
        /// <summary>
        /// Only stops the simulators and detaches the handlers; disposing them is left to Dispose.
        /// Nothing happens unless all three simulators were created.
        /// </summary>
        public void ShutDown()
        {
            // shut down
            if (_outputSimulatorSum != null && _outputSimulatorX != null && _outputSimulatorY != null)
            {
                _outputSimulatorSum.Stop();
                _outputSimulatorSum.OutputUpdated -= OnOutputUpdate;
                _outputSimulatorX.Stop();
                _outputSimulatorX.OutputUpdated -= OnOutputUpdate;
                _outputSimulatorY.Stop();
                _outputSimulatorY.OutputUpdated -= OnOutputUpdate;
            }
        }

        /// <summary>
        /// Handles update callback from sub simulators
        /// </summary>
        /// <param name="parameterId"></param>
        /// <param name="outputValue"></param>
        protected void OnOutputUpdate(int parameterId, int outputValue)
        {
            // Output callbacks and status packing share Status, so the field write and the
            // republish happen as one locked step.
            lock (_lockObject)
            {
                // An id other than 1, 2 or 3 changes no reading but still republishes the status.
                // Values inside each simulator's constructor range fit their casts unchanged.
                switch (parameterId)
                {
                    case 1: // sum
                        Status.Sum = (UInt16)outputValue;
                        break;
                    case 2: // x
                        Status.PosDifferenceX = (Int16)outputValue;
                        break;
                    case 3: // y
                        Status.PosDifferenceY = (Int16)outputValue;
                        break;
                }
                // Publishes with no simulation data and no operating mode, so subscribers see only
                // the new readings.
                UpdateStatus(null, null);
            }
        }

        /// <summary>
        /// Method to update all status variables and update external only flags
        /// </summary>
        /// <param name="data"></param>
        /// <param name="operatingMode"></param>
        public void UpdateStatus(List<SimulationData> data, QD_OperatingMode? operatingMode)
        {
            // Writes the store before raising the event, so subscribers that read the store see
            // the new values. Subscribers receive the live Status instance, not a copy.
            UpdateStatus(false);   // base update

            StatusUpdated?.Invoke(Status, data, operatingMode);
        }

        /// <summary>
        /// Use this function to override Quad status values.
        /// This is required where the status values are controled automatically by inherited class ffunctions and we need this control to take override the values.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        protected virtual QuadStatus OverrideStatus(QuadStatus status)
        {
            // Only the Status word of the returned object is used by UpdateStatus(bool), so an
            // override changes the published flags without altering the readings.
            return status;
        }
        /// <summary>
        /// Packs the current readings and the possibly overridden flags into a FixedQuadStatus. It
        /// writes them under the getter and Parameter3/9/D, then returns the status-update getter
        /// for the caller.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            lock (_lockObject)
            {
                // setting for initial status
                FixedQuadStatus fqs = new FixedQuadStatus();
                fqs._readings._posDifference._x = Status.PosDifferenceX;
                fqs._readings._posDifference._y = Status.PosDifferenceY;
                // The demanded X is negated in the packed reading but Y is not: DemandedPosX 100
                // and DemandedPosY 100 give -100 and 100. ParameterD still receives the un-negated
                // values.
                fqs._readings._demandedPos._x = (Int16)(Status.DemandedPosX * -1);
                fqs._readings._demandedPos._y = Status.DemandedPosY;
                fqs._readings._sum = Status.Sum;

                fqs._status = OverrideStatus(Status).Status;

                GenericQuad.UpdateData<FixedQuadStatus>(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, fqs, initialUpdate);
                GenericQuad.UpdateData<FixedQuadReading>(DeviceConstants.SubParameters.Parameter3, fqs._readings, initialUpdate);
                GenericQuad.UpdateData<UInt32>(DeviceConstants.SubParameters.Parameter9, fqs._status, initialUpdate);
                GenericQuad.UpdateData<QD_Position>(DeviceConstants.SubParameters.ParameterD, new QD_Position() { _x = Status.DemandedPosX, _y = Status.DemandedPosY });
            }
            return GetUpdateStatusGetter();
        }

        /// <summary>
        /// Method to get the device specific update status message getter
        /// </summary>
        /// <returns></returns>
        protected DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.PZ_GET_STATUSUPDATE;
        }

        /// <summary>
        /// Sets the opperating mode param
        /// </summary>
        /// <param name="operatingMode"></param>
        public void SetOperatingMode(QD_OperatingMode operatingMode)
        {
            // Writes the mode into Parameter7 and then reads it back through
            // SimulateOperatingMode. A mode set here therefore follows the same path as one
            // written to Parameter7 any other way.
            GenericQuad.UpdateData<OperatingModeStruct>(DeviceConstants.SubParameters.Parameter7, new OperatingModeStruct() { mode = operatingMode }, false);
            SimulateOperatingMode();
        }

        #region Quad Parameters simulation
        /// <summary>
        /// Simulates the demanded position (set in Open Loop mode only)
        /// </summary>
        /// <returns></returns>
        public bool SimulateDemandedPos()
        {
            // Always returns true. A missing ParameterD leaves everything unchanged. The new
            // position drives the X/Y outputs only in open loop, and the sum target is reissued at
            // its current value.
            QD_Position? position = GenericQuad.RetrieveData<QD_Position>(DeviceConstants.SubParameters.ParameterD);
            if (position != null)
            {
                _currentDemandedPosition = position.Value;
                if (Status.IsOpenLoop)
                {
                    SetTargetOutput(_currentDemandedPosition._x, _currentDemandedPosition._y, (UInt16)_outputSimulatorSum.CurrentSimulationData.TargetOutput);
                }
            }
            return true;
        }

        /// <summary>
        /// Simulates the closed loop position
        /// </summary>
        /// <returns></returns>
        public virtual bool SimulateClosedLoopPosition()
        {
            // The closed-loop position is reset to the origin on every call, and it drives the
            // outputs only while the closed-loop flag is set.
            _CurrentClosedLoopPosition = new QD_CloseLoopPosition() { _x = 0, _y = 0 };
            if (Status.IsClosedLoop)
            {
                SetTargetOutput(_CurrentClosedLoopPosition._x, _CurrentClosedLoopPosition._y, (UInt16)_outputSimulatorSum.CurrentSimulationData.TargetOutput);
            }
            return true;
        }

        /// <summary>
        /// Simulates the operational mode parameter
        /// </summary>
        /// <returns></returns>
        public virtual bool SimulateOperatingMode()
        {
            // Turns the stored Parameter7 mode into flags and output modes. Monitor sets all three
            // outputs to All. Open loop and closed loop set X/Y to Position and keep the sum at
            // All. Leaving closed loop retargets X/Y to the last demanded position, and entering
            // it retargets them to the closed-loop position. The SetTargetOutput calls publish
            // while the old closed-loop flag is still set, so the final UpdateStatus publishes the
            // settled flags together with the mode. An unrecognised mode changes no flag but is
            // still published. A missing Parameter7 publishes nothing, and the method returns true
            // either way.
            OperatingModeStruct? operatingMode = GenericQuad.RetrieveData<OperatingModeStruct>(DeviceConstants.SubParameters.Parameter7);

            if (operatingMode != null)
            {
                switch (operatingMode.Value.mode)
                {
                    case QD_OperatingMode.QD_Monitor:
                        Status.IsMonitoring = true;
                        Status.IsOpenLoop = false;
                        if (Status.IsClosedLoop)
                        {
                            SetTargetOutput(_currentDemandedPosition._x, _currentDemandedPosition._y, (UInt16)_outputSimulatorSum.CurrentSimulationData.TargetOutput);
                            Status.IsClosedLoop = false;
                        }

                        _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.All;
                        _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.All;
                        _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                        break;
                    case QD_OperatingMode.QD_OpenLoop:
                        Status.IsMonitoring = false;
                        Status.IsOpenLoop = true;
                        if (Status.IsClosedLoop)
                        {
                            SetTargetOutput(_currentDemandedPosition._x, _currentDemandedPosition._y, (UInt16)_outputSimulatorSum.CurrentSimulationData.TargetOutput);
                            Status.IsClosedLoop = false;
                        }
                        _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position;
                        _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position;
                        _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                        break;
                    case QD_OperatingMode.QD_ClosedLoop:
                        Status.IsMonitoring = false;
                        Status.IsOpenLoop = false;
                        if (!Status.IsClosedLoop)
                        {
                            SetTargetOutput(_CurrentClosedLoopPosition._x, _CurrentClosedLoopPosition._y, (UInt16)_outputSimulatorSum.CurrentSimulationData.TargetOutput);
                            Status.IsClosedLoop = true;
                        }

                        _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position;
                        _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position;
                        _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                        break;
                }

                UpdateStatus(null, operatingMode.Value.mode);
            }
            return true;
        }

        /// <summary>
        /// Simulates the enable channel param
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="destination"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // The base handler runs first. Only a two-byte payload is acted on, and its second
            // byte must equal 1 to enable. For example, {x,1} enables, while {x,0} or {x,2}
            // disables. Any other length returns false and leaves the status as it was.
            base.EnableChannel(cmd, destination, bytes);

            if (bytes.Length == 2)
            {
                SetChannelEnabled(bytes[1] == 1);
                // SetChannelEnabled has already published with the event. This second call
                // rewrites the store without raising StatusUpdated again.
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        public void SetChannelEnabled(bool enabled)
        {
            this.Status.ChannelEnabled = enabled;
            this.UpdateStatus(null, null);
        }
        #endregion

        /// <summary>
        /// On each update tick, the PZ_GET_POSCONTROLMODE response is sent with the fixed value
        /// 0x01.
        /// </summary>
        protected override void OnUpdateTimer()
        {
            GenericQuad.SendResponse(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, (Int16)0x01);
        }

        /// <summary>
        /// Also records the X/Y targets as the demanded position, so the next status packing
        /// carries them, with X negated. The event data lists only the X and Y simulation data, not
        /// the sum.
        /// </summary>
        public void SetTargetOutput(Int16 xTarget, Int16 yTarget, UInt16 sumTarget)
        {
            _outputSimulatorX.SetTargetOutput(xTarget);
            _outputSimulatorY.SetTargetOutput(yTarget);
            _outputSimulatorSum.SetTargetOutput(sumTarget);

            Status.DemandedPosX = xTarget;
            Status.DemandedPosY = yTarget;

            var simData = new List<SimulationData>() {
                _outputSimulatorX.CurrentSimulationData,
                _outputSimulatorY.CurrentSimulationData
            };

            UpdateStatus(simData, null);
        }

        /// <summary>
        /// The same range and noise go to all three outputs, so this replaces the separate sum
        /// limits set in InitializeSimulation.
        /// </summary>
        public void SetTargetLimits(Int16 targetRange, Int16 targetNoise)
        {
            _outputSimulatorX.SetTargetLimits(targetRange, targetNoise);
            _outputSimulatorY.SetTargetLimits(targetRange, targetNoise);
            _outputSimulatorSum.SetTargetLimits(targetRange, targetNoise);
        }
        
        /// <summary>
        /// Logs the store request and returns false; no parameters are persisted here.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));


            return false;
        }

        /// <summary>
        /// Logs the acknowledgement under the assembly-communication diagnostic category and always
        /// returns true.
        /// </summary>
        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.AssemblyCommunication, "Quad Status Ack received", Cmd(cmd));
            return true;
        }

        /// <summary>
        /// Wraps the mode in a one-byte-packed struct so that it can pass through UpdateData and
        /// RetrieveData for Parameter7 as a struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct OperatingModeStruct
        {
            public QD_OperatingMode mode;
        }
    }
}
