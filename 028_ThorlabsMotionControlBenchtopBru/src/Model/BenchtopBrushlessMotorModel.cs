/*
 * Adapts one channel of a benchtop brushless motor controller to the generic advanced-motor UI
 * model. The constructor picks the channel out of the controller by index. From then on `Device`
 * is that channel and `Controller` is the whole unit, so base-class members reach the right
 * object. Device-facing methods follow one pattern: verify the device, call the channel, and on a
 * `DeviceException` report it and return null or nothing. The PID tuner interface members forward
 * straight to the base class implementations.
 */
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model
{
    public class BenchtopBrushlessMotorModel : GenericAdvancedMotorModel, IResetStageToDefaultsHandler, IIndexedPIDTunerContent, IPIDTunerContentBase
    {
        #region Fields

        private readonly BenchtopBrushlessMotor _brushlessMotor;
        private readonly BrushlessMotorChannel _channel;

        #endregion Fields

        /// <summary>
        /// Both multi-channel move feature names return the controller's sync controller. Any other
        /// name is resolved by the base class.
        /// </summary>
        public override object GetFeature(string featureName)
        {
            switch (featureName)
            {
                case "MultiChannelMove": return _brushlessMotor.GetSyncController();
                case "MultiChannelMoveArray": return _brushlessMotor.GetSyncController();
                default: return base.GetFeature(featureName);
            }
        }
        
        #region Constructors

        public BenchtopBrushlessMotorModel(BenchtopBrushlessMotor brushlessMotor, short channel)
        {
            _brushlessMotor = brushlessMotor;
            // If the indexed channel is not a `BrushlessMotorChannel`, the `as` cast leaves
            // `_channel` null instead of throwing.
            _channel = _brushlessMotor[channel] as BrushlessMotorChannel;
        }

        #endregion Constructors

        #region Properties

        public BenchtopBrushlessMotor BrushlessMotor
        {
            get { return _brushlessMotor; }
        }

        public BrushlessMotorChannel Channel
        {
            get { return _channel; }
        }

        /// <summary>
        /// Base-class members that work through `Device` act on this single channel, while those
        /// using `Controller` get the whole benchtop unit.
        /// </summary>
        public override IGenericAdvancedMotor Device
        {
            get { return _channel; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _brushlessMotor; }
        }

        #endregion Properties

        #region Methods

        public override void FetchDeviceInfo()
        {
            // Each `as` cast leaves its property null if the returned info has another type. Only
            // the rack form goes to the serial number check.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.RackAndChannel) as RackDeviceInfo;
            ChannelInfo = GetDeviceInfo(DeviceInfoType.Channel) as ChannelDeviceInfo;
           
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public RackDeviceInfo DeviceInfo { get; private set; }

        public ChannelDeviceInfo ChannelInfo { get; private set; }

        /// <summary>
        /// Callers must handle a null result, which is returned after a `DeviceException` has been
        /// reported.
        /// </summary>
        public JoystickParameters_DeviceUnit GetJoystickParams_DeviceUnit()
        {
            try
            {
                // ensure valid reference to connected device
                VerifyDevice(GetCurrentMethod());

                return Channel.GetJoystickParams_DeviceUnit();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public StageAxisDefinition GetStageAxisDefinition()
        {
            try
            {
                // ensure valid reference to connected device
                VerifyDevice(GetCurrentMethod());

                return Channel.GetStageDefinition();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public PositionLoopParameters GetPosLoopParams(byte index)
        {
            try
            {
                // ensure valid reference to connected device
                VerifyDevice(GetCurrentMethod());
                // Only a `Brushless30XMotorChannel` receives the index. Any other channel type
                // ignores it and uses the parameterless call.
                var channel30X = Channel as Brushless30XMotorChannel;
                if(channel30X != null)
                {
                    return channel30X.GetPosLoopParams(index);
                }
                return Channel.GetPosLoopParams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            try
            {
                // ensure valid reference to connected device
                VerifyDevice(GetCurrentMethod());
                // The write goes through the base channel type without an index, whatever the
                // channel type.
                Channel.SetPosLoopParams(positionLoopParameters);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        protected override int MaxJoystickVelocity()
        {
            // There is no `VerifyDevice` call and no catch here, so a `DeviceException` from the
            // channel reaches the caller. The value is the high-gear maximum in device units.
            return Channel.GetJoystickParams_DeviceUnit().HighGearMaxVel;
        }

        public void ResetStageToDefaults()
        {
            try
            {
                // Avoid unneeded multiple invocations
                if (!ResetStageToDefaultsActive)
                {
                    VerifyDevice(GetCurrentMethod());
                    Channel.ResetStageToDefaults();
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public bool ResetStageToDefaultsActive { get; private set; }
        /// <summary>
        /// Both this and `HasTunedSettings` are true exactly when the device type number equals
        /// `DevicePrefix103`.
        /// </summary>
        public bool UsesMultiChannelViewModel
        {
            get { return Device.DeviceTypeNo == BenchtopBrushlessMotor.DevicePrefix103; }
        }

        public bool HasTunedSettings
        {
            get
            {
                return Device.DeviceTypeNo == BenchtopBrushlessMotor.DevicePrefix103;
            }
        }

        #endregion Methods

        #region IPIDTunerContentBase Members

        /// <summary>
        /// Each `base.X` call runs the base implementation non-virtually, so calls through
        /// `IPIDTunerContentBase` skip any override of these members in this class or a subclass.
        /// </summary>
        bool IPIDTunerContentBase.IsEnabled
        {
            get { return base.IsEnabled; }
        }

        bool IPIDTunerContentBase.EnableDevice()
        {
            return base.EnableDevice();
        }

        void IPIDTunerContentBase.Stop(int timeout)
        {
            base.Stop(timeout);
        }

        decimal IPIDTunerContentBase.CurrentPosition()
        {
            return base.CurrentPosition();
        }

        void IPIDTunerContentBase.MoveTo(decimal position, int timeout)
        {
            base.MoveTo(position, timeout);
        }

        AdvancedMotorLimits IPIDTunerContentBase.MotorLimits()
        {
            return base.MotorLimits();
        }

        VelocityParameters IPIDTunerContentBase.GetVelocityParams()
        {
            return base.GetVelocityParams();
        }

        void IPIDTunerContentBase.SetVelocityParams(VelocityParameters velocityParameters)
        {
            base.SetVelocityParams(velocityParameters);
        }

        void IPIDTunerContentBase.StoreOriginalVelocity()
        {
            base.StoreOriginalVelocity();
        }

        void IPIDTunerContentBase.ResetOriginalVelocity()
        {
            base.ResetOriginalVelocity();
        }

        #endregion IPIDTunerContentBase Members
    }
}
