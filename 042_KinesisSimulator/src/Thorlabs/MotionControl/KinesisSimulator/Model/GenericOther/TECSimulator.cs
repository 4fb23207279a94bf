/*
 * Simulates one temperature-controller channel. InitializeSimulation seeds the device's stored
 * parameters and starts a RampedOutputSimulator that moves the actual temperature toward the set
 * point. Each ramp callback updates the shared TECStatus under a lock, republishes it through
 * UpdateStatus to the status getter and sub-parameters 3 and 7, and raises StatusUpdated.
 * Parameter writes routed by GenericTECDevice call the Simulate methods, which read the stored
 * value back and change the status or the ramp target. InitializeSimulation must run before
 * SetTargetOutput or SetTargetLimits, because it creates the ramp.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class TECSimulator : SimulatorBase
    {
        #region Fields

        /// <summary>
        /// Guards Status while ramp updates change it and while the status snapshot is built from
        /// it.
        /// </summary>
        private readonly Object _lockObject = new object();
        protected RampedOutputSimulator _outputSimulator;

        #endregion

        public delegate void StatusUpdatedDelegate(TECStatus status, List<RampedOutputSimulator.SimulationData> data);

        public event StatusUpdatedDelegate StatusUpdated;

        #region Properties

        protected object LockObject { get { return _lockObject; } }

        protected TCubeTEC GenericTEC { get { return GenericDevice as TCubeTEC; } }

        protected TECStatus Status { get; private set; }

        #endregion


        public TECSimulator(long deviceID, int deviceType, byte deviceAddress, GenericTECDevice genericTEC)
            : base(deviceID, deviceType, deviceAddress, genericTEC)
        {
            // These are defaults until InitializeSimulation replaces the device type and set
            // point.
            Status = new TECStatus
            {
                DeviceType = TEC_DeviceTypes.TEC_Transducer,
                MaxCurrent = 1000
            };
        }

        /// <summary>
        /// Asks an existing ramp to push its current output again. Before InitializeSimulation
        /// there is no ramp, so nothing happens.
        /// </summary>
        public override void InitializeSimulator()
        {
            if (_outputSimulator != null)
            {
                _outputSimulator.RequestUpdate();
            }
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (_outputSimulator != null)
                {
                    _outputSimulator.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Seeds the status, stores one value in each of the six sub-parameter slots that
        /// GenericTECDevice created, publishes the initial status, then creates and starts the
        /// ramp. The ramp target of 2000 matches the stored Parameter1 and SetTemperature, so the
        /// ramp starts aimed at the reported set point.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID, string actuator, TEC_DeviceTypes deviceTypeID)
        {
            Status.DeviceType = deviceTypeID;
            Status.SetTemperature = 2000;
            Status.ActualCurrent = 2000;
            Status.MaxCurrent = 1000;

            //Update Data
            GenericTEC.UpdateData(DeviceConstants.Getters.TEC_GET_DISABLE, DeviceAddress, (byte)1);
            GenericTEC.UpdateData(DeviceConstants.Getters.TEC_GET_DISPLAYINTENSITY, DeviceAddress, (ushort)0);
            FixedTECStatus fixedValues;
            fixedValues = new FixedTECStatus();
            GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter1, (short)2000);
            GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter3, fixedValues.Readings);
            GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter5, new TEC_IOSettings { CurrentLimit = 1000, DeviceType = deviceTypeID });
            GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter7, fixedValues.Status);
            GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter9, new TEC_Gain { PGain = 0x5332, IGain = 0x6665, DGain = 0x4CCC });
            GenericTEC.UpdateData(DeviceConstants.SubParameters.ParameterB, new TEC_Display { Intensity = 150, DisplayMode = TEC_DisplayModes.TEC_DispTAct, Reserved = 0 });
            // The bool overload marks this as the initial update and raises no StatusUpdated
            // event.
            UpdateStatus(true);

            //Set up simulator
            _outputSimulator = new RampedOutputSimulator(1, -4500, 20000);
            _outputSimulator.SetTargetOutput(2000);
            _outputSimulator.SetTargetLimits(5);
            _outputSimulator.OutputUpdated += OnOutputUpdate;
            _outputSimulator.Start(1000);

            return true;
        }


        /// <summary>
        /// Stops the ramp and detaches OnOutputUpdate but keeps the ramp instance; Dispose is what
        /// releases it.
        /// </summary>
        public void ShutDown()
        {
            if (_outputSimulator != null)
            {
                _outputSimulator.Stop();
                _outputSimulator.OutputUpdated -= OnOutputUpdate;
            }
        }

        /// <summary>
        /// Ramp callback. For parameter 1, the output becomes the actual temperature, and the
        /// current is the rate times 20, kept between 100 and MaxCurrent. For example, rate 3 gives
        /// 60, which is raised to 100. Rate 80 gives 1600, which the default limit caps at 1000.
        /// </summary>
        protected void OnOutputUpdate(int parameterId, Int16 outputValue, Int16 outputRate)
        {

            lock (_lockObject)
            {
                if (parameterId == 1)
                {
                    Status.ActualTemperature = outputValue;
                    Status.ActualCurrent = (short)Math.Min(Status.MaxCurrent, Math.Max(outputRate * 20, 100)); 
                }

                // UpdateStatus(null) binds to the list overload because null cannot convert to
                // bool, so listeners are notified. The nested lock on the same object is allowed
                // because C# locks are reentrant.
                UpdateStatus(null);
            }
        }

        /// <summary>
        /// Writes the status to the device first. Then it raises StatusUpdated with the status
        /// object itself and the optional transition data.
        /// </summary>
        public void UpdateStatus(List<RampedOutputSimulator.SimulationData> data)
        {
            UpdateStatus(false);

            if (StatusUpdated != null)
            {
                StatusUpdated(Status, data);
            }
        }

        /// <summary>
        /// Builds a FixedTECStatus snapshot from Status and writes it to the status-update getter
        /// and to sub-parameters 3 and 7, so a status request and a params request report the same
        /// readings. Only the getter write carries initialUpdate; the sub-parameter writes always
        /// pass false.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            //Device status updates are always destincted between being autoupdated and being a message exchange
            lock (_lockObject)
            {
                var state = new FixedTECStatus
                {
                    Readings = { ActualCurrent = Status.ActualCurrent, ActualTemperature = Status.ActualTemperature, SetTemperature = Status.SetTemperature },
                    Status = Status.Status
                };

                GenericTEC.UpdateData(DeviceConstants.Getters.TEC_GET_STATUSUPDATE, DeviceAddress, state, initialUpdate);
                GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter3, state.Readings, false);
                GenericTEC.UpdateData(DeviceConstants.SubParameters.Parameter7, state.Status, false);
            }
            return GetUpdateStatusGetter();
        }

        protected DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.TEC_GET_STATUSUPDATE;
        }

        /// <summary>
        /// Each known mode sets exactly one display flag and clears the rest. An unknown mode
        /// leaves the flags as they were. True is returned even when no display value is stored.
        /// </summary>
        public bool SimulateDisplayMode()
        {
            var mode = GenericTEC.RetrieveData<TEC_Display>(DeviceConstants.SubParameters.ParameterB);
            if (mode.HasValue)
            {
                switch (mode.Value.DisplayMode)
                {
                    case TEC_DisplayModes.TEC_DispTAct:
                        Status.IsDisplayITec = false;
                        Status.IsDisplayTAct = true;
                        Status.IsDisplayTDelta = false;
                        Status.IsDisplayTSet = false;
                        break;
                    case TEC_DisplayModes.TEC_DispITec:
                        Status.IsDisplayITec = true;
                        Status.IsDisplayTAct = false;
                        Status.IsDisplayTDelta = false;
                        Status.IsDisplayTSet = false;
                        break;
                    case TEC_DisplayModes.TEC_DispTDelta:
                        Status.IsDisplayITec = false;
                        Status.IsDisplayTAct = false;
                        Status.IsDisplayTDelta = true;
                        Status.IsDisplayTSet = false;
                        break;
                    case TEC_DisplayModes.TEC_DispTSet:
                        Status.IsDisplayITec = false;
                        Status.IsDisplayTAct = false;
                        Status.IsDisplayTDelta = false;
                        Status.IsDisplayTSet = true;
                        break;
                }

                UpdateStatus(null);
            }
            return true;
        }

        public bool SimulateTargetPosition()
        {
            var target = GenericTEC.RetrieveData<Int16>(DeviceConstants.SubParameters.Parameter1);
            if (target.HasValue)
            {
                SetTargetOutput(target.Value);
            }
            return true;
        }

        /// <summary>
        /// The new current limit becomes MaxCurrent, which caps ActualCurrent on later ramp
        /// updates.
        /// </summary>
        public bool SimulateDeviceType()
        {
            var settings = GenericTEC.RetrieveData<TEC_IOSettings>(DeviceConstants.SubParameters.Parameter5);
            if (settings.HasValue)
            {
                Status.DeviceType = settings.Value.DeviceType;
                Status.MaxCurrent = settings.Value.CurrentLimit;
                UpdateStatus(null);
            }
            return true;
        }

        /// <summary>
        /// Expects a two-byte payload whose second byte is 1 to enable and anything else to
        /// disable; for example {x, 1} enables. Other lengths return false without changing the
        /// status, though the base handler has already run.
        /// </summary>
        public override bool EnableChannel(DeviceConstants.Commands cmd, Byte destination, Byte[] bytes)
        {
            base.EnableChannel(cmd, destination, bytes);

            if (bytes.Length == 2)
            {
                SetChannelEnabled(bytes[1] == 1);
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        public bool SetChannelEnabled(bool enabled)
        {
            Status.ChannelEnabled = enabled;
            UpdateStatus(null);

            return true;
        }

        /// <summary>
        /// Sends the status-update getter's stored value on each timer tick of the base class.
        /// </summary>
        protected override void OnUpdateTimer()
        {
            GenericTEC.SendResponse(DeviceConstants.Getters.TEC_GET_STATUSUPDATE, DeviceAddress);
        }

        /// <summary>
        /// The ramp target and SetTemperature change together. The current ramp data goes to
        /// StatusUpdated listeners as a one-item transition list.
        /// </summary>
        public void SetTargetOutput(Int16 target)
        {
            _outputSimulator.SetTargetOutput(target);

            Status.SetTemperature = target;
            var transitionset = new List<RampedOutputSimulator.SimulationData>
            {
                _outputSimulator.CurrentSimulationData
            };
            UpdateStatus(transitionset);
        }

        public void SetTargetLimits(Int16 targetNoise)
        {
            _outputSimulator.SetTargetLimits(targetNoise);
        }


        /// <summary>
        /// Only logs the request, and returns false.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            // no Eeprom on simulated device, ignore command
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }

        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.MessageQueue, "TEC Status Ack received", Cmd(cmd));
            return true;
        }
    }
}
