/*
 * Builds models, view models and views for a generic device whose core device is a
 * TCubeLaserDiode. Every path that starts from a GenericDevice makes a new model and a new
 * DisplayViewModel. Every view is built by the overload that takes a view model, and that overload
 * sets the display type. Unlike TCubeLaserDiodeUI, this factory does not initialize the view
 * models it creates.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Views;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast yields null for any other core device, and the model then wraps null.
            return new TCubeLaserDiodeModel(device.CoreDevice as TCubeLaserDiode);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new TCubeLaserDiodeModel(device.CoreDevice as TCubeLaserDiode), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The view model made here is always a DisplayViewModel, so this path does not get
            // null back.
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
            // The display type is set on the passed view model itself, so anything else holding
            // that view model sees the new type too.
            viewModel.DisplayType = viewType;
            return new TCubeLaserDiodeView(viewModel);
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
