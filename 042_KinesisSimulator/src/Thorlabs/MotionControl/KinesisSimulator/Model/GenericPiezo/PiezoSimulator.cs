using System;
using System.Linq;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{

    public class PiezoStatus : StatusBase
    {
        #region Flag Masks
        const uint IsActuatorFittedtMask = 0x00000001;
        const uint IsZeroedMask          = 0x00000010;
        const uint IsZeroingMask         = 0x00000020;
        const uint IsFeedbackConnectedMask = 0x00000100;
        const uint IsClosedLoopMask = 0x00000400;
        const uint ChannelEnabledMask    = 0x80000000;
        const uint ActiveMask = 0x20000000;
        #endregion Flag Masks
        public PiezoStatus()
        {
            ChannelEnabled = true;
            IsActive = true;
        }

        public bool IsActuatorFitted
        {
            get { return IsSet(IsActuatorFittedtMask); }
            set { Set(IsActuatorFittedtMask, value); }
        }

        public bool IsZeroed
        {
            get { return IsSet(IsZeroedMask); }
            set { Set(IsZeroedMask, value); }
        }

        public bool IsZeroing
        {
            get { return IsSet(IsZeroingMask); }
            set { Set(IsZeroingMask, value); }
        }

        public bool IsFeedbackConnected
        {
            get { return IsSet(IsFeedbackConnectedMask); }
            set { Set(IsFeedbackConnectedMask, value); }
        }

        public bool IsClosedLoop
        {
            get { return IsSet(IsClosedLoopMask); }
            set { Set(IsClosedLoopMask, value); }
        }

        public bool ChannelEnabled
        {
            get { return IsSet(ChannelEnabledMask); }
            set { Set(ChannelEnabledMask, value); }
        }
        public bool IsActive
        {
            get { return IsSet(ActiveMask); }
            set { Set(ActiveMask, value); }
        }

        public Int16 Position { get; set; }
        public Int16 Voltage { get; set; }

    }

    public abstract class PiezoSimulator : SimulatorBase
    {
        #region Structs
        /// <summary>
        /// Controller open or closed loop positioning modes
        /// </summary>

        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PiezoControlModeStruct
        {
            public PiezoControlMode mode;
        }
        #endregion Structs

        #region Members
        private Timer _simulationTimer;
        protected FollowSimulator _followSimulator;
        private LUTparams _cycleParams;
        private Timer _LUTsimulationTimer;
        private int _cycleCount;
        private bool _busy;
        protected int _simulationCounter;
        #endregion

        #region Interface
        public abstract decimal ToVoltage(int voltage);
        public abstract int FromVoltage(decimal voltage);
        #endregion


        #region Properties
        public delegate void StatusUpdatedDelegate(PiezoStatus status);

        public event FollowSimulator.StatusUpdatedDelegate StatusUpdated;

        protected GenericPiezoDevice GenericPiezo
        {
            get
            {
                return GenericDevice as GenericPiezoDevice;
            }
        }

        protected PiezoStatus Status { get; private set; }

        protected object LockObject { get; } = new object();

        protected short[] _LUTarray = new short[8000];
        protected byte _LUTvalueType = 1;



        protected virtual decimal LUTtimeDivisor {  get { return 1; } }

        #endregion

        #region Construction
        protected PiezoSimulator(long deviceID, int deviceType, byte deviceAddress, GenericPiezoDevice genericPiezo)
            :base(deviceID, deviceType, deviceAddress, genericPiezo)
        {
            Status = new PiezoStatus();
        }

        #endregion Construction

        #region Base Class Overloads

        public override void InitializeSimulator()
        {
             _followSimulator?.RequestUpdate();
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }


        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                Stop(true);
                _followSimulator?.Dispose();
                base.Dispose(disposing);
            }
        }

        #endregion Base Class Overloads

        public virtual bool InitializeSimulation(long deviceID, short defaultMaxVoltage, short maxTravel, short? integrationFactor = null)
        {
            // Data fields in the status packet
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_CONTROLMODE, DeviceAddress, (byte)PiezoControlMode.OpenLoop, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_DISPSTATUS, DeviceAddress, (ushort)0, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, (byte)PiezoControlMode.OpenLoop, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTVOLTS, DeviceAddress, (short)0, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTPOS, DeviceAddress, (short)0, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTPOSSTEPS, DeviceAddress, (short)3, true);

            // Commonly used parameters stored in EEPROM
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_PICONSTS, DeviceAddress, new PiezoPIConsts { Proportional = 101, Integral = 99 }, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_SETTINGS, DeviceAddress, new PiezoIOSettings
            {
                AmpFilter = AmpFilters.OutputFilter_None,
                CurrentLimit = AmpCurrentLimits.CurrentLimit_100mA,
                Unused = 0,
                Connector = BNCConnectors.BNC_Mode_Trig
            }, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTMAXVOLTS, DeviceAddress, new PiezoOutputMaxVolts { Voltage = defaultMaxVoltage, Flags = 255 }, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_POSCONSTS_detVMaxDispFUllScale, DeviceAddress, (Int16)75, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_HUBPARAMSEX, DeviceAddress, new PiezoTPZIO { VoltageLimit = VoltageLimits.VoltageLimit_75, HunAnalogueInput = HubInputs.External_SMA }, true);

            UpdateStatus(true);

            _followSimulator = new FollowSimulator(channelNo: 1, minPosition: 0, maxPosition: Int32.MaxValue, integrationFactor: integrationFactor);
            _followSimulator.StatusUpdated += OnStatusUpdate;
            _followSimulator.Start();
            return true;
        }

        /// <summary>
        /// Called when Kinesis Device Panel is closed
        /// </summary>
        public virtual void ShutDown()
        {
            if (_followSimulator != null) 
            {
                _followSimulator.Stop();
                _followSimulator.StatusUpdated -= OnStatusUpdate;
            }
        }
        protected void OnStatusUpdate(PiezoStatus status)
        {
            UpdateStatus();
        }

        public void UpdateStatus()
        {
            Status = _followSimulator.Clone();
            UpdateStatus(false);

            StatusUpdated?.Invoke(Status);
        }

        protected override DeviceConstants.Getters UpdateStatus(Boolean initialUpdate)
        {
            PiezoStatusStruct Status = new PiezoStatusStruct();

            _followSimulator?.PopulateStatusStruct(out Status);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_STATUSUPDATE, DeviceAddress, Status, initialUpdate);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_STATUSBITS, DeviceAddress, Status.Status, initialUpdate);
            return GetUpdateStatusGetter();
        }

        protected DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.PZ_GET_STATUSUPDATE;
        }
        protected override void OnUpdateTimer()
        {
            GenericPiezo.SendResponse(DeviceConstants.Getters.PZ_GET_STATUSUPDATE, DeviceAddress, (Int16)1);
        }

		public override bool EnableChannel(DeviceConstants.Commands cmd, Byte destination, byte[] bytes)
        {
            base.EnableChannel(cmd, destination, bytes);

            if (bytes.Length == 2)
            {
                _followSimulator.SetChannelEnabled(bytes[1] == (byte)1);
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        public bool SimulateOutputVoltage(decimal voltage)
        {
            var steps = FromVoltage(voltage);
            if (Int16.TryParse(steps.ToString(), out Int16 stepsShort))
            {
                GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTVOLTS, DeviceAddress, stepsShort, true);
                return SimulateOutputVoltage();
            }
            return false;
        }

        public bool SimulateOutputVoltage()
		{
            Int16? stepsShort = GenericPiezo.RetrieveData<Int16>(DeviceConstants.Getters.PZ_GET_OUTPUTVOLTS, DeviceAddress);
            if (stepsShort != null)
            {
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr,"Set Output Voltage: " + stepsShort.Value.ToString());

                _followSimulator.SetOutputVoltage((Int16)stepsShort);
            }
            return true;
        }
        public bool SimulateOutputPosition(decimal position)
        {
            Int16 stepsShort = (Int16)((position * Int16.MaxValue) / 75);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTPOS, DeviceAddress, stepsShort, true);
            return SimulateOutputPosition();
        }
        public bool SimulateOutputPosition()
        {
            Int16? stepsShort = GenericPiezo.RetrieveData<Int16>(DeviceConstants.Getters.PZ_GET_OUTPUTPOS, DeviceAddress);
            if (stepsShort != null)
            {
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Set Output Position: " + stepsShort.Value.ToString());
                _followSimulator.SetOutputPosition((Int16)stepsShort);
            }
            return true;
        }

        public bool SimulateControlMode(bool closedLoop)
        {
            Byte mode = (Byte)(closedLoop ? PiezoControlMode.ClosedLoop : PiezoControlMode.OpenLoop);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, mode, true);
            return SimulateControlMode();
        }

		public virtual bool SimulateControlMode()
        {
            var controlModeStruct = GenericPiezo.RetrieveData<PiezoControlModeStruct>(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress);
            if (controlModeStruct != null)
            {
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Set Control Mode: " + controlModeStruct.Value.mode.ToString());
                _followSimulator.SetControlMode(controlModeStruct.Value.mode);
                GenericPiezo.SendResponse(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress);
            }
            return true;
        }
        public virtual bool SimulateZero(DeviceConstants.Commands cmd)
        {
            if (_simulationTimer != null)
            {
                return false;
            }

            Start();
            _followSimulator.SetZeroFlags(zeroing: true, zeroed: true);
            return true;
        }

        public bool SimulateOutputLUTsample()
        {
            Int32? stepsInt = GenericPiezo.RetrieveData<Int32>(DeviceConstants.Getters.PZ_GET_OUTPUTLUT, DeviceAddress);
            if (stepsInt != null)
            {
                Int32 samplePos = (Int32)(stepsInt) & 0xffff;
                if (samplePos >= _LUTarray.Length) 
                {
                    return false;
                }
                Int16 sampleValue = (Int16)(((UInt32)stepsInt) >> 16);
                string datatype =  (_LUTvalueType == (byte)LUTmode.Position) ? " Position: " : " Voltage: ";
                EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Set Output LUT Sample Index " + samplePos.ToString() + datatype + sampleValue.ToString());

                _LUTarray[samplePos] = sampleValue;
            }
            return true;
        }

        public virtual bool SetLUTvalueType(DeviceConstants.Commands cmd, byte[] data )
        {
            _LUTvalueType = data[0];
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Set LUT Value Type to ", _LUTvalueType == (byte)LUTmode.Position ? "Position(2)" : "Voltage("+_LUTvalueType.ToString()+")" );
            return true;
        }

        public virtual bool StartLUT(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Start LUT Simulation received", Cmd(cmd));
            StartLUT();
            return true;
        }
        public virtual bool StopLUT(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Stop LUT Simulation received", Cmd(cmd));
            StopLUT();
            return true;
        }
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }
        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.CommsMsgResponse, "Piezo Status Ack received", Cmd(cmd));
            return true;
        }

        #region Timer and Threading
        public bool Start()
        {
            _simulationCounter = 0;
            _simulationTimer = new Timer(SimulationTimerCallback, 0, 1000, 1000);
            return true;
        }
        public bool Stop(bool disposing)
        {
            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }

            return true;
        }


        private void SimulationTimerCallback(object deviceID)
        {
            if (!_busy)
            {
                _busy = true;
                try
                {
                    lock (LockObject)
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

        protected virtual void UpdateSimulation()
        {
            try
            {
                if (++_simulationCounter > 15)
                {
                    Stop(false);
                    // Simulate control loop mode after zeroing
                    _followSimulator.SetZeroFlags(zeroing: false, zeroed: true);
                    SimulateControlMode(true);
                }
                else
                {
                    // Simulate flashing of IsZeroed indicator as control loop activity operation ensues
                    _followSimulator.SetZeroFlags(zeroing: true, zeroed: (_simulationCounter % 2) > 0);
                }
            }
            catch (System.Exception)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("UpdateSimulation Exception");
#endif
            }

        }

        private void StartLUT()
        {
            var LUTparams = GenericPiezo.RetrieveData<LUTparams>(DeviceConstants.Getters.PZ_GET_OUTPUTLUTPARAMS, DeviceAddress);
            if (LUTparams != null)
            {
                _cycleParams = (LUTparams)LUTparams;
                if ((_cycleParams.numCycles > 0) || ((_cycleParams.mode & 1) == 1))
                {
                    _cycleCount = 0;
                    TriggerLUTsimulation();
                }
            }
            UpdateStatus(false);
        }
        private void TriggerLUTsimulation()
        {
            if (_LUTvalueType == (byte)LUTmode.Position)
            {
                _followSimulator.SetOutputPosition(_LUTarray[0]); ;
            }
            else
            {
                _followSimulator.SetOutputVoltage(_LUTarray[0]);
            }

            _LUTsimulationTimer?.Dispose();
            _LUTsimulationTimer = new Timer(SimulationLUTtimerCallback, 1, TimeSpan.FromMilliseconds(Math.Max(_cycleParams.preCycleDelay, 1) / (double)LUTtimeDivisor), new TimeSpan(0));

        }

        private void SimulationLUTtimerCallback(object state)
        {
            var stateVal = (int)state;

            if (_LUTvalueType == (byte)LUTmode.Position)
            {
                _followSimulator.SetOutputPosition(_LUTarray[stateVal]); ;
            }
            else
            {
                _followSimulator.SetOutputVoltage(_LUTarray[stateVal]);
            }
            if (stateVal < (_cycleParams.cycleLength - 1))
            {
                _LUTsimulationTimer = new Timer(SimulationLUTtimerCallback, stateVal + 1, TimeSpan.FromMilliseconds(Math.Max(stateVal == 0 ? _cycleParams.preCycleDelay : _cycleParams.LUTValueDelay, 1) / (double)LUTtimeDivisor), new TimeSpan(0));
            }
            else
            {

                if (_cycleCount < (_cycleParams.numCycles-1) || (_cycleParams.mode & 1) == 1) // Mode = 1 or 3 is Continuous Mode
                {
                    _LUTsimulationTimer = new Timer(SimulationLUTtimerCallback, 0, TimeSpan.FromMilliseconds(Math.Max(_cycleParams.postCycleDelay, 1) / (double)LUTtimeDivisor), new TimeSpan(0));
                    _cycleCount += 1;
                }
                else
                {
                    StopLUT();
                }
            }
        }

        private void StopLUT()
        {
            if (_LUTsimulationTimer != null)
            {
                _LUTsimulationTimer.Dispose();
                _LUTsimulationTimer = null;
            }

            SimulateOutputVoltage();
        }

        #endregion
    }
}
