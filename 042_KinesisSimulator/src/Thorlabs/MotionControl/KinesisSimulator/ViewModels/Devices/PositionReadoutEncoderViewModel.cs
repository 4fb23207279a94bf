/*
 * Shows the position readout encoder as one encoder channel view model at address 0x21, with empty
 * strings for both text arguments.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class PositionReadoutEncoderViewModel : GenericDeviceViewModel1
    {
        public PositionReadoutEncoderViewModel(PositionReadoutEncoder device) : base(device)
        {
            SingleChannels = new GenericPositionEncoderViewModel(device, 0x21, "", "");
        }
    }
}
