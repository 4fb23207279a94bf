/*
 * Adapts a TEC controller to the device manager's generic model. Each device call is preceded by a
 * check. Reads of configuration, settings and status use VerifyDevice, while commands, the sensor
 * and jog-step getters, and jogs use VerifyDeviceConnected. A DeviceException is passed to
 * ReportDeviceExceptions and replaced by a fallback such as null, false, zero or the Transducer
 * sensor type. Jogging is either a single step or a timer-driven repeat: StartJogging and
 * StopJogging share the _repeatTimer field, so only one repeat runs at a time.
 */
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.Model
{
    /// <summary>
    /// Wraps the TEC controller; device errors are reported, not rethrown. A held jog button repeats
    /// the jog from a timer until released.
    /// </summary>
    public class TCubeTECModel : GenericDeviceModel
    {
        /// <summary>
        /// The same controller instance is exposed through TEC, Device, BaseDevice and Controller.
        /// </summary>
        private readonly TCubeTEC _tec;
        /// <summary>
        /// Non-null only while a repeat jog runs, so StartJogging also uses it as its busy flag.
        /// </summary>
        private Timer _repeatTimer;

        public TCubeTECModel(TCubeTEC tec)
        {
            _tec = tec;
        }

        public TCubeTEC TEC { get { return _tec; } }

        public TCubeTEC Device { get { return _tec; } }

        public override IGenericDeviceCLI BaseDevice { get { return _tec; } }

        public override IGenericCoreDeviceCLI Controller { get { return _tec; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            // The as-cast stores null if the returned info is not a SingleDeviceInfo, and
            // VerifyDeviceInfoSerialNo receives whatever was stored.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public TECConfiguration GetTECConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // If this check throws a DeviceException, the controller call is skipped and the
                // catch below returns null.
                VerifyDevice(GetCurrentMethod());
                return _tec.GetTECConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Callers must read null as meaning the configuration could not be obtained.
                return null;
            }
        }

        public ThorlabsTECSettings TECDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _tec.TECDeviceSettings;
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
                    return _tec.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // On an error the settings are reported as unknown.
                    return false;
                }
            }
        }

        public TECStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _tec.Status;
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
                _tec.SetSettings(deviceSettings, persist);
                // UpdateActors receives the same settings with null as its second argument. It
                // runs only if SetSettings did not throw.
                _tec.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public TECLimits.SensorTypes GetSensorType()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _tec.GetSensorType();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Transducer is returned on error, so callers cannot tell a failure apart from a
                // real transducer reading.
                return TECLimits.SensorTypes.Transducer;
            }
        }

        public void SetTemperature(decimal temperature)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _tec.SetTemperature(temperature);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public decimal GetJogStepSize()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _tec.GetJogStepSize();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Zero on error, which looks the same as a real zero step size.
                return 0;
            }
        }

        public void SetJogStepSize(decimal stepSize)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _tec.SetJogStepSize(stepSize);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetDisplayMode(DisplayModeSettings.ControlDisplayModes mode)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _tec.SetDisplayMode(mode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void JogBack()
        {
            Jog(TECLimits.TECJogDirection.Reverse);
        }

        public void JogForward()
        {
            Jog(TECLimits.TECJogDirection.Forward);
        }

        /// <summary>
        /// Both single jogs and timer ticks go through here. Errors are reported per step, so a
        /// repeat that keeps failing reports again on every tick until it is stopped.
        /// </summary>
        private void Jog(TECLimits.TECJogDirection direction)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _tec.Jog(direction);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// First repeat after 500 ms, then every 200 ms; a second start while one runs returns false.
        /// </summary>
        public bool StartJogging(TECLimits.TECJogDirection direction)
        {
            // While a repeat is running, a new request is refused and its direction is ignored; it
            // does not replace the running one.
            if (_repeatTimer != null) return false;
            // The System.Threading.Timer callback runs on a thread-pool thread. For example, if
            // the button is held for 1.1 s, ticks fire near 500, 700, 900 and 1100 ms, which makes
            // four jogs.
            _repeatTimer = new Timer(state => Jog(direction), null, 500, 200);
            return true;
        }

        public bool StopJogging()
        {
            // The null-conditional disposal lets StopJogging be called repeatedly. It reports true
            // even when nothing was running.
            _repeatTimer?.Dispose();
            // Clearing the field lets the next StartJogging create a fresh timer.
            _repeatTimer = null;
            return true;
        }
    }
}
