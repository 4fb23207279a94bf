/*
 * Simulates a laser diode controller driven by a periodic timer. On each tick the timer callback
 * derives photocurrent and voltage from the laser current plus small random noise, optionally
 * cycles the TIA over-range and under-range flags, and then republishes a status snapshot. Command
 * handlers for closed loop, dig pot adjust, TIA gain and power set point change the shared Status
 * object or the private flags, then call UpdateStatus so the stored getter data matches straight
 * away. InitializeSimulation has to run first, because it seeds the device data and, through the
 * base class, starts the timer.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// Simulates a laser diode device
    /// </summary>
    public abstract class LaserDiodeSimulator : LaserSimulator<LaserDiodeStatus>
    {
        /// <summary>
        /// Set only by SetMaxCurrentAdjust when its first byte is 2. While it is false,
        /// SimulateMaxCurrentDigPot leaves the current untouched.
        /// </summary>
        bool _enableDigPotAdjust;
        bool _followDigPotAdjust;
        /// <summary>
        /// True only for the call that turns dig pot adjust from off to on. The next
        /// SimulateMaxCurrentDigPot consumes it and applies the reset values instead of the
        /// resistance.
        /// </summary>
        private bool _resetRequested;
        /// <summary>
        /// Turns on the TIA over-range and under-range cycling in the timer callback. While it is
        /// false, the timer forces all three TIA flags off.
        /// </summary>
        bool _tiaGainActive;

        /// <summary>
        /// Counts timer ticks only while TIA simulation is active. Its value modulo 16 picks where
        /// the tick falls in the range cycle.
        /// </summary>
        ulong _tiaTickCounter;
        bool _findTIAGainActive;
        /// <summary>
        /// Counts ticks of an active find-gain cycle. TIAGainAdjust and FindTIAGain reset it to
        /// zero.
        /// </summary>
        int _findTIAGainCounter;

        protected LaserDiodeSimulator(long deviceID, int deviceType, byte deviceAddress,  GenericLaserDiode laserDevice, double maxCurrent) :
            base(deviceID, deviceType, deviceAddress, laserDevice, new LaserDiodeStatus(maxCurrent))
        {
        }

        /// <summary>
        /// Seeds the diode-specific data items before the base call. The base call seeds the shared
        /// items, publishes the first status and starts the timer last, so the first tick already
        /// sees this data.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            Laser.UpdateData(DeviceConstants.Getters.LAD_GET_STATUSBITS, (byte)127, true);
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter4, new LD_LaserPower() { power = 0, current = 0, voltage = 600 }, true);
            Laser.UpdateData(DeviceConstants.SubParameters.ParameterA, (short)32767, true); // dig pot resistance in steps
            Laser.UpdateData(DeviceConstants.SubParameters.ParameterD, new LD_LaserSettings() { polarity = LD_POLARITY.LD_CathodeGrounded, waCalibFactor = 1f, unused = 0 }, true);
            return base.InitializeSimulation(deviceID);
        }

        /// <summary>
        /// Update the controller's internal status
        /// </summary>
        /// <param name="initialUpdate"></param>
        /// <returns></returns>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            // LockObject is the same lock SimulatePowerSetPoint holds when it calls back in here.
            // Monitor locks are re-entrant, so that nested call does not block.
            lock (LockObject)
            {
                var statusReport = new LD_LaserStatus
                {
                    status = Status.Status,
                    reading =
                    {
                        actualCurrent = Status.LaserCurrent,
                        laserVoltage = Status.LaserVoltage,
                        photoCurrent = Status.PhotoCurrent,
                    }
                };
                // The one snapshot is stored under the status getter for this address and mirrored
                // into Parameter7 and Parameter4. Whichever path a client reads, it gets the same
                // values.
                Laser.UpdateData(DeviceConstants.Getters.LAD_GET_LASERSTATUS, DeviceAddress, statusReport, initialUpdate);
                Laser.UpdateData(DeviceConstants.SubParameters.Parameter7, statusReport.status, initialUpdate);
                Laser.UpdateData(DeviceConstants.SubParameters.Parameter4, statusReport.reading, initialUpdate);
            }
            return GetUpdateStatusGetter();
        }

        protected override DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.LAD_GET_STATUSUPDATE;
        }

        protected override void SimulationTimerCallback(object deviceID)
        {
            // NoiseGenerator.Next(-5, 5) returns -5 to 4. The clamp keeps the result from going
            // below zero and from overflowing the short cast. Example: a laser current of 2048
            // gives a photocurrent between 2043 and 2052, and a laser current of 0 stays at 0 to
            // 4.
            Status.PhotoCurrent = (short)Math.Max(0,Math.Min(32767,Status.LaserCurrent + NoiseGenerator.Next(-5, 5)));
            // Must come after the photocurrent update. It uses integer division: a photocurrent of
            // 2048 gives 600 + 512 = 1112.
            Status.LaserVoltage = (short)(600 + Status.PhotoCurrent / 4);

            if (_tiaGainActive)
            {
                // The counter runs through a 16-tick cycle: 0–3 is under-range, 12–15 is
                // over-range, and 4–11 is neither. With the 250 ms interval from the base
                // InitializeSimulation, one full cycle takes 4 s.
                UInt16 tiaStatus = (UInt16)(_tiaTickCounter++ % 16);

                Status.IsTIAOverrange = (tiaStatus >= 12);
                Status.IsTIAUnderrange = (tiaStatus <= 3);

                if (_findTIAGainActive)
                {
                    // The cycle ends on the 41st active tick, about 10.25 s at 250 ms per tick.
                    if (++_findTIAGainCounter > 40)
                    {
                        _findTIAGainActive = false;
                    }
                }
                Status.IsTIAFindingGain = _findTIAGainActive;
            }
            else
            {
                Status.IsTIAOverrange = false;
                Status.IsTIAUnderrange = false;
                Status.IsTIAFindingGain = false;
            }

            // Publishes without raising StatusUpdated, because this runs on the timer's
            // thread-pool thread on every tick.
            UpdateStatus(false);
        }


        protected override void OnUpdateTimer()
        {
            Laser.SendResponse(DeviceConstants.Getters.LAD_GET_LASERSTATUS, DeviceAddress);
        }

        /// <summary>
        /// Set Closed loop flag (Digital Output 3)
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool SetClosedLoop(bool state)
        {
            Status.IsClosedLoop = state;
            UpdateStatus(false);
            return true;
        }

        /// <summary>
        /// Set Digital pot adjust status 
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SetMaxCurrentAdjust(byte[] bytes)
        {
            // Any length other than 2 is rejected with false and changes nothing. A byte value
            // other than 2 counts as off.
            if (bytes.Length == 2)
            {
                _resetRequested = (!_enableDigPotAdjust && (bytes[0] == 2)); //reset set to value
                _enableDigPotAdjust = bytes[0] == 2;
                _followDigPotAdjust = bytes[1] == 2;
                UpdateStatus(false);
                return true;

            }
            return false;
        }


        /// <summary>
        /// Simulate the action of the Dig Pot under control of the laser source.
        /// </summary>
        /// <returns></returns>
        public bool SimulateMaxCurrentDigPot()
        {
            // Reads the dig pot resistance for this address. If nothing is stored, the current is
            // left alone, but status is still republished.
            var resistance = Laser.RetrieveData<short>(DeviceConstants.Getters.LAD_GET_MAX_CURRENT_DIGPOT, DeviceAddress);
            if (resistance != null)
            {
                if (_enableDigPotAdjust)
                {
                    if (_resetRequested)
                    {
                        _resetRequested = false;
                        Laser.UpdateData(DeviceConstants.Getters.LAD_GET_STATUSBITS, (byte)20, false);
                        // The reset path writes status bits and a fixed current instead of
                        // deriving the current from the resistance.
                        Status.LaserCurrent = (short)2048; 
                    }
                    else
                    {
                        // Shifting left by 7 multiplies by 128. A resistance of 16 gives 2048, and
                        // a resistance of 100 gives 12800.
                        Status.LaserCurrent = (short)((resistance.Value) << 7);
                    }
                    Status.PhotoCurrent = Status.LaserCurrent;
                    
                    Status.LaserVoltage = (short)(600 + Status.LaserCurrent / 4);
                }

            }
            UpdateStatus(false);
            return true;
        }

        /// <summary>
        /// Start the Find TIA Gain cycle
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public virtual bool FindTIAGain(byte[] bytes)
        {
            // A first byte of 0 starts the cycle and any other value stops it. Either way the tick
            // counter restarts from zero. At least one byte is required.
            _findTIAGainActive = (bytes[0] == 0);
            _findTIAGainCounter = 0;
            UpdateStatus(false);
            return true;
        }

        public bool TIAGainAdjust(DeviceConstants.Commands cmd, byte[] bytes)
        {
            if (bytes.Length == 2)
            {
                // Any adjust command cancels a running find-gain cycle before setting whether TIA
                // simulation is active.
                _findTIAGainActive = false;
                _findTIAGainCounter = 0;
                _tiaGainActive = (bytes[0] == 2);
                UpdateStatus(false);
                return true;

            }
            return false;
        }

        /// <summary>
        /// Simulate the action of Power adjustment under control of Power adjust 
        /// </summary>
        /// <returns></returns>
        public bool SimulatePowerSetPoint()
        {
            lock (LockObject)
            {
                // Parameter1 is seeded to 0 by the base InitializeSimulation. A set point of 1000
                // gives a current and photocurrent of 1000 and a voltage of 600 + 250 = 850.
                var power = Laser.RetrieveData<short>(DeviceConstants.SubParameters.Parameter1);
                if (power != null)
                {
                    Status.LaserCurrent = power.Value;
                    Status.PhotoCurrent = power.Value;

                    Status.LaserVoltage = (short)(600 + power.Value / 4);

                    // The parameterless overload also raises StatusUpdated to subscribers.
                    UpdateStatus();
                }
            }
            return true;
        }

        /// <summary>
        /// Simulate the readjustment of calibration factor - all command parameters ignored
        /// </summary>
        /// <returns></returns>
        public bool SimulateCalibFactor()
        {
            // Null command
            return true;
        }
    }
}
