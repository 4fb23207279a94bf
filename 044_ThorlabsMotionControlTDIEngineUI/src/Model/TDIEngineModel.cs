/*
 * Adapts a TDIEngine controller and one of its channels to the generic advanced-motor model and to
 * the PID tuner interface. The constructor keeps the controller and looks up the channel by index.
 * The base class reaches them through Device (the channel) and Controller (the engine). The
 * parameter getters and setters verify the device first. On a DeviceException they report it and
 * return null or do nothing. The explicit IPIDTunerContentBase members forward to the inherited
 * motor operations.
 */
namespace Thorlabs.MotionControl.TDIEngineUI.Model
{
    using DeviceManagerCLI;

    using GenericMotorCLI.AdvancedMotor;
    using GenericMotorCLI.ControlParameters;
    using GenericMotorUI.Models;
    using TDIEngineCLI;

    public class TDIEngineModel : GenericAdvancedMotorModel, IPIDTunerContent
    {
        readonly TDIEngine _tdiEngine;
        readonly TDIEngineChannel _channel;
        public TDIEngineModel(TDIEngine brushlessMotor, short channel)
        {
            _tdiEngine = brushlessMotor;
            // The as cast yields null when the indexed channel is not a TDIEngineChannel, and
            // Channel and Device are then null as well.
            _channel = _tdiEngine[channel] as TDIEngineChannel;
        }

        public TDIEngine TDIEngine => _tdiEngine;

        public TDIEngineChannel Channel => _channel;

        public override IGenericAdvancedMotor Device => _channel;

        public override IGenericCoreDeviceCLI Controller => _tdiEngine;

        public override void FetchDeviceInfo()
        {
            // Both as casts yield null if the returned info is of another type. Only the
            // controller info goes through the serial number check.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as RackDeviceInfo;
            ChannelInfo = GetDeviceInfo(DeviceInfoType.ChannelInfo) as ChannelDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public RackDeviceInfo DeviceInfo { get; private set; }
        public ChannelDeviceInfo ChannelInfo { get; private set; }

        public JoystickParameters_DeviceUnit GetJoystickParams_DeviceUnit()
        {
            try
            {
                // Verification runs before the channel is touched, so a DeviceException from
                // either step lands in the catch below.
                VerifyDevice(GetCurrentMethod());

                return Channel.GetJoystickParams_DeviceUnit();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // Callers get null instead of an exception and must check for it before use.
                return null;
            }
        }

        public StageAxisDefinition GetStageAxisDefinition()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());

                return Channel.GetStageDefinition();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        public PositionLoopParameters GetPosLoopParams()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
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
                VerifyDevice(GetCurrentMethod());
                // A failed set is reported but not rethrown, so the caller cannot tell it from
                // success.
                Channel.SetPosLoopParams(positionLoopParameters);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        protected override int MaxJoystickVelocity()
        {
            // Unlike the other getters, this has no VerifyDevice call and no catch, so a
            // DeviceException reaches the caller. The value is the high-gear maximum velocity in
            // device units.
            return Channel.GetJoystickParams_DeviceUnit().HighGearMaxVel;
        }

        /// <summary>
        /// These explicit members only forward to the inherited implementations, so the PID tuner
        /// drives this model through the interface.
        /// </summary>
        bool IPIDTunerContentBase.IsEnabled => IsEnabled;
        bool IPIDTunerContentBase.EnableDevice()
        {
            return EnableDevice();
        }
        void IPIDTunerContentBase.Stop(int timeout)
        {
            Stop(timeout);
        }
        decimal IPIDTunerContentBase.CurrentPosition()
        {
            return CurrentPosition();
        }
        void IPIDTunerContentBase.MoveTo(decimal position, int timeout)
        {
            MoveTo(position, timeout);
        }
        AdvancedMotorLimits IPIDTunerContentBase.MotorLimits()
        {
            return MotorLimits();
        }
        VelocityParameters IPIDTunerContentBase.GetVelocityParams()
        {
            return GetVelocityParams();
        }
        void IPIDTunerContentBase.SetVelocityParams(VelocityParameters velocityParameters)
        {
            SetVelocityParams(velocityParameters);
        }
        void IPIDTunerContentBase.StoreOriginalVelocity()
        {
            StoreOriginalVelocity();
        }
        void IPIDTunerContentBase.ResetOriginalVelocity()
        {
            ResetOriginalVelocity();
        }
    }
}
