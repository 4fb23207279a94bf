/*
 * Creates solenoid models, display view models and views for the device manager. Building a view
 * from a device goes through CreateViewModel and then the view-model overload. Both paths
 * therefore end in the same code, which sets the display type and creates the view. Each call that
 * starts from a device wraps the core device in a new model, so separate calls never share one.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.KCube.SolenoidUI.Model;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidUI.Views;

namespace Thorlabs.MotionControl.KCube.SolenoidUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            return new KCubeSolenoidModel(device.CoreDevice as KCubeSolenoid);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new KCubeSolenoidModel(device.CoreDevice as KCubeSolenoid), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The view model is built with viewType and then given it again by the overload. The
            // result is not null here, because CreateViewModel returns a DisplayViewModel.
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
            // Changes the display type of the passed view model in place before the view is built
            // on it.
            viewModel.DisplayType = viewType;
            return new KCubeSolenoidView(viewModel);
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
