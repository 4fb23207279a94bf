/*
 * Simulates a laser source controller whose state is the power set point, with the measured
 * current following it. Each timer tick sets the current to the power plus small noise and
 * republishes an LS_LaserStatus snapshot under this device address. The same snapshot is mirrored
 * into Parameter7 and Parameter3. SimulatePowerSetPoint and SimulateDispMode read parameters
 * stored on the laser device and copy them into Status under LockObject, then publish with
 * StatusUpdated raised. InitializeSimulation seeds the power reading before the base class seeds
 * shared data and starts the timer.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// Simulates a laser source device
    /// </summary>
    public abstract class LaserSourceSimulator : LaserSimulator<LaserSourceStatus>
    {

        protected LaserSourceSimulator(long deviceID, int deviceType, byte deviceAddress, GenericLaserSource laserDevice, LaserSourceStatus laserSourceStatus) :
            base(deviceID, deviceType, deviceAddress, laserDevice, laserSourceStatus)
        {
        }
        /// <summary>
        /// Seeds the power reading before the base call, because the base publishes status and
        /// starts the timer.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter3, new LS_LaserPower() { power = 0, current = 0 }, true);
            return base.InitializeSimulation(deviceID);
        }

        /// <summary>
        /// Update the simulator's internal status
        /// </summary>
        /// <param name="initialUpdate"></param>
        /// <returns></returns>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            // Holding the lock keeps the status word and the reading in the snapshot consistent
            // with each other while command handlers change Status.
            lock (LockObject)
            {
                var statusReport = new LS_LaserStatus
                {
                    status = Status.Status,
                    reading =
                    {
                        actualCurrent = Status.LaserCurrent,
                        laserPower = Status.LaserPower,
                    }
                };
                // The one snapshot is stored under the status getter for this address and mirrored
                // into Parameter7 and Parameter3, so every read path agrees.
                Laser.UpdateData(DeviceConstants.Getters.LA_GET_LASERSTATUS, DeviceAddress, statusReport, initialUpdate);
                Laser.UpdateData(DeviceConstants.SubParameters.Parameter7, statusReport.status, initialUpdate);
                Laser.UpdateData(DeviceConstants.SubParameters.Parameter3, statusReport.reading, initialUpdate);
            }
            return GetUpdateStatusGetter();
        }

        protected override void SimulationTimerCallback(object deviceID)
        {

            // The noise runs from -5 to 4, and the clamp keeps the value between 0 and 32767.
            // Example: a power of 1000 gives a current between 995 and 1004, and a power of 0
            // gives 0 to 4.
            Status.LaserCurrent = (short)Math.Max(0, Math.Min(32767, Status.LaserPower + NoiseGenerator.Next(-5, 5)));

            UpdateStatus(false);
        }

        protected override DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.LA_GET_STATUSUPDATE;
        }

        protected override void OnUpdateTimer()
        {
            Laser.SendResponse(DeviceConstants.Getters.LA_GET_LASERSTATUS, DeviceAddress);
        }

        /// <summary>
        /// Simulate the action of Power adjustment under control of Power adjust 
        /// </summary>
        /// <returns></returns>
        public bool SimulatePowerSetPoint()
        {
            lock (LockObject)
            {
                // Reads the set point from Parameter1. If nothing is stored, Status is unchanged
                // and nothing is published.
                var power = Laser.RetrieveData<short>(DeviceConstants.SubParameters.Parameter1);
                if (power != null)
                {
                    // Power and current take the same value. Later timer ticks then add noise to
                    // the current only.
                    Status.LaserPower = power.Value;
                    Status.LaserCurrent = power.Value;
                    UpdateStatus();
                }
            }
            return true;
        }

        /// <summary>
        /// Simulate the change of the display units
        /// </summary>
        /// <returns></returns>
        public bool SimulateDispMode()
        {
            lock (LockObject)
            {
                var dispMode = Laser.RetrieveData<LA_LaserDisplay>(DeviceConstants.SubParameters.ParameterB);
                if (dispMode != null)
                {
                    // The three flags are computed independently. A known unit sets exactly one of
                    // them, and any other unit value clears all three.
                    Status.IsCurrent = (dispMode.Value.displayUnits == LS_DisplayUnits.LS_mAmps);
                    Status.IsPower = (dispMode.Value.displayUnits == LS_DisplayUnits.LS_mWatts);
                    Status.IsDB = (dispMode.Value.displayUnits == LS_DisplayUnits.LS_mDb);
                    UpdateStatus();
                }
            }
            return true;
        }
    }
}
