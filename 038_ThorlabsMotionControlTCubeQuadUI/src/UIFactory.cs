/*
 * Builds the quad device's model, view model and views for the device manager. Every overload that
 * takes a GenericDevice wraps its core device, cast to TCubeQuad, in a new TCubeQuadModel and
 * DisplayViewModel. The overloads that take an existing view model reuse it and set its
 * DisplayType to the view requested. They return null when it is not a DisplayViewModel.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadUI.Views;

namespace Thorlabs.MotionControl.TCube.QuadUI
{
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDeviceHolder.GenericDevice device)
        {
            // The as cast gives null when the core device is not a TCubeQuad, and that null is
            // what the model receives.
            return new TCubeQuadModel(device.CoreDevice as TCubeQuad);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            return new DisplayViewModel(new TCubeQuadModel(device.CoreDevice as TCubeQuad), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            // Only Full selects the large view; every other DisplayTypeEnum value gets the small
            // one.
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(device) : CreateSmallView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device)
        {
            // Each call builds a fresh model and view model, so views made this way share no state
            // with a view model returned by CreateViewModel.
            return new TCubeQuadView(new DisplayViewModel(new TCubeQuadModel(device.CoreDevice as TCubeQuad), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device)
        {
            return new TCubeQuadSmallView(new DisplayViewModel(new TCubeQuadModel(device.CoreDevice as TCubeQuad), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(deviceViewModel) : CreateSmallView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // DisplayType is set before the view is built, so a view model moved between the large
            // and small views reports the display it now serves.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new TCubeQuadView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new TCubeQuadSmallView(viewModel);
        }
    }
}
