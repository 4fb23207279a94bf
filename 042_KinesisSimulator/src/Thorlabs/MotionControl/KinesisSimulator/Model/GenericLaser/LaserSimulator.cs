/*
 * Provides the common base for laser simulators. It owns the Status object of type T, the lock
 * that guards snapshot building, a shared noise source, and a thread-pool timer that calls the
 * subclass's SimulationTimerCallback. InitializeSimulation seeds the shared device data, publishes
 * an initial status and then starts the timer at 250 ms. Subclasses supply the snapshot format
 * through UpdateStatus(bool) and the getter it reports. The parameterless UpdateStatus adds a
 * StatusUpdated notification on top.
 */
using System;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// Base simulator for laser devices
    /// </summary>
    public abstract class LaserSimulator<T> : SimulatorBase where T : LaserStatus
    {
        /// <summary>
        /// Null before Start and after Stop. Stop checks for null, so calling it repeatedly is
        /// harmless.
        /// </summary>
        private System.Threading.Timer _simulationTimer;
        protected object LockObject { get; } = new object();
        /// <summary>
        /// Static, so all laser simulators share it. Each constructor replaces it with a new
        /// time-seeded instance.
        /// </summary>
        protected static Random NoiseGenerator { get; private set; }

        /// <summary>
        /// Null if the device given to the constructor is not a GenericLaserDevice&lt;T&gt;.
        /// </summary>
        protected GenericLaserDevice<T> Laser => GenericDevice as GenericLaserDevice<T>;
        protected T Status { get; private set; }
        public delegate void StatusUpdatedDelegate(T status);
        public event StatusUpdatedDelegate StatusUpdated;

        protected LaserSimulator(long deviceID, int deviceType, byte deviceAddress, GenericLaserDevice<T> laserDevice, T status) :
            base(deviceID, deviceType, deviceAddress, laserDevice)
        {
            Status = status;
            NoiseGenerator = new Random((int)(DateTime.Now.Ticks % UInt32.MaxValue));

        }

        /// <summary>
        /// Stops the timer before base disposal so no callback is started against a disposed
        /// simulator. The Disposed check makes a second call do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                Stop();
                base.Dispose(disposing);
            }
        }

        public bool Start(int interval)
        {
            // The state argument 0 is what SimulationTimerCallback receives as deviceID. The first
            // tick comes after one interval.
            _simulationTimer = new System.Threading.Timer(SimulationTimerCallback, 0, interval, interval);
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

        protected abstract void SimulationTimerCallback(object deviceID);

        public override void InitializeSimulator()
        {
 
        }
        public override void UnitializeSimulation()
        {
            Dispose();
        }

        public virtual bool InitializeSimulation(long deviceID)
        {
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter1, (short)0, true);
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter5, (ushort)4, true);
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter7, (UInt32)0, true);
            Laser.UpdateData(DeviceConstants.SubParameters.ParameterB, new LA_LaserDisplay() { displayIntensity = 100, displayUnits = LS_DisplayUnits.LS_mAmps, unused = 0 }, true);
 
            // Publishes once with initialUpdate true before the timer starts, so the seeded values
            // are in place before any tick.
            UpdateStatus(true);
            Start(250);
            return true;
        }

        protected abstract override DeviceConstants.Getters UpdateStatus(bool initialUpdate);
        protected abstract DeviceConstants.Getters GetUpdateStatusGetter();
        protected abstract override void OnUpdateTimer();

        public void UpdateStatus()
        {
            UpdateStatus(false);
            // Raised after the snapshot is stored, so handlers see data that matches the stored
            // status.
            StatusUpdated?.Invoke(Status);
        }

        public bool EnableLaser(bool state)
        {
            // SetChannelEnabled already publishes and raises StatusUpdated, so this call publishes
            // a second time without notifying.
            SetChannelEnabled(state);
            UpdateStatus(false);
            return true;
        }

        public void SetChannelEnabled(bool enabled)
        {
            Status.IsLaserEnabled = enabled;
            UpdateStatus();
        }

        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            // Only logs the request. It returns false because nothing is stored.
            return false;
        }

        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(DeviceIDStr, ExtendedLoggingCatagory.DeviceComms, "Laser Status Ack received", Cmd(cmd));
            return true;
        }

    }
}
