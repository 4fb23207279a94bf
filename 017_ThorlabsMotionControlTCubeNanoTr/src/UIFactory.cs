/*
 * Builds NanoTrak panels for the device manager in two ways. From a GenericDevice, it casts
 * CoreDevice to TCubeNanoTrak and wraps it in a fresh TCubeNanoTrakModel and DisplayViewModel that
 * are not initialized here. From an existing IDeviceViewModel, it reuses the view model, switches
 * its DisplayType and wraps it in the large or small view. Full selects the large view, and any
 * other display type selects the small one.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;
using Thorlabs.MotionControl.TCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.NanoTrakUI.Views;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI
{
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDeviceHolder.GenericDevice device)
        {
            // If CoreDevice is not a TCubeNanoTrak, the as cast yields null and the model stores a
            // null device; every GenericDevice overload below uses the same cast.
            return new TCubeNanoTrakModel(device.CoreDevice as TCubeNanoTrak);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            return new DisplayViewModel(new TCubeNanoTrakModel(device.CoreDevice as TCubeNanoTrak), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            // Only DisplayTypeEnum.Full gives the large view; every other value gives the small
            // one.
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(device) : CreateSmallView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device)
        {
            return new TCubeNanoTrakView(new DisplayViewModel(new TCubeNanoTrakModel(device.CoreDevice as TCubeNanoTrak), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device)
        {
            return new TCubeNanoTrakSmallView(new DisplayViewModel(new TCubeNanoTrakModel(device.CoreDevice as TCubeNanoTrak), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(deviceViewModel) : CreateSmallView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // A view model of any other type yields null instead of a view.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // The same view model object is reused, so switching size keeps its state and changes
            // only DisplayType.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new TCubeNanoTrakView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new TCubeNanoTrakSmallView(viewModel);
        }
    }
}
