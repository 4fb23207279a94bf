/*
 * Builds the K-Cube NanoTrak's views for the device manager. Full and small views are separate
 * classes, so each path chooses its class instead of passing the display type through. The device
 * overloads each build their own new model and view model and skip CreateViewModel. The view-model
 * overloads reuse the caller's DisplayViewModel and set its DisplayType first. Any display type
 * other than Full gets the small view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Views;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Factory the device manager uses to build the K-Cube NanoTrak's model, view model and views.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast yields null for a core device of another type, so the model may wrap
            // null.
            return new KCubeNanoTrakModel(device.CoreDevice as KCubeNanoTrak);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new KCubeNanoTrakModel(device.CoreDevice as KCubeNanoTrak), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any value other than Full, not only Small, selects the small view.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(device) : CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            // This view model is built here directly, not through CreateViewModel, and Initialize
            // is not called on it.
            return new KCubeNanoTrakView(new DisplayViewModel(new KCubeNanoTrakModel(device.CoreDevice as KCubeNanoTrak), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new KCubeNanoTrakSmallView(new DisplayViewModel(new KCubeNanoTrakModel(device.CoreDevice as KCubeNanoTrak), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            // The same rule as the device overload applies: anything but Full goes to the small
            // view.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(deviceViewModel) : CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            var viewModel = deviceViewModel as DisplayViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // The display type is changed on the caller's view model before the full view is built
            // over it.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new KCubeNanoTrakView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            var viewModel = deviceViewModel as DisplayViewModel;
            if (viewModel == null)
            {
                return null;
            }
            // The view model is switched to Small so that it matches KCubeNanoTrakSmallView.
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new KCubeNanoTrakSmallView(viewModel);
        }
    }
}
