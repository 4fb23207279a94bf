/*
 * Adapts one stepper-motor channel of a modular rack to the generic advanced-motor UI model. The
 * constructor looks up the channel in the rack by index and keeps both objects. Device exposes the
 * channel and Controller exposes the rack, so base-class code drives motion on the channel and
 * rack-wide calls on the rack. FetchDeviceInfo fills DeviceInfo and ChannelInfo and then checks
 * the serial number, so both properties stay null until it has run.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.ModularRackUI.Model
{
    public class ModularRackStepperMotorModel : GenericAdvancedMotorModel, IModularRackDevice
    {
        #region Fields

        private readonly ModularRack _modularRack;
        private readonly ModularRackCLI.StepperMotor.StepperMotorChannel _channel;

        #endregion

        #region Constructor

        public ModularRackStepperMotorModel(ModularRack modularRack, short channel)
        {
            _modularRack = modularRack;
            // The as cast leaves _channel null when the rack entry at this index is not a
            // StepperMotorChannel; Channel and Device then also return null.
            _channel = _modularRack[channel] as ModularRackCLI.StepperMotor.StepperMotorChannel;
        }

        #endregion

        #region IModularRackDevice Overrides

        public ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices ModularRackDeviceType
        {
            get { return ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices.ModularRackStepperMotor; }
        }

        public ModularRack Rack
        {
            get { return _modularRack; }
        }

        public ModularRackCLI.StepperMotor.StepperMotorChannel Channel
        {
            get { return _channel; }
        }

        #endregion

        #region Overrides 

        public override IGenericAdvancedMotor Device
        {
            // Returning the channel rather than the rack means the base model's motor commands act
            // on this one channel only.
            get { return _channel; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _modularRack; }
        }

        public override void FetchDeviceInfo()
        {
            // Each as cast yields null if GetDeviceInfo returns some other info type.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.Rack) as RackDeviceInfo;
            ChannelInfo = GetDeviceInfo(DeviceInfoType.Channel) as ChannelDeviceInfo;
            // Verification runs after both assignments, so it checks the rack info fetched just
            // above.
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        #endregion

        #region DeviceInfo Properties

        /// <summary>
        /// The Device Info of the controller.
        /// </summary>
        public RackDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Gets the channel device information.
        /// </summary>
        /// <value>The channel device information.</value>
        public ChannelDeviceInfo ChannelInfo { get; private set; }

        #endregion
    }
}
