/*
 * Factory the device manager calls to make the T-Cube piezo model, view model and panels. Some
 * overloads wrap a GenericDevice in a new TCubePiezoModel and DisplayViewModel. The others reuse a
 * DisplayViewModel already made and only change its display type.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.PiezoCLI;
using Thorlabs.MotionControl.TCube.PiezoUI.Model;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.TCube.PiezoUI.Views;

namespace Thorlabs.MotionControl.TCube.PiezoUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Factory the device manager uses to build the device's model, view model and views.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // CoreDevice is cast with as, so a device that is not a TCubePiezo yields a model
            // wrapping null.
            return new TCubePiezoModel(device.CoreDevice as TCubePiezo);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new TCubePiezoModel(device.CoreDevice as TCubePiezo), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any display type other than Full gives the small view.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(device) : CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            // Unlike TCubePiezoUI.CreateLargeView, this view model is not initialised here before
            // the view is built.
            return new TCubePiezoView(new DisplayViewModel(new TCubePiezoModel(device.CoreDevice as TCubePiezo), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new TCubePiezoSmallView(new DisplayViewModel(new TCubePiezoModel(device.CoreDevice as TCubePiezo), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            // The same Full-or-small rule as above, applied to an existing view model.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(deviceViewModel) : CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // Anything other than a DisplayViewModel, null included, yields no view.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // The shared view model is switched in place, so its display type follows the latest
            // view built on it.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new TCubePiezoView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new TCubePiezoSmallView(viewModel);
        }
    }
}
