/*
 * Lets the device manager build filter flipper models, view models and views, starting from either
 * a generic device holder or an existing view model. Holder-based calls wrap the holder's core
 * device in a fresh model on each call. View-model-based calls instead switch the given view
 * model's display type and wrap it in a new view. The size-specific methods only pass the matching
 * display type to the general ones.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.FilterFlipperUI.Model;
using Thorlabs.MotionControl.FilterFlipperUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperUI.Views;

namespace Thorlabs.MotionControl.FilterFlipperUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the model, view model and view for a filter flipper; one view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast yields a model around null when the core device is not a FilterFlipper.
            return new FilterFlipperModel(device.CoreDevice as FilterFlipper);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new FilterFlipperModel(device.CoreDevice as FilterFlipper), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The cast holds because CreateViewModel here always returns a DisplayViewModel.
            return new FilterFlipperView((DisplayViewModel)CreateViewModel(viewType, device));
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            return CreateView(DisplayTypeEnum.Full, device);
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return CreateView(DisplayTypeEnum.Small, device);
        }

        /// <summary>
        /// Reuses the given view model with the new display type; null for another view model type.
        /// </summary>
        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            var viewModel = deviceViewModel as DisplayViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // The caller's view model is changed in place rather than copied.
            viewModel.DisplayType = viewType;
            return new FilterFlipperView(viewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            return CreateView(DisplayTypeEnum.Full, deviceViewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            return CreateView(DisplayTypeEnum.Small, deviceViewModel);
        }
    }
}
