/*
 * Implements the device manager's IUIFactory so that a generic device entry can be turned into a
 * TDI engine model, view model and view. The GenericDevice overloads build a fresh TDIEngineModel
 * and DisplayViewModel on every call, taking the channel from the device. Unlike the TDIEngineUI
 * helpers, they never call Initialize. The IDeviceViewModel overloads reuse an existing view model
 * and switch its DisplayType to match the requested view.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TDIEngineUI.Model;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels;
using Thorlabs.MotionControl.TDIEngineUI.Views;

namespace Thorlabs.MotionControl.TDIEngineUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as cast yields null when CoreDevice is not a TDIEngine, and that null is what
            // the model receives.
            return new TDIEngineModel(device.CoreDevice as TDIEngineCLI.TDIEngine, device.Channel);
        }

        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            return new DisplayViewModel(new TDIEngineModel(device.CoreDevice as TDIEngineCLI.TDIEngine, device.Channel), viewType,
                device.Channel);
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any display type other than Full falls through to the small view.
            if (viewType == DisplayTypeEnum.Full)
            {
                return CreateLargeView(device);
            }

            return CreateSmallView(device);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            return new TDIEngineView(new DisplayViewModel(new TDIEngineModel(device.CoreDevice as TDIEngineCLI.TDIEngine, device.Channel), DisplayTypeEnum.Full,
                device.Channel));
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new TDIEngineSmallView(new DisplayViewModel(new TDIEngineModel(device.CoreDevice as TDIEngineCLI.TDIEngine, device.Channel),
                DisplayTypeEnum.Small, device.Channel));
        }

        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            if (viewType == DisplayTypeEnum.Full)
            {
                return CreateLargeView(deviceViewModel);
            }

            return CreateSmallView(deviceViewModel);
        }

        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            var displayViewModel = deviceViewModel as DisplayViewModel;

            // A view model of any other type produces a null view rather than an exception.
            if (displayViewModel == null)
            {
                return null;
            }

            // DisplayType is changed on the caller's instance. If one view model is passed to both
            // large and small creation, it keeps whichever type was set last.
            displayViewModel.DisplayType = DisplayTypeEnum.Full;
            return new TDIEngineView(displayViewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            var displayViewModel = deviceViewModel as DisplayViewModel;
            if (displayViewModel == null)
            {
                return null;
            }

            displayViewModel.DisplayType = DisplayTypeEnum.Small;
            return new TDIEngineSmallView(displayViewModel);
        }
    }

}
