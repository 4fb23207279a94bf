using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.VerticalStageCLI;

namespace Thorlabs.MotionControl.VerticalStageUI.Model
{
    /// <summary>
    /// Model for the generic advanced-motor UI over one VerticalStage; also the stage reset handler.
    /// </summary>
    public class VerticalStageModel : GenericAdvancedMotorModel, IResetStageToDefaultsHandler
    {
        public VerticalStageModel(VerticalStage verticalStage)
        {
            _verticalStage = verticalStage;
        }

        public VerticalStage VerticalStage
        {
            get { return _verticalStage; }
        }

        public override IGenericAdvancedMotor Device
        {
            get { return _verticalStage; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _verticalStage; }
        }

        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// The stage is built in, so the device name names the actuator; null before device info is fetched.
        /// </summary>
        public string FindActuatorFromDeviceInfo()
        {
            return DeviceInfo?.Name;
        }

        /// <summary>
        /// Runs once per model; a failed reset leaves the flag clear so it can be retried.
        /// </summary>
        public void ResetStageToDefaults()
        {
            try
            {
                if (!ResetStageToDefaultsActive)
                {
                    VerifyDevice(GetCurrentMethod());
                    VerticalStage.ResetStageToDefaults();
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public bool ResetStageToDefaultsActive { get; private set; }

        readonly VerticalStage _verticalStage;
    }
}
