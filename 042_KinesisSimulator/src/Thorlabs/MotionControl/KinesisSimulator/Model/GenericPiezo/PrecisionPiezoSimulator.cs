/*
 * Simulates one channel of a precision piezo controller. InitializeSimulation seeds the stored
 * parameters and reads back the feedback source. For the BenchtopPrecisionPiezo102 device type it
 * also starts three output simulators, whose sum and X/Y difference values arrive through
 * OnOutputUpdate. Each output update or control-mode change republishes status through
 * UpdateStatus. In optical feedback mode UpdateStatus reports this channel's difference signal as
 * the position. Voltage codes map onto a 150 V scale, capped by the stored maximum output voltage.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class PrecisionPiezoSimulator : PiezoSimulator
    {
        #region Private Fields

        /// <summary>
        /// Channel 1 reports the X difference and the optical sum. Any other value reports the Y
        /// difference with a sum of 0.
        /// </summary>
        private int _channel;
        /// <summary>
        /// The three output simulators exist only for the BenchtopPrecisionPiezo102 device type and
        /// stay null otherwise. That is why every use below is null-guarded.
        /// </summary>
        protected OutputSimulator _outputSimulatorX;
        protected OutputSimulator _outputSimulatorY;
        protected OutputSimulator _outputSimulatorSum;
        /// <summary>
        /// Guards _sum, _diffX and _diffY. These are written by OnOutputUpdate and read through
        /// Sum, DiffX and DiffY.
        /// </summary>
        private object _lockObject = new object();
        private ushort _sum;
        private short _diffX;
        private short _diffY;

        #endregion

        public PrecisionPiezoSimulator(long deviceID, int deviceType, int channel, byte deviceAddress, GenericPiezoDevice genericPiezo) : base(deviceID, deviceType, deviceAddress, genericPiezo)
        {
            _channel = channel;
        }

        protected override void Dispose(bool disposing)
        {
            // The output simulators are disposed before the base, only on the first call, and each
            // only if it was created.
            if (!Disposed)
            {
                _outputSimulatorX?.Dispose();
                _outputSimulatorY?.Dispose();
                _outputSimulatorSum?.Dispose();

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Seeds max travel, I/O limits, PID constants, notch filters and the PPC I/O record, then
        /// runs the base initialization last.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, short defaultMaxVoltage, short maxTravel, short? integrationFactor = null)
        {
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceAddress, maxTravel);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress, new PiezoTPZIO
            {
                VoltageLimit = VoltageLimits.VoltageLimit_75,
                HunAnalogueInput = HubInputs.External_SMA
            });

            GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_PIDCONSTS, DeviceAddress,
                new PiezoPIDConsts
                {
                    PIDConstsP = 100,
                    PIDConstsD = 100,
                    PIDConstsDFc = 100,
                    PIDConstsI = 100,
                    PIDDerivFilterOn = 2
                });

            GenericPiezo.UpdateData(DeviceConstants.Getters.NCP_GET_NOTCH_PARAMS, DeviceAddress,
            new PiezoNotchParams
            {
                filter1Fc = 100,
                filter2Fc = 200,
                filter1Q = 1,
                filter2Q = 1,
                notchFilter1On = 2,
                notchFilter2On = 2,
                filterNo = 3
            });

            // BenchtopPrecisionPiezo001 gets feedback source 2. Every other device gets 3, which
            // UpdateFeedbackSource treats as optical.
            if (GenericDevice is BenchtopPrecisionPiezo001)
            {
                GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_IO, DeviceAddress,
                    new PiezoPPCIOSettings
                    {
                        controlSrc = 0,
                        feedbackSrc = 2,
                        monitorOPBandwidth = 1,
                        monitorOPSig = 2,
                        FPBrightness = 1,
                        feedbackPolarity = 0
                    });
            }
            else
            {
                GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_IO, DeviceAddress,
                    new PiezoPPCIOSettings
                    {
                        controlSrc = 0,
                        // optical feedback
                        feedbackSrc = 3,
                        // monitor op band width
                        monitorOPBandwidth = 1,
                        monitorOPSig = 2,
                        FPBrightness = 1,
                        feedbackPolarity = 0
                    });
            }
            // Must run after PPC_GET_IO is stored above, because it reads that record to set
            // IsOpticalFeedback.
            UpdateFeedbackSource();
            // The comparison uses DeviceType, while UpdateStatus tests the GenericDevice type.
            if (DeviceType == BenchtopPrecisionPiezo102.DeviceTypeID)
            {
                /// <summary>
                /// SUM simulator
                /// </summary>
                _outputSimulatorSum = new OutputSimulator(1, OutputSimulator.SinSim, 20, 0, ushort.MaxValue);
                // The sum range 0..ushort.MaxValue and the short range of the difference
                // simulators below match the casts in OnOutputUpdate.
                _outputSimulatorSum.SetTargetOutput(40960);
                _outputSimulatorSum.SetTargetLimits(1024, 32);
                _outputSimulatorSum.OutputUpdated += OnOutputUpdate;
                /// <summary>
                /// X Diff simulator
                /// </summary>
                _outputSimulatorX = new OutputSimulator(2, OutputSimulator.SinSim, 10, short.MinValue, short.MaxValue);
                _outputSimulatorX.SetTargetOutput(8192);
                _outputSimulatorX.SetTargetLimits(512, 32);
                _outputSimulatorX.OutputUpdated += OnOutputUpdate;
                /// <summary>
                /// Y Diff simulator
                /// </summary>
                _outputSimulatorY = new OutputSimulator(3, OutputSimulator.CosSim, 10, short.MinValue, short.MaxValue);
                _outputSimulatorY.SetTargetOutput(8192);
                _outputSimulatorY.SetTargetLimits(512, 32);
                _outputSimulatorY.OutputUpdated += OnOutputUpdate;
                /// <summary>
                /// Start the simulators
                /// </summary>
                _outputSimulatorSum.Start(150);
                _outputSimulatorX.Start(150);
                _outputSimulatorY.Start(150);
            }

            return base.InitializeSimulation(deviceID, defaultMaxVoltage, maxTravel, integrationFactor);
        }
        public override void InitializeSimulator()
        {
            // Each existing output simulator is asked for an update before the base simulator
            // initializes.
            _outputSimulatorSum?.RequestUpdate();
            _outputSimulatorX?.RequestUpdate();
            _outputSimulatorY?.RequestUpdate();
            base.InitializeSimulator();
        }

        public override void ShutDown()
        {
            // Stops and unsubscribes only when all three simulators exist. Each simulator is
            // stopped before its handler is removed.
            if (_outputSimulatorSum != null && _outputSimulatorX != null && _outputSimulatorY != null)
            {
                _outputSimulatorSum.Stop();
                _outputSimulatorSum.OutputUpdated -= OnOutputUpdate;
                _outputSimulatorX.Stop();
                _outputSimulatorX.OutputUpdated -= OnOutputUpdate;
                _outputSimulatorY.Stop();
                _outputSimulatorY.OutputUpdated -= OnOutputUpdate;
            }
            base.ShutDown();
        }


        /// <summary>
        /// Stores the value for a known parameter id and ignores any other id. UpdateStatus runs
        /// after the lock is released in both cases.
        /// </summary>
        protected void OnOutputUpdate(int parameterId, int outputValue)
        {
            lock (_lockObject)
            {
                switch (parameterId)
                {
                    case (int)ParameterId.SUM:
                        _sum = (ushort)outputValue;
                        break;
                    case (int)ParameterId.DIFFX:
                        _diffX = (short)outputValue;
                        break;
                    case (int)ParameterId.DIFFY:
                        _diffY = (short)outputValue;
                        break;
                }
            }
            UpdateStatus();
        }

        private ushort Sum()
        {
            lock (_lockObject)
            {
                return _sum;
            }
        }

        private short DiffX()
        {
            lock (_lockObject)
            {
                return _diffX;
            }
        }

        private short DiffY()
        {
            lock (_lockObject)
            {
                return _diffY;
            }
        }

        /// <summary>
        /// The base handling runs first. Then the stored position control mode chooses the output
        /// behaviour: open loop clears IsClosedLoop and sets X/Y to Position|Drift, and any other
        /// mode sets IsClosedLoop and uses Position|Noise. The sum output is set to All either way.
        /// If no mode is stored, nothing changes, and the method still returns true.
        /// </summary>
        public override bool SimulateControlMode()
        {
            base.SimulateControlMode();

            var status = GenericPiezo.RetrieveData<PiezoControlModeStruct>(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress);
            if (status != null)
            {
                /// PZ_GET_POSCONTROLMODE also sets Status.IsClosedLoop
                if(IsOpticalFeedback == true)
                {
                    if (status.Value.mode == PiezoControlMode.OpenLoop)
                    {
                        Status.IsClosedLoop = false;
                        if (_outputSimulatorX != null) _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Drift;
                        if (_outputSimulatorY != null) _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Drift;
                        if (_outputSimulatorSum != null) _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                    }
                    else
                    {
                        Status.IsClosedLoop = true;
                        if (_outputSimulatorX != null) _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Noise;
                        if (_outputSimulatorY != null) _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Noise;
                        if (_outputSimulatorSum != null) _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                    }
                }
                else
                {
                    if (status.Value.mode == PiezoControlMode.OpenLoop)
                    {
                        Status.IsClosedLoop = false;
                        if (_outputSimulatorX != null) _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Drift;
                        if (_outputSimulatorY != null) _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Drift;
                        if (_outputSimulatorSum != null) _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                    }
                    else
                    {
                        Status.IsClosedLoop = true;
                        if (_outputSimulatorX != null) _outputSimulatorX.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Noise;
                        if (_outputSimulatorY != null) _outputSimulatorY.OutputMode = OutputSimulator.OutputModes.Position | OutputSimulator.OutputModes.Noise;
                        if (_outputSimulatorSum != null) _outputSimulatorSum.OutputMode = OutputSimulator.OutputModes.All;
                    }
                }

                // Publishes the new closed-loop state with initialUpdate false.
                UpdateStatus(false);
            }
            return true;
        }

        /// <summary>
        /// Caches whether feedback is optical (source 3). A missing I/O record counts as not
        /// optical. UpdateStatus reads only this cached flag, so it reflects the I/O record as of
        /// the last call here.
        /// </summary>
        public void UpdateFeedbackSource()
        {
            var status = GenericPiezo.RetrieveData<PiezoPPCIOSettings>(DeviceConstants.Getters.PPC_GET_IO, DeviceAddress);
            IsOpticalFeedback = status == null ? false : status.Value.feedbackSrc == 3;
        }

        public bool IsOpticalFeedback { get; private set; }

        /// <summary>
        /// Builds the status from the follow simulator when one exists, otherwise from a default
        /// struct. It publishes the closed-loop status and the status bits. For
        /// BenchtopPrecisionPiezo102 it also publishes the extended status. In optical mode that
        /// status takes its position from DiffX on channel 1 or DiffY otherwise, and only channel 1
        /// carries the sum. In any other mode the position is passed through and the sum is 0.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            var piezoStatus = new PiezoStatusStruct();
            _followSimulator?.PopulateStatusStruct(out piezoStatus);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_CLOSEDLOOPSTATUS, DeviceAddress, piezoStatus, initialUpdate);
            
            GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_STATUS_BITS, DeviceAddress, piezoStatus.Status, initialUpdate);

            if (GenericDevice is BenchtopPrecisionPiezo102)
            {
                var ppcFbStatus = GenericPiezo.RetrieveData<PiezoPPCIOSettings>(DeviceConstants.Getters.PPC_GET_IO, DeviceAddress);

                var ppcPiezoStatus = new PPCExtendefPiezoStatusStruct()
                {
                    Status = piezoStatus.Status
                };

                if (IsOpticalFeedback == true)
                {
                    ppcPiezoStatus.Position = _channel == 1 ? DiffX() : DiffY();
                    ppcPiezoStatus.Voltage = piezoStatus.Voltage;
                    ppcPiezoStatus.OpticalSum = _channel == 1 ? Sum() : (ushort)0;
                }
                else
                {
                    ppcPiezoStatus.Position = piezoStatus.Position;
                    ppcPiezoStatus.Voltage = piezoStatus.Voltage;
                    ppcPiezoStatus.OpticalSum = 0;
                }

                GenericPiezo.UpdateData(DeviceConstants.Getters.PPC_GET_CLOSEDLOOPSTATUS_3, DeviceAddress, ppcPiezoStatus, initialUpdate);
            }
            
            return GetUpdateStatusGetter();
        }

        /// <summary>
        /// The stored maximum is in tenths of a volt, so 750 means 75.0 V. The code is scaled so
        /// that 32767 is 150 V, then clamped to [−30, max]. For example, 16384 with 750 stored
        /// gives ≈ 75.00 V, 32767 gives 150 capped to 75, and −8000 gives ≈ −36.62 raised to −30.
        /// With no stored maximum the result is 0.
        /// </summary>
        public override decimal ToVoltage(int voltage)
        {
            decimal num;
            PiezoOutputMaxVolts? maxVolts = this.GenericPiezo.RetrieveData<PiezoOutputMaxVolts>(DeviceConstants.Getters.PZ_GET_OUTPUTMAXVOLTS, this.DeviceAddress);
            if (maxVolts == null)
            {
                num = 0;
            }
            else
            {
                decimal maxVoltage = (decimal)maxVolts.Value.Voltage / 10;
                num = Math.Min(Math.Max((decimal)voltage * 150 / 32767, -30), maxVoltage);
            }
            return num;
        }

        /// <summary>
        /// The stored maximum is only checked for presence. The conversion itself always uses the
        /// 150 V scale, clamped to 0..32767 and truncated. For example, 75 V gives 75 × 32767 / 150
        /// = 16383.5, which becomes 16383, and any negative voltage gives 0.
        /// </summary>
        public override int FromVoltage(decimal voltage)
        {
            int num;
            PiezoOutputMaxVolts? maxVolts = this.GenericPiezo.RetrieveData<PiezoOutputMaxVolts>(DeviceConstants.Getters.PZ_GET_OUTPUTMAXVOLTS, this.DeviceAddress);
            if (maxVolts == null)
            {
                num = 0;
            }
            else
            {
                num = (int)System.Math.Min(System.Math.Max(voltage * 32767 / 150, decimal.Zero), 32767);
            }
            return num;
        }

    }
}
