/*
 * Wraps an IGenericStrainGauge device for the UI with the same pattern as the piezo model: check
 * the device, forward the call, and report any DeviceException through ReportDeviceExceptions.
 * Members that return a value fall back to zero, null or false when the check or call throws, so
 * such a result may mean a failure was reported.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.GenericPiezoUI.Models
{
    public abstract class StrainGaugeModel : GenericDeviceModel
    {
        /// <summary>
        /// Supplied by the concrete subclass; BaseDevice exposes the same object to the base model.
        /// </summary>
        public abstract IGenericStrainGauge Device { get; }

        #region StrainGauge Methods

        /// <summary>
        /// Commands use VerifyDeviceConnected, while the configuration method and property getters
        /// below use VerifyDevice.
        /// </summary>
        public void SetZero()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetZero();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        
        public decimal GetMaxTravel()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetMaxTravel();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return decimal.Zero;
        }

        /// <summary>
        /// UpdateActors runs only after SetSettings succeeds, and receives null as its second
        /// argument.
        /// </summary>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetSettings(deviceSettings, persist);
                Device.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Returns null after reporting a DeviceException.
        /// </summary>
        public StrainGaugeConfiguration GetStrainGaugeConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.GetStrainGaugeConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return null;
        }

        /// <summary>
        /// Gets the physical information about the device.
        /// </summary>
        public StrainGaugeDeviceSettings StrainGaugeDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.StrainGaugeDeviceSettings;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the status of the device.
        /// </summary>
        public IStrainGaugeStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.Status;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the is settings known.
        /// </summary>
        /// <value>The is settings known.</value>
        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.IsSettingsKnown;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }

                return false;
            }
        }


        #endregion StrainGauge Methods

        #region GenericDevice Methods
        /// <summary>
        /// Exposes Device through the base class's IGenericDeviceCLI property.
        /// </summary>
        public override IGenericDeviceCLI BaseDevice
        {
            get { return Device; }
        }


        #endregion GenericDevice Methods
    }
}
