/*
 * Gives the laser diode UI a single gateway to a TCubeLaserDiode. Each wrapper verifies the device
 * and then calls it; on a DeviceException it reports the error and returns a fallback (null,
 * false, zero or positive polarity) instead of throwing. The configuration, settings and status
 * reads check with VerifyDevice, and all other calls check with VerifyDeviceConnected. Jogging
 * goes through one private Jog, which JogBack or JogForward call once and a timer calls repeatedly
 * between StartJogging and StopJogging.
 */
using System;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.Model
{
    /// <summary>
    /// Wraps the laser diode controller; device errors are reported, not rethrown. A held jog button
    /// repeats the jog from a timer until released, raising JogUpdate after each step.
    /// </summary>
    public class TCubeLaserDiodeModel : GenericDeviceModel
    {
        private readonly TCubeLaserDiode _laserDiode;
        /// <summary>
        /// Non-null only while a repeat jog runs; StartJogging uses it as the guard against a
        /// second timer.
        /// </summary>
        private Timer _repeatTimer;

        /// <summary>
        /// The device is stored as given, and every member below forwards to it.
        /// </summary>
        public TCubeLaserDiodeModel(TCubeLaserDiode laserDiode)
        {
            _laserDiode = laserDiode;
        }

        /// <summary>
        /// Raised after each jog the device accepted, with null event args, on whichever thread ran
        /// that jog.
        /// </summary>
        public event EventHandler JogUpdate;

        public TCubeLaserDiode Device { get { return _laserDiode; } }

        /// <summary>
        /// BaseDevice and Controller both give the base class the same device object.
        /// </summary>
        public override IGenericDeviceCLI BaseDevice { get { return _laserDiode; } }

        public override IGenericCoreDeviceCLI Controller { get { return _laserDiode; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            // The as cast leaves DeviceInfo null when the returned info is not a SingleDeviceInfo,
            // and that null is then passed to VerifyDeviceInfoSerialNo.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public LaserDiodeConfiguration GetLaserDiodeConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // Checks with VerifyDevice rather than VerifyDeviceConnected, like the property
                // reads below, and returns null on a DeviceException.
                VerifyDevice(GetCurrentMethod());
                return _laserDiode.GetLaserDiodeConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public ThorlabsLaserDiodeSettings LaserDiodeDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _laserDiode.LaserDiodeDeviceSettings;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return null;
                }
            }
        }

        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _laserDiode.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // A failed check reads as settings not known.
                    return false;
                }
            }
        }

        public LaserDiodeStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _laserDiode.Status;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return null;
                }
            }
        }

        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                // SetSettings runs first, then UpdateActors runs with the same settings and a null
                // second argument; if SetSettings throws a DeviceException, UpdateActors is
                // skipped.
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.SetSettings(deviceSettings, persist);
                _laserDiode.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetJogStepSize(decimal stepSize)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.SetJogStepSize(stepSize);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetLaserSetPoint(decimal setPoint)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.SetLaserSetPoint(setPoint);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public decimal GetLaserSetPoint()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserDiode.GetLaserSetPoint();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // A failure returns 0, which a caller cannot tell apart from a real set point of
                // 0; the other decimal getters behave the same way.
                return 0;
            }
        }

        public decimal GetWACalibFactor()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserDiode.GetWACalibFactor();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return 0;
            }
        }

        public LaserDiodeStatus.PolarityModes GetPolarity()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserDiode.GetLaserPolarity();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // On failure positive polarity is returned, the same value a device really set to
                // positive would give.
                return LaserDiodeStatus.PolarityModes.POLARITY_POSITIVE;
            }
        }

        public decimal GetLaserDiodeMaxCurrentLimit()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserDiode.GetLaserDiodeMaxCurrentLimit();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return 0;
            }
        }

        public void RequestLaserDiodeMaxCurrentLimit()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // Only sends the request and returns nothing; the limit itself is read through
                // GetLaserDiodeMaxCurrentLimit.
                _laserDiode.RequestLaserDiodeMaxCurrentLimit();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void EnableMaxCurrentAdjust(bool enableAdjust, bool enableDiode)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.EnableMaxCurrentAdjust(enableAdjust, enableDiode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Takes a short, while GetMaxCurrentDigPot returns an int, or 0 on failure.
        /// </summary>
        public void SetMaxCurrentDigPot(short maxCurrent)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.SetMaxCurrentDigPot(maxCurrent);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public int GetMaxCurrentDigPot()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserDiode.GetMaxCurrentDigPot();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return 0;
            }
        }

        public void EnableTIAGainAdjust(bool enable)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.EnableTIAGainAdjust(enable);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Starts the device's search for the photodiode gain.
        /// </summary>
        public void FindTIAGain()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // Passes true to the device call; no search result comes back through this method.
                _laserDiode.FindTIAGain(true);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void JogBack()
        {
            // Both directions share Jog, so single jogs and timed repeats follow the same verify,
            // jog and notify path.
            Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse);
        }

        public void JogForward()
        {
            Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward);
        }

        private void Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection direction)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserDiode.Jog(direction);
                // Reached only when both the check and the jog succeeded.
                JogUpdate?.Invoke(this, null);
            }
            catch (DeviceException ex)
            {
                // Timer-driven jogs are caught here too, so a failing repeat is reported on every
                // tick while the timer keeps running until StopJogging.
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// First repeat after 500 ms, then every 200 ms; a second start while one runs returns false.
        /// </summary>
        public bool StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection direction)
        {
            // While a timer exists the direction cannot change; StopJogging must run first.
            if (_repeatTimer != null) return false;
            // The lambda captures direction; System.Threading.Timer runs each Jog on a thread-pool
            // thread, and calls can overlap if one outlasts the 200 ms period.
            _repeatTimer = new Timer(state => Jog(direction), null, 500, 200);
            return true;
        }

        public bool StopJogging()
        {
            // With no timer this does nothing but still returns true; Dispose stops further ticks,
            // although a tick already under way can still finish.
            _repeatTimer?.Dispose();
            // Clearing the field lets a later StartJogging create a new timer.
            _repeatTimer = null;
            return true;
        }
    }
}
