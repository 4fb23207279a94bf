/*
 * Adapts one brushless K-Cube motor object to the generic advanced-motor UI model, and also serves
 * as the stage-reset handler and the PID tuner source. Each device call first runs VerifyDevice
 * with the calling method's name and then forwards to the motor. A DeviceException goes to
 * ReportDeviceExceptions and is not rethrown, so reads return null and writes just return. The
 * tuner members forward to the inherited motor operations, so the tuner drives the same device as
 * the rest of the UI.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.Model
{
    /// <summary>
    /// Wraps the brushless K-Cube for the UI; also the stage reset handler and PID tuner content.
    /// </summary>
    public class KCubeBrushlessMotorModel : GenericAdvancedMotorModel, IResetStageToDefaultsHandler, IPIDTunerContent
    {
        /// <summary>
        /// The one motor that every property and call here forwards to; it is set once in the
        /// constructor.
        /// </summary>
        private readonly KCubeBrushlessMotor _brushlessMotor;

        public KCubeBrushlessMotorModel(KCubeBrushlessMotor brushlessMotor)
        {
            _brushlessMotor = brushlessMotor;
        }

        public KCubeBrushlessMotor BrushlessMotor
        {
            get { return _brushlessMotor; }
        }

        /// <summary>
        /// Device, Controller and BrushlessMotor all return the same motor, seen through the
        /// advanced-motor and core-device interfaces.
        /// </summary>
        public override IGenericAdvancedMotor Device
        {
            get { return _brushlessMotor; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _brushlessMotor; }
        }

        public override void FetchDeviceInfo()
        {
            // The as cast gives null when the returned info is not a SingleDeviceInfo, and
            // VerifyDeviceInfoSerialNo then checks that null value.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public StageAxisDefinition GetStageAxisDefinition()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return BrushlessMotor.GetStageDefinition();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                // Null stands for a failed read, so callers of GetStageAxisDefinition must test
                // for it before use.
                return null;
            }
        }

        public PositionLoopParameters GetPosLoopParams()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return BrushlessMotor.GetPosLoopParams();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                return null;
            }
        }

        /// <summary>
        /// A device failure is only reported, so the caller gets no sign that the parameters were
        /// not written.
        /// </summary>
        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                BrushlessMotor.SetPosLoopParams(positionLoopParameters);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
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
                    BrushlessMotor.ResetStageToDefaults();
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
        }

        /// <summary>
        /// No member here clears this flag, so after one successful reset it stays true for the
        /// rest of the model's life.
        /// </summary>
        public bool ResetStageToDefaultsActive { get; private set; }

        #region IPIDTunerContent

        /// <summary>
        /// The interface members are explicit, so they are reached only through the tuner
        /// interface; each one forwards to the inherited member of the same name.
        /// </summary>
        bool IPIDTunerContentBase.IsEnabled => IsEnabled;

        bool IPIDTunerContentBase.EnableDevice() => EnableDevice();

        void IPIDTunerContentBase.Stop(int timeout) => Stop(timeout);

        decimal IPIDTunerContentBase.CurrentPosition() => CurrentPosition();

        void IPIDTunerContentBase.MoveTo(decimal position, int timeout) => MoveTo(position, timeout);

        AdvancedMotorLimits IPIDTunerContentBase.MotorLimits() => MotorLimits();

        VelocityParameters IPIDTunerContentBase.GetVelocityParams() => GetVelocityParams();

        void IPIDTunerContentBase.SetVelocityParams(VelocityParameters velocityParameters) => SetVelocityParams(velocityParameters);

        void IPIDTunerContentBase.StoreOriginalVelocity() => StoreOriginalVelocity();

        void IPIDTunerContentBase.ResetOriginalVelocity() => ResetOriginalVelocity();

        #endregion
    }
}
