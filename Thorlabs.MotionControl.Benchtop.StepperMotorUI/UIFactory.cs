/*
 * Implements IUIFactory for benchtop stepper channels. From a GenericDevice it casts the core
 * device to BenchtopStepperMotor and takes the device's channel, builds a
 * BenchtopStepperMotorModel from them, wraps it in a DisplayViewModel and hands that to a
 * BenchtopStepperMotorView. The Large and Small methods only choose DisplayTypeEnum.Full or Small.
 * The overloads taking an IDeviceViewModel build no model and reuse the given view model. Unlike
 * the static CreateView in BenchtopStepperMotorUI, none of these paths calls Initialize on the
 * view model.
 */
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the channel model, view model and view for one channel of a benchtop stepper; one
    /// view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // A core device of another type becomes null through the as cast, and the model's
            // constructor then fails when it calls GetChannel on it.
            return new BenchtopStepperMotorModel(device.CoreDevice as BenchtopStepperMotor, device.Channel);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            // A new model is built here as well, so this view model does not share the instance
            // that CreateModel returns.
            return new DisplayViewModel(new BenchtopStepperMotorModel(device.CoreDevice as BenchtopStepperMotor, device.Channel), viewType, device.Channel);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The cast holds because CreateViewModel above always returns a DisplayViewModel.
            return new BenchtopStepperMotorView((DisplayViewModel)CreateViewModel(viewType, device));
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
            // A view model of any other type gives null rather than a view.
            if (viewModel == null)
            {
                return null;
            }
            // The display type is set on the caller's instance itself, so state already loaded in
            // that view model carries over to the new view.
            viewModel.DisplayType = viewType;
            return new BenchtopStepperMotorView(viewModel);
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
