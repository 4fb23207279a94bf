/*
 * Adapts one K-Cube solenoid controller to the generic device model. Reads run VerifyDevice and
 * fall back to null or false once a DeviceException has been reported. Writes run
 * VerifyDeviceConnected and simply return after reporting. CycleParams builds on the
 * SolenoidDeviceSettings getter, so it shares that getter's verification and error path.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.Model
{
    /// <summary>
    /// Wraps the solenoid controller; device errors are reported, not rethrown.
    /// </summary>
    public class KCubeSolenoidModel : GenericDeviceModel
    {
        /// <summary>
        /// The controller that every member forwards to; Device, BaseDevice and Controller all
        /// return it.
        /// </summary>
        private readonly KCubeSolenoid _solenoid;

        public KCubeSolenoidModel(KCubeSolenoid solenoid)
        {
            _solenoid = solenoid;
        }

        public KCubeSolenoid Device { get { return _solenoid; } }

        public override IGenericDeviceCLI BaseDevice { get { return _solenoid; } }

        public override IGenericCoreDeviceCLI Controller { get { return _solenoid; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            // Checks the serial number of whatever the as cast produced, which is null when the
            // info is not a SingleDeviceInfo.
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SolenoidConfiguration GetSolenoidConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return _solenoid.GetSolenoidConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Null here marks a failed configuration read, not an empty configuration.
                return null;
            }
        }

        public ThorlabsKCubeSolenoidSettings SolenoidDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _solenoid.SolenoidDeviceSettings;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// The cycle section of the device settings; null while no settings are held.
        /// </summary>
        public CycleSettings CycleParams
        {
            // A device fault inside SolenoidDeviceSettings is reported there and also ends up as
            // null here.
            get { return SolenoidDeviceSettings?.Cycle; }
        }

        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _solenoid.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // False can mean either that the settings are unknown or that a device error
                    // was already reported.
                    return false;
                }
            }
        }

        public SolenoidStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _solenoid.Status;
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
                // Writes check only that the device is connected, not the full VerifyDevice check
                // that reads use.
                VerifyDeviceConnected(GetCurrentMethod());
                _solenoid.SetSettings(deviceSettings, persist);
                // The actors are updated after the settings are written, and only when SetSettings
                // did not throw.
                _solenoid.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetOperatingState(SolenoidStatus.OperatingStates state)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _solenoid.SetOperatingState(state);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }
    }
}
