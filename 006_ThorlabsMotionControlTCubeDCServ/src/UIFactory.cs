/*
 * Implements the device manager's UI factory for DC servo devices, turning a generic device or an
 * existing view model into a model, view model or view. The device-based paths cast the core
 * device with 'as', so a device that is not a TCubeDCServo yields a model holding null. Those
 * paths also build a fresh view model without calling Initialize. The view-model paths reuse the
 * given DisplayViewModel and change its DisplayType, returning null for any other view model type.
 * In both CreateView overloads, every display type other than Full selects the small view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.TCube.DCServoUI.Model;
using Thorlabs.MotionControl.TCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.TCube.DCServoUI.Views;

namespace Thorlabs.MotionControl.TCube.DCServoUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            return new TCubeDCServoModel(device.CoreDevice as TCubeDCServo);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new TCubeDCServoModel(device.CoreDevice as TCubeDCServo), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device=null)
        {
            // For example, DisplayTypeEnum.Small, or any other value that is not Full, routes to
            // CreateSmallView.
            if (viewType != DisplayTypeEnum.Full)
            {
                return CreateSmallView(device);
            }

            return CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            return new TCubeDCServoView(new DisplayViewModel(new TCubeDCServoModel(device.CoreDevice as TCubeDCServo), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new TCubeDCServoSmallView(new DisplayViewModel(new TCubeDCServoModel(device.CoreDevice as TCubeDCServo), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            if (viewType != DisplayTypeEnum.Full)
            {
                return CreateSmallView(deviceViewModel);
            }

            return CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel))
            {
                return null;
            }

            
            var viewModel = deviceViewModel as DisplayViewModel;
            // This changes the caller's view model in place, so anyone else holding it sees the
            // new display type.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new TCubeDCServoView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel))
            {
                return null;
            }

            var viewModel = deviceViewModel as DisplayViewModel;
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new TCubeDCServoSmallView(viewModel);
        }

    }
}
