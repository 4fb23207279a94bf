/*
 * UI model around one IntegratedPrecisionPiezo device for the generic piezo model base; the same
 * object is exposed as device, controller, base device and channel. Channel-level operations such
 * as settings options, IO parameters and trigger configuration pass straight through to the
 * channel. It also implements the reset contract and guards the device reset call with a flag.
 */
using System;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels;


namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Model
{
    public class IntegratedPrecisionPiezoModel : GenericPiezoModel, IResetParametersToDefaults, IDisposable
    {
        private readonly IntegratedPrecisionPiezo _piezo;
        private readonly IntegratedPrecisionPiezoChannel _channel;

        #region Properties
        /// <summary>
        /// Return the true CLI piezo object
        /// </summary>
        public IntegratedPrecisionPiezo Piezo { get { return _piezo; } }

        /// <summary>
        /// Returns the CLI piezo channel object
        /// </summary>
        public IntegratedPrecisionPiezoChannel Channel{ get { return _channel; } }

        /// <summary>
        /// Returns the settings options of the channel
        /// </summary>
        public override PiezoSettingsOptions GetSettingsOptions()
        {
            return Channel.SettingsOptions();
        }
        public override IGenericPiezo Device { get { return _piezo; } }

        public bool ResetParametersToDefaultsActive { get; private set; }

        public override IGenericCoreDeviceCLI Controller { get { return Piezo; } }

        public DeviceInfo DeviceInfo { get; private set; }

        public SingleDeviceInfo ChannelInfo { get; private set; }
        #endregion

        public IntegratedPrecisionPiezoModel(IntegratedPrecisionPiezo piezo)
        {
            _piezo = piezo;
            // The piezo object itself serves as its only channel, so both fields reference one
            // instance.
            _channel = _piezo;
        }
        public override IGenericDeviceCLI BaseDevice { get { return _piezo; } }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo);
            // The as cast leaves ChannelInfo null if the channel info is not a SingleDeviceInfo;
            // the serial number check uses only the controller info.
            ChannelInfo = GetDeviceInfo(DeviceInfoType.ChannelInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public IOParams GetIOParams()
        {
            return Channel.GetIOParams();
        }

        public void SetIOParams(IOParams ioParams)
        {
            Channel.SetIOParams(ioParams);
        }

        public KCubeTriggerConfigParamsStrainGauge GetTriggerConfigParams()
        {
            return Channel.GetTriggerConfigParams();
        }

        public void SeTriggerConfigParams(KCubeTriggerConfigParamsStrainGauge triggerConfigParams)
        {
            Channel.SetTriggerConfigParams(triggerConfigParams);
        }

        public void ResetParameters()
        {
            try
            {
                // The flag is set only after Channel.ResetParameters returns. It has a private
                // setter and nothing here clears it, so a reset succeeds at most once per model,
                // and later calls do nothing.
                if (!ResetParametersToDefaultsActive)
                {
                    VerifyDevice(GetCurrentMethod());
                    Channel.ResetParameters();
                    ResetParametersToDefaultsActive = true;
                }
            }
            catch (DeviceException ex)
            {
                // A DeviceException is reported instead of propagated and leaves the flag false,
                // so the reset can be tried again.
                ReportDeviceExceptions(ex);
            }
        }
    }
}
