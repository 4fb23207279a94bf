/*
 * Presents one brushless motor channel of a modular rack as a generic advanced motor model, so
 * that shared motor UI code can drive it. The constructor looks up the channel object in the rack
 * by index. Device and Controller then hand that channel and the rack to the base class. Each
 * device call verifies the device for the calling method, forwards to the channel, and on a
 * DeviceException reports it and returns null or nothing. FetchDeviceInfo must run before
 * DeviceInfo or ChannelInfo are read, and the PID tuner interface members forward to base-class
 * methods of the same name.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.ModularRackUI.Model
{
    public class ModularRackBrushlessMotorModel : GenericAdvancedMotorModel, IModularRackDevice, IIndexedPIDTunerContent, IPIDTunerContentBase, IResetStageToDefaultsHandler
    {
        readonly ModularRack _modularRack;
        readonly BrushlessMotorChannel _channel;

        public ModularRackBrushlessMotorModel(ModularRack modularRack, short channel)
        {
            _modularRack = modularRack;
            // The as cast gives null when the slot at this index holds a different channel type,
            // and then Channel and Device are null as well.
            _channel = _modularRack[channel] as BrushlessMotorChannel;
        }

        #region Implement IModularRackDevice

        public ModularRackDevices ModularRackDeviceType => ModularRackDevices.ModularRackBrushlessMotor;

        #endregion

        public ModularRack Rack => _modularRack;

        public BrushlessMotorChannel Channel => _channel;

        /// <summary>
        /// Device is the channel rather than the rack, so base-class motion calls reach this one
        /// slot, while Controller below supplies the rack for rack-level work.
        /// </summary>
        public override IGenericAdvancedMotor Device => _channel;

        public override IGenericCoreDeviceCLI Controller => _modularRack;

        #region Implement ThorlabsGenericDeviceBaseModel
        public override void FetchDeviceInfo()
        {
            // Only the rack info is passed to the serial number check; the channel info is stored
            // without a check.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.Rack) as RackDeviceInfo;

            ChannelInfo = GetDeviceInfo(DeviceInfoType.Channel) as ChannelDeviceInfo;

            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public RackDeviceInfo DeviceInfo { get; private set; }

        public ChannelDeviceInfo ChannelInfo { get; private set; }
        #endregion

        #region Axis definition
        /// <summary>
        /// Get the settings
        /// </summary>
        public StageAxisDefinition GetStageAxisDefinition()
        {
            try
            {
                // VerifyDevice is given the calling method's identity, so any failure it raises
                // can name the operation that was attempted.
                VerifyDevice(GetCurrentMethod());

                return Channel.GetStageDefinition();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }

            // Reached only after a DeviceException has been reported, so callers must handle a
            // null definition.
            return null;
        }
        #endregion

        #region Position loop parameters
        /// <summary>
        /// Gets the Position Loop Parameters
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PositionLoopParameters GetPosLoopParams(byte index)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                // The index is passed straight through to the channel, which chooses the parameter
                // set it reads.
                return Channel.GetPosLoopParams(index);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }
        }

        /// <summary>
        /// Sets the Position Loop Parameters
        /// </summary>
        /// <param name="positionLoopParameters"></param>
        public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                Channel.SetPosLoopParams(positionLoopParameters);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }
        #endregion

        #region IResetStageToDefaultsHandler Implementation
        public void ResetStageToDefaults()
        {
            try
            {
                // Once a reset has succeeded, further calls return at once without touching the
                // channel, because this class never clears the flag.
                if (ResetStageToDefaultsActive)
                {
                    return;
                }

                VerifyDevice(GetCurrentMethod());

                Channel.ResetStageToDefaults();

                // The flag is set only after the channel call returns without an exception, so a
                // failed reset leaves it false and a later call can retry.
                ResetStageToDefaultsActive = true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public bool ResetStageToDefaultsActive { get; private set; }
        #endregion

        #region IPIDTunerContentBase Implementation

        /// <summary>
        /// These explicit interface members forward to the base model's own members, so the PID
        /// tuner gets the same behaviour through its interface as other callers do.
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
        #endregion
    }
}
