using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.ModularRackCLI.Rack;

namespace Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor
{
    /// <summary>
    /// A rack bay channel driving a brushless motor module: the benchtop brushless motor channel
    /// (046), in a bay; it reports its module kind as ModularRackBrushlessMotor.
    /// </summary>
    public class BrushlessMotorChannel : Benchtop.BrushlessMotorCLI.BrushlessMotorChannel, IRackableDeviceCLI, IModularRackDevice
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
    }
}
