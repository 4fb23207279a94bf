/*
 * Adapts a TCube brushless motor to the generic advanced-motor UI model, and also serves it as the
 * stage-reset handler and PID tuner content. The single motor given to the constructor is returned
 * as both Device and Controller, and each model method calls through it. Most device calls first
 * run VerifyDevice and turn a DeviceException into a report rather than a throw. Getters return
 * null in that case, so callers must allow for null. A flag lets the stage be reset to defaults
 * only once per model instance.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.Model
{
     public class TCubeBrushlessMotorModel: GenericAdvancedMotorModel, IResetStageToDefaultsHandler, IPIDTunerContent
    {
        /// <summary>
        /// The one device instance behind BrushlessMotor, Device and Controller, fixed at
        /// construction.
        /// </summary>
        private readonly TCubeBrushlessMotor _brushlessMotor;

        public TCubeBrushlessMotorModel(TCubeBrushlessMotor brushlessMotor)
        {
            _brushlessMotor = brushlessMotor;
            // Starts cleared so the first ResetStageToDefaults call reaches the device.
            ResetStageToDefaultsActive = false;
        }

        public TCubeBrushlessMotor BrushlessMotor
        { 
            get
            {
                return _brushlessMotor;
            }
        }

        public override IGenericAdvancedMotor Device
        {
            get
            {
                return _brushlessMotor;
            }
        }
        public override IGenericCoreDeviceCLI Controller
        {
            get
            {
                return _brushlessMotor;
            }
        }

        public override void FetchDeviceInfo()
        {
            // The `as` cast stores null when the returned info is not a SingleDeviceInfo, and that
            // value is still passed to the serial check.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Returns null instead of throwing when verification or the device call raises a
        /// DeviceException.
        /// </summary>
        public JoystickParameters_DeviceUnit GetJoystickParams_DeviceUnit()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return BrushlessMotor.GetJoystickParams_DeviceUnit();
            }
            catch (DeviceException deviceException)
            {
                this.ReportDeviceExceptions(deviceException);
                return null;
            }
        }

        /// <summary>
        /// Same verify, call and report pattern; null means the stage definition could not be read.
        /// </summary>
        public StageAxisDefinition GetStageAxisDefinition()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return BrushlessMotor.GetStageDefinition();
            }
            catch (DeviceException deviceException)
            {
                this.ReportDeviceExceptions(deviceException);
                return null;
            }
        }

        /// <summary>
        /// Null result means the read failed and the error was already reported.
        /// </summary>
        public PositionLoopParameters GetPosLoopParams()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return BrushlessMotor.GetPosLoopParams();
            }
            catch (DeviceException deviceException)
            {
                this.ReportDeviceExceptions(deviceException);
                return null;
            }
        }

        /// <summary>
        /// Reports a device error instead of throwing it.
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
                this.ReportDeviceExceptions(deviceException);
            }
        }

        /// <summary>
        /// Takes the high-gear maximum velocity in device units. Unlike the methods above, it has
        /// no VerifyDevice call or catch, so a device error propagates to the caller.
        /// </summary>
        protected override int MaxJoystickVelocity()
        {
            return BrushlessMotor.GetJoystickParams_DeviceUnit().HighGearMaxVel;
        }

        /// <summary>
        /// Only the first call that succeeds reaches the device. Later calls do nothing, because
        /// nothing in this class clears the flag after that.
        /// </summary>
        public void ResetStageToDefaults()
        {
            try
            {
                if (!ResetStageToDefaultsActive)
                {
                    VerifyDevice(GetCurrentMethod());
                    BrushlessMotor.ResetStageToDefaults();
                    // Set only after the device call returns, so a reset that throws leaves the
                    // flag false and can be retried.
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException deviceException)
            {
                this.ReportDeviceExceptions(deviceException);
            }
        }
        public bool ResetStageToDefaultsActive { get; private set; }

        #region IPIDTunerContent

        /// <summary>
        /// Explicit implementations that forward each PID tuner member to the same-named member
        /// inherited from the base model.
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
