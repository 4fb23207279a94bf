/*
 * Adapts a filter flipper to the generic device model used by the device manager UI. Each accessor
 * follows one pattern: verify the device under the calling member's name, read or write the
 * device, and on a DeviceException report it and return a fallback instead of throwing. The
 * fallbacks are null, false, NotReferenced or 0. Reads verify with VerifyDevice, while the two
 * writes use VerifyDeviceConnected. DeviceInfo stays unset until FetchDeviceInfo has run.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.GenericMotorCLI;

namespace Thorlabs.MotionControl.FilterFlipperUI.Model
{
    /// <summary>
    /// Wraps the filter flipper; device errors are reported, not rethrown.
    /// </summary>
    public class FilterFlipperModel : GenericDeviceModel
    {
        private readonly FilterFlipper _filterFlipper;

        public FilterFlipperModel(FilterFlipper filterFlipper)
        {
            _filterFlipper = filterFlipper;
        }

        public FilterFlipper FilterFlipper { get { return _filterFlipper; } }

        public override IGenericDeviceCLI BaseDevice { get { return _filterFlipper; } }

        public override IGenericCoreDeviceCLI Controller { get { return _filterFlipper; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            // The as cast leaves DeviceInfo null when the returned info is not a SingleDeviceInfo,
            // and that null is what gets verified.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public FilterFlipperConfiguration GetDeviceConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // Verification sits inside the try, so a DeviceException raised by it is reported
                // the same way as one from the device call.
                VerifyDevice(GetCurrentMethod());
                return _filterFlipper.GetDeviceConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Callers get null on a reported failure and must check for it.
                return null;
            }
        }

        public ThorlabsFilterFlipperSettings FilterFlipperDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    // Same verify-then-read pattern as the other accessors; a failure yields null
                    // settings.
                    return _filterFlipper.FilterFlipperDeviceSettings;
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
                    // A reported error reads as false, the same as settings that are not known.
                    return _filterFlipper.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return false;
                }
            }
        }

        public StatusBase Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _filterFlipper.Status;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // Null here means the status could not be read.
                    return null;
                }
            }
        }

        public MotorStates State
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _filterFlipper.State;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // NotReferenced doubles as the error fallback, so a caller cannot tell a
                    // reported error from a device that reports that state.
                    return MotorStates.NotReferenced;
                }
            }
        }

        /// <summary>
        /// 1 or 2, 0 between them or after a reported device error.
        /// </summary>
        public uint Position
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _filterFlipper.Position;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return 0;
                }
            }
        }

        public void SetPosition(int position)
        {
            try
            {
                // Writes require a connected device, a stricter check than the reads use.
                VerifyDeviceConnected(GetCurrentMethod());
                // The int position is cast to the device's unsigned type before the call.
                _filterFlipper.SetPosition((uint)position, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // Settings are stored first and then pushed to the actors from the same object; if
                // SetSettings throws, UpdateActors is skipped.
                _filterFlipper.SetSettings(deviceSettings, persist);
                _filterFlipper.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }
    }
}
