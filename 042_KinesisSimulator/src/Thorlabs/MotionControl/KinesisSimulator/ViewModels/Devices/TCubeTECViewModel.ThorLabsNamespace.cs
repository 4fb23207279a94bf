/*
 * Wraps a TCubeTEC device in a single-channel view model whose GenericTECViewModel at address 0x50
 * is named after the first construction channel's actuator name.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeTECViewModel : GenericDeviceViewModel1
    {
        public TCubeTECViewModel(TCubeTEC device) : base(device)
        {
            SingleChannels = new GenericTECViewModel(device, 0x50, device.ConstructionDefinition.Channels[0].ActuatorName);
        }
    }
}
