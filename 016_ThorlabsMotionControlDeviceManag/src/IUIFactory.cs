/*
 * Builds the model, the view model and the user controls for a generic device. Each view can be
 * made either from the raw device or from an existing view model. CreateView picks the size from a
 * DisplayTypeEnum value, while CreateLargeView and CreateSmallView name the size directly.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public interface IUIFactory
    {
        GenericDeviceModel CreateModel(GenericDeviceHolder.GenericDevice device);
        IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device);
        DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device);
        DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device);
        DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device);
        DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel);
        DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel);
        DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel);
    }
}
