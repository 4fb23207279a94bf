/*
 * Builds the vertical stage's model, view model and view for the device manager. Every view is a
 * VerticalStageView over a DisplayViewModel, and the large and small variants differ only in their
 * display type, Full or Small. A view can be built from a device, which creates a new model and
 * view model. It can also be built from an existing view model, which is reused after its display
 * type is changed.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.VerticalStageCLI;
using Thorlabs.MotionControl.VerticalStageUI.Model;
using Thorlabs.MotionControl.VerticalStageUI.ViewModels;
using Thorlabs.MotionControl.VerticalStageUI.Views;

namespace Thorlabs.MotionControl.VerticalStageUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the model, view model and view for a vertical stage; one view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast gives a null stage when the core device is not a VerticalStage, but the
            // model is still built.
            return new VerticalStageModel(device.CoreDevice as VerticalStage);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            // Each call creates its own model, so this view model never shares the instance that
            // CreateModel returns.
            return new DisplayViewModel(new VerticalStageModel(device.CoreDevice as VerticalStage), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new VerticalStageView((DisplayViewModel)CreateViewModel(viewType, device));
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
            // The given view model is changed in place rather than copied, so its caller sees the
            // new display type as well.
            viewModel.DisplayType = viewType;
            return new VerticalStageView(viewModel);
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
