/*
 * Maps a generic device to its stepper model, view model and view by matching on types.
 * CreateModel switches on the class of CoreDevice, and CreateViewModel switches on the resulting
 * model, so a LabJack device ends in a LabJackViewModel. Every view path ends in an
 * IntegratedStepperView, whose size comes only from the view model's DisplayType. The Large and
 * Small methods fix the display type and delegate to the two CreateView overloads.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Views;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the model, view model and view for an integrated stepper: a cage rotator, a lab jack or
    /// a long travel stage, by the device's class. One view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            switch (device.CoreDevice)
            {
                case CageRotator cageRotator:
                    return new CageRotatorModel(cageRotator);
                case LabJack labJack:
                    return new LabJackModel(labJack);
                default:
                    // Any device that is neither a cage rotator nor a lab jack lands here; if it
                    // is not a LongTravelStage either, the as cast gives the model a null device.
                    return new LongTravelStageModel(device.CoreDevice as LongTravelStage);
            }
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            var model = (IntegratedStepperModel)CreateModel(device);
            // The view model type follows the model type, which in turn follows the device's
            // class.
            switch (model)
            {
                case CageRotatorModel _:
                    return new CageRotatorViewModel(model, viewType);
                case LabJackModel _:
                    return new LabJackViewModel(model, viewType);
                default:
                    return new LongTravelStageViewModel(model, viewType);
            }
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // This factory does not initialize the view model built here, which is why
            // IntegratedStepperMotorsUI.CreateView builds the view model first, initializes it,
            // and then uses the view model overload.
            return new IntegratedStepperView((DisplayViewModel)CreateViewModel(viewType, device));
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
            // The same view model object is kept, so a size switch changes only its display type.
            viewModel.DisplayType = viewType;
            return new IntegratedStepperView(viewModel);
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
