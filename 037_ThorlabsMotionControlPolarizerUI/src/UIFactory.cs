/*
 * Creates polarizer UI parts for the device manager from a generic device holder. The device-based
 * methods wrap the holder's core device in a new PolarizerModel on each call. The cast uses as, so
 * a core device that is not a Polarizer gives the model a null device. The size-specific methods
 * only pick Full or Small and forward to one of the two CreateView overloads.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.PolarizerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerUI.Views;

namespace Thorlabs.MotionControl.PolarizerUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Builds the model, view model and view for a polarization controller; one view serves both sizes.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            return new PolarizerModel(device.CoreDevice as Polarizer);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new PolarizerModel(device.CoreDevice as Polarizer), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device)
        {
            // The cast always holds, since CreateViewModel above returns a DisplayViewModel.
            return new PolarizerView((DisplayViewModel)CreateViewModel(viewType, device));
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
            // A view model of any other type gives null, not an exception.
            var viewModel = deviceViewModel as DisplayViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // The existing view model is changed in place rather than copied, so its state carries
            // over to the new view of the other size.
            viewModel.DisplayType = viewType;
            return new PolarizerView(viewModel);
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
