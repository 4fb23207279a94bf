/*
 * Wraps a TCubeQuad so that the UI can call it without handling device exceptions. Each member
 * runs a device check and calls the quad. On a DeviceException it reports the exception and
 * returns a fallback: null for object results, false for IsSettingsKnown, a new QuadPosition for
 * GetDemandedPosition, and nothing for setters. The configuration, settings, known-settings and
 * status members use VerifyDevice. The members that set or read positions and loop, demand and
 * notch filter parameters use VerifyDeviceConnected. Exceptions of any other type pass through, so
 * callers must check for null or default results after a device error.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.QuadCLI;

namespace Thorlabs.MotionControl.TCube.QuadUI.Model
{
    /// <summary>
    /// The T-Cube quad detector as the panel sees it: each call checks the device and reports a
    /// device exception instead of throwing it.
    /// </summary>
    public class TCubeQuadModel : GenericDeviceModel
    {
        private readonly TCubeQuad _quad;

        public TCubeQuadModel(TCubeQuad quad)
        {
            _quad = quad;
        }

        /// <summary>
        /// Quad, Device, BaseDevice and Controller all return the same wrapped object, typed
        /// differently.
        /// </summary>
        public TCubeQuad Quad { get { return _quad; } }

        public TCubeQuad Device { get { return _quad; } }

        public override IGenericDeviceCLI BaseDevice { get { return _quad; } }

        public override IGenericCoreDeviceCLI Controller { get { return _quad; } }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void FetchDeviceInfo()
        {
            // The as cast gives null when the returned info is not a SingleDeviceInfo, and that
            // null is still passed to the serial number check.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public QuadConfiguration GetQuadConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return _quad.GetQuadConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public ThorlabsQuadSettings QuadDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _quad.QuadDeviceSettings;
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
                    return _quad.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // After a device error, this false cannot be told apart from a device whose
                    // settings are truly unknown.
                    return false;
                }
            }
        }

        public QuadStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return _quad.Status;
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
                // Settings are applied first and then pushed to the actors. If SetSettings throws
                // a DeviceException, UpdateActors does not run.
                _quad.SetSettings(deviceSettings, persist);
                _quad.UpdateActors(deviceSettings);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void SetPosition(QuadPosition position)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _quad.SetPosition(position);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public QuadPosition GetDemandedPosition()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _quad.GetDemandedPosition();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // An empty position is returned rather than null, so callers can read it without a
                // null check. After an error it holds whatever values a new QuadPosition has.
                return new QuadPosition();
            }
        }

        public QuadLoopParameters GetLoopPIDparams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _quad.GetLoopPIDparams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public QuadPosDemandParameters GetPosDemandParams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _quad.GetPosDemandParams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public QuadNotchFilterParameters GetNotchFilterparams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return _quad.GetNotchFilterparams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // FilterTunerViewModel relies on this null to fall back to default parameters.
                return null;
            }
        }

        public void SetNotchFilterparams(QuadNotchFilterParameters parameters)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _quad.SetNotchFilterparams(parameters);
            }
            catch (DeviceException ex)
            {
                // Errors are only reported, and the caller gets no sign that the filter was not
                // set, so FilterTunerViewModel shows the new frequency either way.
                ReportDeviceExceptions(ex);
            }
        }
    }
}
