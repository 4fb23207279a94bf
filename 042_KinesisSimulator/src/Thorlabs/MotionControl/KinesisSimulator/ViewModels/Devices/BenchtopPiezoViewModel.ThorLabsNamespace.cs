/*
 * Builds the benchtop piezo view model, adding piezo channels according to the device's concrete
 * type: three for BenchtopPiezo3, two for BenchtopPrecisionPiezo102, and one each for
 * BenchtopPiezo1 and BenchtopPrecisionPiezo001.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices
{
    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    public class BenchtopPiezoViewModel : GenericDeviceViewModelN
    {
        public BenchtopPiezoViewModel(BenchtopPiezo device) : base(device)
        {
            // The type tests are separate ifs, so every test the device passes adds its channels,
            // and a device matching none of them gets no channels at all.
            if (device is BenchtopPiezo3)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x22, "Channel 2"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x23, "Channel 3"));
            }

            if (device is BenchtopPiezo1)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
            }

            if (device is BenchtopPrecisionPiezo102)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x22, "Channel 2"));
            }

            if (device is BenchtopPrecisionPiezo001)
            {
                MultiChannels.Add(new GenericPiezoViewModel(device, 0x21, "Channel 1"));
            }
        }
    }
}
