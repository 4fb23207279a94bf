using System;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Model
{
    /// <summary>
    /// Wraps the laser source controller; device errors are reported, not rethrown. A held jog button
    /// repeats the jog from a timer until released, raising JogUpdate after each step.
    /// </summary>
    public class TCubeLaserSourceModel : GenericDeviceModel
    {
        /// <summary>
        /// Device, BaseDevice and Controller all return this one instance.
        /// </summary>
        private readonly TCubeLaserSource _laserSource;
        /// <summary>
        /// Non-null only while a repeat jog runs; a non-null value makes StartJogging return false.
        /// </summary>
        private Timer _repeatTimer;

        public TCubeLaserSourceModel(TCubeLaserSource laserSource)
        {
            _laserSource = laserSource;
        }

        public event EventHandler JogUpdate;

        public TCubeLaserSource Device { get { return _laserSource; } }

        public override IGenericDeviceCLI BaseDevice { get { return _laserSource; } }

        public override IGenericCoreDeviceCLI Controller { get { return _laserSource; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            // Any info that is not a SingleDeviceInfo becomes null through the as cast.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public LaserSourceConfiguration GetLaserSourceConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // Reads here need only VerifyDevice; the commands and queries below need
                // VerifyDeviceConnected.
                VerifyDevice(GetCurrentMethod());
                return _laserSource.GetLaserSourceConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Device errors are reported and turned into null, 0 or false, so callers must
                // check the result.
                return null;
            }
        }

        public ThorlabsLaserSourceSettings LaserSourceDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _laserSource.LaserSourceDeviceSettings;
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
                    return _laserSource.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return false;
                }
            }
        }

        public LaserSourceStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _laserSource.Status;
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
                VerifyDeviceConnected(GetCurrentMethod());
                _laserSource.SetSettings(deviceSettings, persist);
                // Runs only when SetSettings threw no device error.
                _laserSource.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetPower(decimal power)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserSource.SetPower(power);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public decimal GetSetPower()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserSource.GetSetPower();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // A reported error returns 0, the same as a real zero reading.
                return 0;
            }
        }

        public LaserSourceLimits GetLimits()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserSource.GetLimits();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public decimal GetWavelength()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _laserSource.GetWavelength();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return 0;
            }
        }

        public void JogBack()
        {
            Jog(LaserSourceJogBySettings.LaserSourceJogDirection.Backward);
        }

        public void JogForward()
        {
            Jog(LaserSourceJogBySettings.LaserSourceJogDirection.Forward);
        }

        private void Jog(LaserSourceJogBySettings.LaserSourceJogDirection direction)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _laserSource.Jog(direction);
                // Raised only after a jog without a device error; timer jogs raise it on a
                // thread-pool thread.
                JogUpdate?.Invoke(this, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// First repeat after 500 ms, then every 200 ms; a second start while one runs returns false.
        /// </summary>
        public bool StartJogging(LaserSourceJogBySettings.LaserSourceJogDirection direction)
        {
            if (_repeatTimer != null) return false;
            // No jog is sent here. Held for 1100 ms, jogs go at 500, 700, 900 and 1100 ms.
            _repeatTimer = new Timer(state => Jog(direction), null, 500, 200);
            return true;
        }

        public bool StopJogging()
        {
            // A tick already running can still finish, and raise JogUpdate, after Dispose returns.
            _repeatTimer?.Dispose();
            _repeatTimer = null;
            // Returns true whether or not a jog was running.
            return true;
        }
    }
}
