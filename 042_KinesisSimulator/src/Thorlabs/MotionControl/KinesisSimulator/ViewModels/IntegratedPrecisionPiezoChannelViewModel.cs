/*
 * Adds no behaviour of its own to the piezo channel view model. The constructor passes the device,
 * bay address and channel name straight to the base class.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class IntegratedPrecisionPiezoChannelViewModel : GenericPiezoViewModel
    {
        public IntegratedPrecisionPiezoChannelViewModel(GenericPiezoDevice device, byte bayAddress, string channelName)
            : base(device, bayAddress, channelName)
        {
        }
    }
}
