/*
 * Implements IUIFactory for the inertial motor so the device manager can build a model, view model
 * or view from a GenericDevice. Each device-based method wraps device.CoreDevice, cast to
 * TCubeInertialMotor, in a new TCubeInertialMotorModel. CreateView passes the resulting view model
 * to the view-model overload, which sets its DisplayType and wraps it in a TCubeInertialMotorView.
 * The large and small methods only fix the display type to Full or Small. Nothing here calls
 * Initialize on the view model, unlike the static builders in TCubeInertialMotorUI.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Model;
using Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Views;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // A CoreDevice of any other type becomes null through the as cast and is passed to the
            // model as null.
            return new TCubeInertialMotorModel(device.CoreDevice as TCubeInertialMotor);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new TCubeInertialMotorModel(device.CoreDevice as TCubeInertialMotor), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            return CreateView(viewType, CreateViewModel(viewType, device));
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
            // The given view model itself takes the new display type; no second view model is
            // created.
            viewModel.DisplayType = viewType;
            return new TCubeInertialMotorView(viewModel);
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
