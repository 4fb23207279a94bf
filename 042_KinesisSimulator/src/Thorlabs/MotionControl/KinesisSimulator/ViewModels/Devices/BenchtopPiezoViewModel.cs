/*
 * Adds piezo channel view models by concrete device type. BenchtopPiezo3 gets three channels at
 * 0x21 to 0x23, and BenchtopPrecisionPiezo102 gets two at 0x21 and 0x22. BenchtopPiezo1 and
 * BenchtopPrecisionPiezo001 each get one at 0x21. The checks are separate if statements, so a
 * device that matches none of these types gets no channels.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    public class BenchtopPiezoViewModel : GenericDeviceViewModelN
    {
        public BenchtopPiezoViewModel(BenchtopPiezo device) : base(device)
        {
            if (device is BenchtopPiezo3)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x22, "Channel 2"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x23, "Channel 3"));
            }
            if (device is BenchtopPiezo1)
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
            if (device is BenchtopPrecisionPiezo102)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x22, "Channel 2"));
            }
            if (device is BenchtopPrecisionPiezo001)
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
        }
    }
}
