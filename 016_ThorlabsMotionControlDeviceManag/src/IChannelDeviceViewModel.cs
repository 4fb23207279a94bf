/*
 * A device view model that also exposes channel and rack device information.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IChannelDeviceViewModel : IDeviceViewModel
    {
        ChannelDeviceInfo ChannelInfo { get; }
        RackDeviceInfo RackInfo { get; }
    }
}
