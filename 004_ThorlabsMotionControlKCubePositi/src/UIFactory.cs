/*
 * Implements the device manager's UI factory for the position aligner, with separate view classes
 * for the full and small sizes. Device-holder overloads build a new model and view model on each
 * call around the holder's core device. The view-model overloads reuse the passed view model and
 * set its display type. They return null when it is not this module's DisplayViewModel. The two
 * CreateView methods only dispatch on the display type.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Views;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI
{
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDeviceHolder.GenericDevice device)
        {
            // The as cast yields a model around null when the core device is not a
            // KCubePositionAligner.
            return new KCubePositionAlignerModel(device.CoreDevice as KCubePositionAligner);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            return new DisplayViewModel(new KCubePositionAlignerModel(device.CoreDevice as KCubePositionAligner), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            // Any display type other than Full, not only Small, gets the small view.
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(device) : CreateSmallView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device)
        {
            // No Initialize call is made here; the view model reaches the view as constructed.
            return new KCubePositionAlignerView(new DisplayViewModel(new KCubePositionAlignerModel(device.CoreDevice as KCubePositionAligner), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device)
        {
            return new KCubePositionAlignerSmallView(new DisplayViewModel(new KCubePositionAlignerModel(device.CoreDevice as KCubePositionAligner), DisplayTypeEnum.Small));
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
            // The caller's view model is changed in place before the view is built.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new KCubePositionAlignerView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new KCubePositionAlignerSmallView(viewModel);
        }
    }
}
