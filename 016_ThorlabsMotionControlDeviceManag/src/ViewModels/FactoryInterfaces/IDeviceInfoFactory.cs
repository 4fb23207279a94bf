/*
 * Shows device information in four layouts chosen by overload: a single device, a controller with
 * one channel, a controller with several channels using multi-device data, and a controller alone.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces
{
    public interface IDeviceInfoFactory
    {
        // Single Device
        void ShowDeviceInfo(SingleDeviceInfo deviceInfo, DeviceInfoViewModel.DeviceInfoData data);

        // Controller and Channel
        void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, ChannelDeviceInfo channelDeviceInfo, DeviceInfoViewModel.DeviceInfoData data);

        // Multiple
        void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, System.Collections.Generic.List<ChannelDeviceInfo> channelDeviceInfo, DeviceInfoViewModel.MultiDeviceInfoData data);

        // Controller Only
        void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, DeviceInfoViewModel.DeviceInfoData data);
    }
}
