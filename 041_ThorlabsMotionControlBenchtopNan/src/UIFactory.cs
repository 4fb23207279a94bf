/*
 * Turns a generic device from the device manager into the BenchtopNanoTrak's model, its view model
 * and one of two views. BenchtopNanoTrakView serves the full display and BenchtopNanoTrakSmallView
 * the small one. The GenericDevice overloads build a new model and view model on each call. The
 * IDeviceViewModel overloads reuse an existing DisplayViewModel and set its DisplayType before
 * building the view.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Model;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI
{
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDeviceHolder.GenericDevice device)
        {
            // If CoreDevice is not a BenchtopNanoTrak, the as cast passes null to the model.
            return new BenchtopNanoTrakModel(device.CoreDevice as BenchtopNanoTrak);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            return new DisplayViewModel(new BenchtopNanoTrakModel(device.CoreDevice as BenchtopNanoTrak), viewType);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            // Only Full selects the large view; every other display type falls through to the
            // small one.
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(device) : CreateSmallView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device)
        {
            return new BenchtopNanoTrakView(new DisplayViewModel(new BenchtopNanoTrakModel(device.CoreDevice as BenchtopNanoTrak), DisplayTypeEnum.Full));
        }

        public DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device)
        {
            return new BenchtopNanoTrakSmallView(new DisplayViewModel(new BenchtopNanoTrakModel(device.CoreDevice as BenchtopNanoTrak), DisplayTypeEnum.Small));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType == DisplayTypeEnum.Full ? CreateLargeView(deviceViewModel) : CreateSmallView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // A view model of any other type gets null rather than an exception.
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            // Set before the view is built, so the shared view model reports Full from then on.
            viewModel.DisplayType = DisplayTypeEnum.Full;
            return new BenchtopNanoTrakView(viewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            if (!(deviceViewModel is DisplayViewModel viewModel))
            {
                return null;
            }
            viewModel.DisplayType = DisplayTypeEnum.Small;
            return new BenchtopNanoTrakSmallView(viewModel);
        }
    }
}
