/*
 * Builds the strain gauge's model, view model and views in one of two ways. From a GenericDevice,
 * each call wraps its core device in a new model. From an existing view model, that view model is
 * reused and switched to the requested display type. Any display type other than Full gives the
 * small view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Model;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Views;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Factory the device manager uses to build the strain gauge's model, view model and views.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // device.CoreDevice is cast with as, so a core device of another type gives a model
            // around null.
            return new KCubeStrainGaugeModel(device.CoreDevice as KCubeStrainGauge);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new KCubeStrainGaugeModel(device.CoreDevice as KCubeStrainGauge), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Full gives the large view; every other value, not only Small, gives the small one. A
            // device must be passed here even though the parameter is optional, because both
            // builders read its CoreDevice.
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(device) : CreateLargeView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            // Unlike KCubeStrainGaugeUI.CreateLargeView, this path does not call Initialize with a
            // startup settings mode on the new view model.
            return new KCubeStrainGaugeView(new DisplayViewModel(new KCubeStrainGaugeModel(device.CoreDevice as KCubeStrainGauge), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new KCubeStrainGaugeSmallView(new DisplayViewModel(new KCubeStrainGaugeModel(device.CoreDevice as KCubeStrainGauge), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType != DisplayTypeEnum.Full ? CreateSmallView(deviceViewModel) : CreateLargeView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // Only a DisplayViewModel can back these views. Any other view model, or null, yields
            // null rather than an exception.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // The caller's view model is reused, so its display type is switched before the view
            // is built around it.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new KCubeStrainGaugeView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new KCubeStrainGaugeSmallView(viewModel);
        }
    }
}
