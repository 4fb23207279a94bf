/*
 * Builds the K-Cube piezo model, view model and views that the device manager asks for. Views made
 * from a GenericDevice get a new model and view model on each call, and these view models are not
 * initialized here. Views made from an existing view model reuse it and set its display type to
 * match the view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.PiezoCLI;
using Thorlabs.MotionControl.KCube.PiezoUI.Model;
using Thorlabs.MotionControl.KCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.KCube.PiezoUI.Views;

namespace Thorlabs.MotionControl.KCube.PiezoUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Factory the device manager uses to build the device's model, view model and views.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast yields null for a core device that is not a KCubePiezo, and the model is
            // still built around that null.
            return new KCubePiezoModel(device.CoreDevice as KCubePiezo);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new KCubePiezoModel(device.CoreDevice as KCubePiezo), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any display type other than Full, Small included, builds the small view.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(device) : CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            return new KCubePiezoView(new DisplayViewModel(new KCubePiezoModel(device.CoreDevice as KCubePiezo), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new KCubePiezoSmallView(new DisplayViewModel(new KCubePiezoModel(device.CoreDevice as KCubePiezo), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(deviceViewModel) : CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // A view model of any other type gives null rather than an exception.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // The display type is changed on the shared view model, so it follows whichever view
            // was built from it last.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new KCubePiezoView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new KCubePiezoSmallView(viewModel);
        }
    }
}
