/*
 * Creates the UI objects for a brushless K-Cube, either from a device holder entry or from an
 * existing view model. Each call that starts from a device wraps its core device in a new model,
 * so CreateModel and CreateViewModel never share a model instance. A view built from a device gets
 * a new view model each time. A view built from a view model reuses it and only changes its
 * display type.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.Views;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the model, view model and view for a brushless K-Cube; one view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            return new KCubeBrushlessMotorModel(device.CoreDevice as KCubeBrushlessMotor);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new KCubeBrushlessMotorModel(device.CoreDevice as KCubeBrushlessMotor), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The direct cast holds because CreateViewModel here always returns a
            // DisplayViewModel.
            return new KCubeBrushlessMotorView((DisplayViewModel)CreateViewModel(viewType, device));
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
            // The display type is written before the view is built, so the new view starts with
            // it.
            viewModel.DisplayType = viewType;
            return new KCubeBrushlessMotorView(viewModel);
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
