/*
 * Shows a T-Cube TEC as one TEC channel at address 0x50, passing the actuator name of construction
 * channel 0 as its text.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class TCubeTECViewModel : GenericDeviceViewModel1
    {
        public TCubeTECViewModel(TCubeTEC device) : base(device)
        {
            SingleChannels = new GenericTECViewModel(device, 0x50, device.ConstructionDefinition.Channels[0].ActuatorName);
        }
    }
}
