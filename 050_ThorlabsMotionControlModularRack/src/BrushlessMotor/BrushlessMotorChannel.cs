using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.ModularRackCLI.NoStd;
using Thorlabs.MotionControl.ModularRackCLI.Rack;

namespace Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor
{
    /// <summary>
    /// A rack bay channel driving a brushless motor module: 046's brushless channel with indexed
    /// position loops and a position trigger, in a bay; it reports its module kind as
    /// ModularRackBrushlessMotor.
    /// </summary>
    public class BrushlessMotorChannel : Benchtop.BrushlessMotorCLI.Brushless30XMotorChannel, IRackableDeviceCLI, IModularRackDevice
    {
        public BrushlessMotorChannel(Int16 bay, Int16 channel)
            : base(bay, channel)
        {
        }

        public virtual ChannelDefinitions.ModularRackDevices ModularRackDeviceType
        {
            get { return ChannelDefinitions.ModularRackDevices.ModularRackBrushlessMotor; }
        }

        /// <summary>
        /// The rack connects its channels through this; it opens the motor as Connect does.
        /// </summary>
        void IRackableDeviceCLI.ConnectDevice(string serialNo)
        {
            Connect(serialNo);
        }

        public virtual void DisconnectDevice()
        {
            Disconnect(true);
        }

        public virtual void Reset()
        {
        }

        public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new ModularBrushlessMotorConfiguration(serialNo);
        }
    }

    /// <summary>
    /// The configuration of a modular rack brushless motor channel.
    /// </summary>
    public class ModularBrushlessMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
    {
        public ModularBrushlessMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            PrivateInternal.Motor.BrushlessMotorSettingsCollection.RegisterDeviceSettingsFactory((uint)MC.CmdCategory_BrushlessMotor);
        }
    }
}
