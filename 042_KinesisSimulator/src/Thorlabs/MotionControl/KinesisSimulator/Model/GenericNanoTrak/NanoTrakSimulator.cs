/*
 * Simulates a NanoTrak device. InitializeSimulation seeds the device's parameter store through
 * UpdateData, then builds and starts three OutputSimulator generators: id 1 drives the signal
 * reading, id 2 the X position and id 3 the Y position. Every generator callback lands in
 * OnOutputUpdate, which, under the lock, turns the value into Status fields and republishes them
 * through UpdateStatus, which also raises StatusUpdated. Command handlers read parameters back
 * with RetrieveData and copy them into Status or the simulator's own state. InitializeSimulation
 * must run before SimulateOperatingMode, SetNTMode, SetCircleHome, SetTargetOutput or
 * SetTargetLimits, because those use the generator fields without a null check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    public class NanoTrakSimulator : SimulatorBase
    {
        #region Nested type: ModeStruct

        /// <summary>
        /// Sequential layout with Pack = 1 keeps state then mode in declared order with no padding
        /// between them; InitializeSimulation and SetNTMode store it under PZ_GET_NTMODE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ModeStruct
        {
            public NT_State state;
            public NT_ModeX mode;
        }

        #endregion

        #region Nested type: StatusUpdatedDelegate

        /// <summary>
        /// data is non-null only when raised from SetTargetOutput, and mode is non-null only when
        /// raised from SimulateOperatingMode; all other raises pass null for both.
        /// </summary>
        public delegate void StatusUpdatedDelegate(NanoTrakStatus status, List<OutputSimulator.SimulationData> data, NT_Mode? mode);

        #endregion

        /// <summary>
        /// ABS_MIN and ABS_MAX bound the signal generator, and ABS_START = (262144 + 131072) / 2 =
        /// 196608 is its initial target.
        /// </summary>
        private const int ABS_MAX = 262144;
        private const int ABS_MIN = 131072;
        private const int ABS_START = (ABS_MAX + ABS_MIN) / 2;
        private const int ABS_DRIFT = 61440;
        /// <summary>
        /// The signal value is split by REL_BAND: value / 24576 % 16 gives the range index and
        /// value % 24576 + 8192 the relative reading; between ABS_MIN and ABS_MAX the index runs
        /// from 5 to 10.
        /// </summary>
        private const int REL_OFFSET = 8192;
        private const int REL_BAND = 24576;
        /// <summary>
        /// The absolute reading is value * 1e-5 / 262144, so ABS_START gives 0.75e-5, which is
        /// above the default tracking threshold of 1e-7.
        /// </summary>
        private const float ABS_FACTOR = 1.0E-5F;


        /// <summary>
        /// Guards Status between generator callbacks and UpdateStatus; C# locks are re-entrant, so
        /// OnOutputUpdate can call UpdateStatus while holding it.
        /// </summary>
        private readonly object _lockObject = new object();

        protected OutputSimulator _outputSimulatorX;
        protected OutputSimulator _outputSimulatorY;
        protected OutputSimulator _outputSimulatorSum;
        /// <summary>
        /// Compared with the absolute reading to set TrackingWithSignal; UpdateTrackingThreshold
        /// reloads it from the store.
        /// </summary>
        private float _trackingThreshold = 0.0000001F;
        /// <summary>
        /// Decides which position axes OnOutputUpdate copies, and which bits SimulateOperatingMode
        /// sets.
        /// </summary>
        private NT_Mode _currentMode = NT_Mode.NT_Tracking;
        /// <summary>
        /// Only ever AutoRangeAtSelected or ManualRangeAtSelected, because SimulateTIARange folds
        /// the two parameter modes into these.
        /// </summary>
        private NT_TIARangeMode _tiaRangeMode = NT_TIARangeMode.NT_AutoRangeAtSelected;
        /// <summary>
        /// In auto mode every signal callback overwrites this; in manual mode it stays fixed and
        /// each signal value is judged against it.
        /// </summary>
        private NT_TIARange _tiaRange = NT_TIARange.NT_TIARange13_3mA;

        public NanoTrakSimulator(long deviceID, int deviceType, byte deviceAddress, GenericNanoTrakDevice GenericQuad)
            : base(deviceID, deviceType, deviceAddress, GenericQuad)
        {
            // These values match the defaults InitializeSimulation publishes: the diameter 9946
            // seeds NT_CircleParameters, and 147 and 600 equal the stored phase and gain pairs.
            // ChannelEnabled is set by the NanoTrakStatus constructor.
            Status = new NanoTrakStatus
            {
                _circleDiameter = 9946,
                AutoRanging = true,
                OverReading = false,
                UnderReading = false,
                Tracking = true,
                TrackingAOnly = false,
                TrackingBOnly = false,
                TrackingWithSignal = true,
                _phaseCompensationX = 147,
                _phaseCompensationY = 147,
                _tiaGain = 600,
                _underOrOverRead = NT_UnderOrOver.NT_InRange
            };
        }

        protected object LockObject
        {
            get { return _lockObject; }
        }

        protected GenericNanoTrakDevice NanoTrak
        {
            get { return GenericDevice as GenericNanoTrakDevice; }
        }

        protected NanoTrakStatus Status { get; private set; }

        public event StatusUpdatedDelegate StatusUpdated;

        public override void InitializeSimulator()
        {
            // Before InitializeSimulation has built the generators this does nothing; afterwards
            // it asks each one to report again.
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
        /// The simulator fields stay null until InitializeSimulation has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Once Disposed is set, a second call skips both the generator disposal and
            // base.Dispose.
            if (!Disposed)
            {
                if (_outputSimulatorX != null) _outputSimulatorX.Dispose();
                if (_outputSimulatorY != null) _outputSimulatorY.Dispose();
                if (_outputSimulatorSum != null) _outputSimulatorSum.Dispose();
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Order matters: parameters are stored first, the initial status is published next, and
        /// the generators start last. The deviceID argument is not read, and the method returns
        /// true on every path.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID)
        {
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_REQ_NANOTRAKSTATUSUPDATEUSB, DeviceAddress,
                (byte)0x01, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTMODE, DeviceAddress,
                new ModeStruct {mode = NT_ModeX.NT_Tracking, state = NT_State.NT_TrackingOK}, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTTRACKTHRESHOLD, DeviceAddress,
                _trackingThreshold, true);
            // SetCircleHome reads this pair back and sends it to the X and Y generators as
            // targets.
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTCIRCHOMEPOS, DeviceAddress,
                new NT_HVComponent{ horizontalComponent = 16383, verticalComponent = 16383}, true);              
            // SetCircleDiameter clamps to minDiameter and maxDiameter only while mode is
            // NT_AbsPowerCircleMode; in the mode stored here the diameter is taken as sent.
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS, DeviceAddress,
                new NT_CircleParameters
                {
                    algorithmAdjustment = NT_CircleAdjustment.NT_LinearCircleAdjustment,
                    diameter = Status._circleDiameter,
                    minDiameter = 0x0CCC,
                    maxDiameter = 0x1999,
                    mode = NT_CircleDiameterMode.NT_ParameterCircleMode,
                    samplesPerRevolution = 160                    
                       
                }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTCIRCDIAELUT, DeviceAddress,
                new NT_CircleDiameterLUT
                {
                    LUTdiameter = new short[]
                    {
                        0, 0, 0x3334, 0x30A4, 0x2E16, 0x2B86, 0x28F6, 0x2668, 0x23D8, 0x2148, 0x1EB8, 0x1C2A,
                        0x199A, 0x170A, 0x147C, 0x11EC
                    }
                }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTPHASECOMPPARAMS, DeviceAddress, 
                new NT_PhaseCompensationPars
                {
                    Mode = 2, 
                    Pair = new NT_HVComponent{ horizontalComponent = 147, verticalComponent = 147}
                },true);
            // SimulateTIARange reads this back; its mode matches the _tiaRangeMode default, so
            // stored state and field agree from the start.
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTTIARANGEPARAMS, DeviceAddress, 
                new NT_TIARangeParameters
                {
                    changeToOddOrEven = NT_OddOrEven.NT_OddAndEven,
                    downLimit = 0x0096,
                    mode = NT_TIARangeMode.NT_AutoRangeAtSelected,
                    newRange = NT_TIARange.NT_TIARange3_30nA,
                    settleSamples = 4,
                    upLimit = 0x0352
                },true);
            // SimulateTIAGain copies this gain into Status._tiaGain.
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTGAINPARAMS, DeviceAddress,
                new NT_GainParameters
                {
                    controlMode = 2, 
                    gain = 600
                },true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTFEEDBACKSRC, DeviceAddress,
                (byte) 0x01, true);
            
            // Publishes the status before any generator exists; the override shown does not read
            // the initialUpdate flag.
            UpdateStatus(true);

            // ReSharper disable once UseObjectOrCollectionInitializer
            _outputSimulatorSum = new OutputSimulator(1, OutputSimulator.SinSim, 30, ABS_MIN, ABS_MAX);
            // At the start target of 196608 the callback yields range index 8 and relative reading
            // 8192 (196608 / 24576 = 8, remainder 0).
            _outputSimulatorSum.SetTargetOutput(ABS_START);
            _outputSimulatorSum.SetTargetLimits(ABS_DRIFT, 0);
            // All three generators share one handler, and their constructor ids 1, 2 and 3 are the
            // cases OnOutputUpdate switches on.
            _outputSimulatorSum.OutputUpdated += OnOutputUpdate;

            // ReSharper disable once UseObjectOrCollectionInitializer
            _outputSimulatorX = new OutputSimulator(2, OutputSimulator.SinSim, 10, 0, 0xFFFF);
            // X aims at 0x8000, the middle of its 0 to 0xFFFF span; SetCircleHome and
            // SetTargetOutput move this target later.
            _outputSimulatorX.SetTargetOutput(0x8000);
            _outputSimulatorX.SetTargetLimits(0x1000, 32);
            _outputSimulatorX.OutputUpdated += OnOutputUpdate;

            // ReSharper disable once UseObjectOrCollectionInitializer
            _outputSimulatorY = new OutputSimulator(3, OutputSimulator.CosSim, 10, 0, 0xFFFF);
            // Y matches X except that it uses CosSim where X uses SinSim.
            _outputSimulatorY.SetTargetOutput(0x8000);
            _outputSimulatorY.SetTargetLimits(0x1000, 32);
            _outputSimulatorY.OutputUpdated += OnOutputUpdate;

            // Generators start only after all three are subscribed.
            _outputSimulatorSum.Start(150);
            _outputSimulatorX.Start(150);
            _outputSimulatorY.Start(150);

            return true;
        }

        public void ShutDown()
        {
            // Stops and unsubscribes the generators but keeps the fields, so Dispose can still
            // dispose them later; with any field null this does nothing.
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
        /// Runs on generator callbacks and maps each id to Status fields, then republishes, all
        /// inside the lock.
        /// </summary>
        protected void OnOutputUpdate(int parameterId, int outputValue)
        {
            lock (_lockObject)
            {
                switch (parameterId)
                {
                    case 1:
                    {
                        Status._absoluteReading = outputValue * ABS_FACTOR / (1.0f * ABS_MAX);
                        // TrackingWithSignal is re-evaluated only while the Tracking bit is set;
                        // in Piezo and Latch modes it keeps the false that SimulateOperatingMode
                        // wrote.
                        if (Status.Tracking)
                        {
                            Status.TrackingWithSignal = Status._absoluteReading >= _trackingThreshold;
                        }
                        if (_tiaRangeMode == NT_TIARangeMode.NT_AutoRangeAtSelected)
                        {
                            // Auto range follows the signal, for example 150000 / 24576 = 6, so
                            // the index is 6 and the relative reading is 150000 % 24576 + 8192 =
                            // 10736. The index is cast straight to the enum.
                            _tiaRange = (NT_TIARange) (ushort) ((outputValue/REL_BAND)%16);
                            Status._selectedRange = _tiaRange;
                            Status._relativeReading = (ushort) ((outputValue%REL_BAND) + REL_OFFSET);
                            Status.OverReading = false;
                            Status.UnderReading = false;
                            Status._underOrOverRead = NT_UnderOrOver.NT_InRange;

                        }
                        else
                        {
                            // Manual mode keeps _tiaRange and only compares it with the index this
                            // value would give. With range 8, the value 131072 gives index 5,
                            // which is an under-read with reading 0, while 245760 gives index 10,
                            // an over-read with reading 0x7FFF.
                            NT_TIARange ptrNewRange = (NT_TIARange)(ushort)((outputValue / REL_BAND) % 16);
                            Status._selectedRange = _tiaRange;
                            if (ptrNewRange < _tiaRange)
                            {
                                Status._relativeReading = 0;
                                Status.OverReading = false;
                                Status.UnderReading = true;
                                Status._underOrOverRead = NT_UnderOrOver.NT_UnderRange;

                            }
                            else if (ptrNewRange > _tiaRange)
                            {
                                Status._relativeReading = 0x7FFF;
                                Status.OverReading = true;
                                Status.UnderReading = false;
                                Status._underOrOverRead = NT_UnderOrOver.NT_OverRange;

                            }
                            else
                            {
                                Status._relativeReading = (ushort) ((outputValue%REL_BAND) + REL_OFFSET);
                                Status.OverReading = false;
                                Status.UnderReading = false;
                                Status._underOrOverRead = NT_UnderOrOver.NT_InRange;
                            }
                        }
                        break;
                    }

                    case 2:
                    {
                        // In Piezo, Latch and VerticalTracking modes X is not updated and keeps
                        // its last value; Y is treated the same way below.
                        if (_currentMode == NT_Mode.NT_Tracking || _currentMode == NT_Mode.NT_HorizontalTracking)
                            Status._positionX = (ushort) outputValue;
                        break;
                    }
                    case 3:
                    {
                        if (_currentMode == NT_Mode.NT_Tracking || _currentMode == NT_Mode.NT_VerticalTracking)
                            Status._positionY = (ushort) outputValue;
                        break;
                    }
                }
                // Publishes after every callback, whichever id arrived.
                UpdateStatus(null, null);
            }
        }

        /// <summary>
        /// Republishes the store entries and then notifies subscribers; when called from
        /// OnOutputUpdate, the event still fires inside that caller's lock.
        /// </summary>
        public void UpdateStatus(List<OutputSimulator.SimulationData> data, NT_Mode? mode)
        {
            UpdateStatus(false);
            if (StatusUpdated != null)
            {
                StatusUpdated(Status, data, mode);
            }
        }

        /// <summary>
        /// Copies Status into FixedNanoTrakReading under the lock and writes four store entries; it
        /// returns PZ_GET_STATUSUPDATE whatever the argument.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            lock (_lockObject)
            {
                FixedNanoTrakReading status = new FixedNanoTrakReading
                {
                    _reading =
                    {
                        absoluteReading = Status._absoluteReading,
                        relativeReading = Status._relativeReading,
                        selectedRange = Status._selectedRange,
                        underOrOverRead = Status._underOrOverRead
                    },
                    _status = Status.Status,
                    _circleDiameter = Status._circleDiameter,
                    _phaseCompensation =
                    {
                        horizontalComponent = Status._phaseCompensationX,
                        verticalComponent = Status._phaseCompensationY
                    },
                    _position =
                    {
                        horizontalComponent = Status._positionX,
                        verticalComponent = Status._positionY
                    },
                    _tiaGain = Status._tiaGain
                };

                // The second struct carries only position and reading, for the
                // PZ_GET_KPIEZOPOSITION entry.
                FixedNanoTrakReading2 quadReading2 = new FixedNanoTrakReading2
                {
                    _position = status._position,
                    _reading = status._reading
                };

                // This full struct is what OnUpdateTimer later sends, so the timer always reports
                // the latest snapshot.
                NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NANOTRAKSTATUSUPDATEUSB, DeviceAddress, status, true);
                NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTDCSIGNALS,  DeviceAddress, status._status, true);
                NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTTIAREADINGS, DeviceAddress, status._reading, true);
                NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_KPIEZOPOSITION, DeviceAddress, quadReading2, true);
            }
            return GetUpdateStatusGetter();
        }

        protected DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.PZ_GET_STATUSUPDATE;
        }

        /// <summary>
        /// Needs stored circle parameters and a two-byte payload; otherwise nothing changes, yet
        /// true is still returned.
        /// </summary>
        public bool SetCircleDiameter(byte[] data)
        {
            {
                NT_CircleParameters? tempCircPars;
                tempCircPars = NanoTrak.RetrieveData<NT_CircleParameters>(DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS,
                        DeviceAddress);
                
                if (tempCircPars.HasValue && data.Length == 2)
                {
                    ushort tempWord = Utilities.DeserializeMsg<ushort>(data);
                    NT_CircleParameters temp = tempCircPars.Value;
                    if (temp.mode == NT_CircleDiameterMode.NT_AbsPowerCircleMode) {
                        // Clamped only in AbsPower mode: with min 0x0CCC and max 0x1999, a request
                        // of 0x2000 becomes 0x1999 and 0x0100 becomes 0x0CCC.
                        temp.diameter = Math.Max(temp.minDiameter, Math.Min(temp.maxDiameter, tempWord));
                    } else {
                        temp.diameter = tempWord;
                    }
                    Status._circleDiameter = temp.diameter;

                    // Written back with the last argument false, unlike the other stores in this
                    // class.
                    NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS, DeviceAddress,
                        temp, false);
                }
            }
            return true;
        }

        /// <summary>
        /// Pulls the stored diameter into Status without republishing; the next UpdateStatus
        /// carries it out.
        /// </summary>
        public bool UpdateCircleDiameter()
        {
            NT_CircleParameters? tempCircPars;
            tempCircPars = NanoTrak.RetrieveData<NT_CircleParameters>(DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS,
                    DeviceAddress);
            
            if (tempCircPars.HasValue) {
                Status._circleDiameter = tempCircPars.Value.diameter;
            }

            return true;
        }

        public bool UpdateTrackingThreshold()
        {
            {
                float? tempThreshold;
                tempThreshold = NanoTrak.RetrieveData<float>(DeviceConstants.Getters.PZ_GET_NTTRACKTHRESHOLD,
                        DeviceAddress);
                if (tempThreshold.HasValue) {
                _trackingThreshold = tempThreshold.Value;
                    // Here TrackingWithSignal is recomputed whether or not the Tracking bit is
                    // set.
                    Status.TrackingWithSignal = Status._absoluteReading >= _trackingThreshold;
                }
            }
            return true;

        }
        /// <summary>
        /// The mode comes from the first of two bytes. A payload of the wrong length returns true
        /// with no change, and an unknown mode returns false with no change.
        /// </summary>
        public bool SetNTMode(byte[] data)
        {
            if (data.Length == 2)
            {
                NT_Mode mode = (NT_Mode) data[0];
                ModeStruct currentMode = new ModeStruct();
                switch (mode)
                {
                    // Piezo and Latch keep sub-mode NT_Tracking and differ only in state.
                    case NT_Mode.NT_Piezo:
                        currentMode.state = NT_State.NT_Piezo;
                        currentMode.mode = NT_ModeX.NT_Tracking;
                        break;
                    case NT_Mode.NT_Tracking:
                        currentMode.state = NT_State.NT_TrackingOK;
                        currentMode.mode = NT_ModeX.NT_Tracking;
                        break;
                    case NT_Mode.NT_HorizontalTracking:
                        currentMode.state = NT_State.NT_TrackingOK;
                        currentMode.mode = NT_ModeX.NT_HorizontalTracking;
                        break;
                    case NT_Mode.NT_VerticalTracking:
                        currentMode.state = NT_State.NT_TrackingOK;
                        currentMode.mode = NT_ModeX.NT_VerticalTracking;
                        break;
                    case NT_Mode.NT_Latch:
                        currentMode.state = NT_State.NT_Latch;
                        currentMode.mode = NT_ModeX.NT_Tracking;
                        break;
                    default:
                        return false;
                }
                // _currentMode must be set before SimulateOperatingMode, which reads it.
                _currentMode = mode;
                NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_NTMODE, DeviceAddress, currentMode, true);
                SimulateOperatingMode();
            }
            return true;
        }

        /// <summary>
        /// Moves only the X and Y targets to the stored home; the signal target is left alone.
        /// </summary>
        public bool SetCircleHome()
        {
            NT_HVComponent? circlePosition;
            circlePosition = NanoTrak.RetrieveData<NT_HVComponent>(DeviceConstants.Getters.PZ_GET_NTCIRCHOMEPOS,
                        DeviceAddress);
            if (circlePosition.HasValue) {
                SetTargetOutput(circlePosition.Value.horizontalComponent, circlePosition.Value.verticalComponent, null);
            }

            return true;
        }

        /// <summary>
        /// Sets the tracking bits and generator output modes for _currentMode: Piezo switches all
        /// three to Noise, and every other mode uses All. The final UpdateStatus passes the mode so
        /// subscribers receive it.
        /// </summary>
        public void SimulateOperatingMode()
        {
            switch (_currentMode)
            {
                case NT_Mode.NT_Piezo:
                    Status.Tracking = false;
                    Status.TrackingAOnly = false;
                    Status.TrackingBOnly = false;
                    Status.TrackingWithSignal = false;
                    _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Noise;
                    _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Noise;
                    _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.Noise;                        
                    break;
                case NT_Mode.NT_Latch:
                    Status.Tracking = false;
                    Status.TrackingAOnly = false;
                    Status.TrackingBOnly = false;
                    Status.TrackingWithSignal = false;
                    _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                    break;
                case NT_Mode.NT_Tracking:
                    Status.Tracking = true;
                    Status.TrackingAOnly = false;
                    Status.TrackingBOnly = false;
                    Status.TrackingWithSignal = Status._absoluteReading >= _trackingThreshold;
                    _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All; 
                    break;
                case NT_Mode.NT_HorizontalTracking:
                    Status.Tracking = true;
                    Status.TrackingAOnly = true;
                    Status.TrackingBOnly = false;
                    Status.TrackingWithSignal = Status._absoluteReading >= _trackingThreshold ;
                    _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;                        
                    break;
                case NT_Mode.NT_VerticalTracking:
                    Status.Tracking = true;
                    Status.TrackingAOnly = false;
                    Status.TrackingBOnly = true;
                    Status.TrackingWithSignal = Status._absoluteReading >= _trackingThreshold ;
                    _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.All;
                    _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;                        
                    break;
            }
            UpdateStatus(null, _currentMode);
        }

        /// <summary>
        /// Returns false only when no range parameters are stored. The two AtParameter modes first
        /// adopt newRange and then act as their AtSelected counterpart.
        /// </summary>
        public bool SimulateTIARange()
        {
            {
                NT_TIARangeParameters? rangeParams;
                rangeParams = NanoTrak.RetrieveData<NT_TIARangeParameters>(DeviceConstants.Getters.PZ_GET_NTTIARANGEPARAMS,
                    DeviceAddress);
                if (rangeParams != null)
                {
                    switch (rangeParams.Value.mode)
                    {
                        case NT_TIARangeMode.NT_AutoRangeAtSelected:
                            _tiaRangeMode = NT_TIARangeMode.NT_AutoRangeAtSelected;
                            break;
                        case NT_TIARangeMode.NT_AutoRangeAtParameter:
                            _tiaRangeMode = NT_TIARangeMode.NT_AutoRangeAtSelected;
                            // In auto mode the next signal callback overwrites this range anyway.
                            _tiaRange = rangeParams.Value.newRange;
                            break;
                        case NT_TIARangeMode.NT_ManualRangeAtSelected:
                            _tiaRangeMode = NT_TIARangeMode.NT_ManualRangeAtSelected;
                            break;
                        case NT_TIARangeMode.NT_ManualRangeAtParameter:
                            _tiaRangeMode = NT_TIARangeMode.NT_ManualRangeAtSelected;
                            _tiaRange = rangeParams.Value.newRange;
                            break;
                    }
                    // The AutoRanging bit tracks the folded mode, but it is not republished until
                    // the next UpdateStatus.
                    Status.AutoRanging = (_tiaRangeMode == NT_TIARangeMode.NT_AutoRangeAtSelected);
                    return true;
                }

            }
            return false;
        }

        public bool SimulateTIAGain()
        {
            {
                NT_GainParameters? gainParameters;
                gainParameters = NanoTrak.RetrieveData<NT_GainParameters>(DeviceConstants.Getters.PZ_GET_NTGAINPARAMS, DeviceAddress);
                if (gainParameters.HasValue) {
                    // Copies only the gain; the stored controlMode is not read.
                    Status._tiaGain = gainParameters.Value.gain;
                }
            }
            return true;
        }

        public bool SimulatePhaseCompensation() {
            {
                NT_PhaseCompensationPars? phaseComp;
                phaseComp = NanoTrak.RetrieveData<NT_PhaseCompensationPars>(DeviceConstants.Getters.PZ_GET_NTPHASECOMPPARAMS, DeviceAddress);
                if (phaseComp.HasValue) {
                    // Phase values reach the published status on the next UpdateStatus.
                    Status._phaseCompensationX = phaseComp.Value.Pair.horizontalComponent;
                    Status._phaseCompensationY = phaseComp.Value.Pair.verticalComponent;
                }
            }
            return true;
        }

        #region Command functions

        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // Base handling runs first. The second byte of a two-byte payload enables the channel
            // when it is 0x01, and any other value disables it.
            base.EnableChannel(cmd, destination, bytes);
            if (bytes.Length == 2)
            {
                SetChannelEnabled(bytes[1] == 0x01);
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        public void SetChannelEnabled(bool enabled)
        {
            // Sets bit 31 of the status word and publishes it straight away.
            Status.ChannelEnabled = enabled;
            UpdateStatus(null, null);
        }

        protected override void OnUpdateTimer()
        {
            // Sends whatever UpdateStatus last stored under this getter.
            NanoTrak.SendResponse(DeviceConstants.Getters.PZ_GET_NANOTRAKSTATUSUPDATEUSB, DeviceAddress);
        }


        #endregion


        /// <summary>
        ///   Set Target Output Value(s).  Use null for output values that are not req'd
        /// </summary>
        /// <param name = "xTarget"></param>
        /// <param name = "yTarget"></param>
        /// <param name = "sumTarget"></param>
        public void SetTargetOutput(ushort? xTarget, ushort? yTarget, ushort? sumTarget)
        {
            // A null target leaves that generator's current target unchanged.
            if (xTarget != null)
                _outputSimulatorX.SetTargetOutput((ushort) xTarget);

            if (yTarget != null)
                _outputSimulatorY.SetTargetOutput((ushort) yTarget);

            if (sumTarget != null)
                _outputSimulatorSum.SetTargetOutput((ushort) sumTarget);

            // The event data lists only X and Y, even when a signal target was given.
            List<OutputSimulator.SimulationData> data = new List<OutputSimulator.SimulationData>
            {
                _outputSimulatorX.CurrentSimulationData,
                _outputSimulatorY.CurrentSimulationData
            };
            UpdateStatus(data, null);
        }


        public void SetTargetLimits(short targetRange, short targetNoise)
        {
            // Applies one range and noise pair to all three generators, replacing the ABS_DRIFT
            // and 0x1000 limits set at start-up.
            _outputSimulatorX.SetTargetLimits(targetRange, targetNoise);
            _outputSimulatorY.SetTargetLimits(targetRange, targetNoise);
            _outputSimulatorSum.SetTargetLimits(targetRange, targetNoise);
        }

        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            // Only logs the request and returns false.
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }

        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            // Only logs the acknowledgement and returns true.
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.Comms,
                "Quad Status Ack received", Cmd(cmd));
            return true;
        }
    }
}
