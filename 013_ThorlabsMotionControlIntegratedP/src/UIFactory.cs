/*
 * Builds the integrated precision piezo model, view model and views for the device manager, with
 * separate full and small view classes. The GenericDevice overloads create a new model and
 * DisplayViewModel on each call. The IDeviceViewModel overloads reuse the given view model, set
 * its DisplayType in place, and return null for any other view model type. Both CreateView
 * overloads route every display type other than Full to the small view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Model;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Factory the device manager uses to build the device's model, view model and views.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as-cast gives a null device when CoreDevice is not an IntegratedPrecisionPiezo.
            return new IntegratedPrecisionPiezoModel(device.CoreDevice as IntegratedPrecisionPiezo);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new IntegratedPrecisionPiezoModel(device.CoreDevice as IntegratedPrecisionPiezo), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any display type other than Full, not only Small, yields the small view.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(device) : CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            // Builds its own model and view model inline rather than going through
            // CreateViewModel.
            return new IntegratedPrecisionPiezoView(new DisplayViewModel(new IntegratedPrecisionPiezoModel(device.CoreDevice as IntegratedPrecisionPiezo), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new IntegratedPrecisionPiezoSmallView(new DisplayViewModel(new IntegratedPrecisionPiezoModel(device.CoreDevice as IntegratedPrecisionPiezo), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(deviceViewModel) : CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // The pattern match both checks the type and binds viewModel; a view model of another
            // type gives null instead of a view.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // Sets the display type on the caller's instance, so it stays Full after this returns.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new IntegratedPrecisionPiezoView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // Changes the caller's instance, so it remains Small afterwards.
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new IntegratedPrecisionPiezoSmallView(viewModel);
        }
    }
}
