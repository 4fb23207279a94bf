namespace Thorlabs.MotionControl.KCube.LaserDiodeUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Views;

    /// <summary>
    /// Factory used to create a UI.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        /// <summary>
        /// Creates the model.
        /// </summary>
        /// <param name="device">Instance of a device object, only valid once device has been requested.</param>
        /// <returns>Model used with this device</returns>
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // Create device specific Model
            return new KCubeLaserDiodeModel(device.CoreDevice as KCubeLaserDiode);
        }

        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <param name="viewType">Defines the type of display returned.</param>
        /// <param name="device">Instance of a device object, only valid once device has been requested.</param>
        /// <returns>View Model used with this device</returns>
        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {
            // Each call wraps the core device in a new model, so view models made from the same
            // device share no jog or joystick state. A core device that is not a KCubeLaserDiode
            // gives the model a null device.
            return new DisplayViewModel(new KCubeLaserDiodeModel(device.CoreDevice as KCubeLaserDiode), viewType);
        }

        /// <summary>
        /// Creates a view.
        /// </summary>
        /// <param name="viewType">Defines the type of display returned.</param>
        /// <param name="device">Instance of a device object, only valid once device has been requested.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // Any display type other than Full gives the small view. Despite the null default,
            // both branches read device.CoreDevice, so a device is required.
            return viewType == DisplayTypeEnum.Full ? this.CreateLargeView(device) : this.CreateSmallView(device);
        }

        /// <summary>
        /// Creates a full sized view.
        /// </summary>
        /// <param name="device">Instance of a device object, only valid once device has been requested.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            return new KCubeLaserDiodeView(new DisplayViewModel(new KCubeLaserDiodeModel(device.CoreDevice as KCubeLaserDiode), DisplayTypeEnum.Full));
        }

        /// <summary>
        /// Creates a small view.
        /// </summary>
        /// <param name="device">Instance of a device object, only valid once device has been requested.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return new KCubeLaserDiodeSmallView(new DisplayViewModel(new KCubeLaserDiodeModel(device.CoreDevice as KCubeLaserDiode), DisplayTypeEnum.Small));
        }

        /// <summary>
        /// Creates a view from a <see cref="IDeviceViewModel"/>.
        /// </summary>
        /// <param name="viewType">Defines the type of display returned.</param>
        /// <param name="deviceViewModel">The <see cref="IDeviceViewModel"/>.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            return viewType == DisplayTypeEnum.Full ? this.CreateLargeView(deviceViewModel) : this.CreateSmallView(deviceViewModel);
        }

        /// <summary>
        /// Creates a full sized view from a <see cref="IDeviceViewModel"/>.
        /// </summary>
        /// <param name="deviceViewModel">The <see cref="IDeviceViewModel"/>.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // Only view models built by this factory can be shown. Any other IDeviceViewModel, or
            // null, yields a null view that callers must handle.
            DisplayViewModel displayViewModel = deviceViewModel as DisplayViewModel;

            if (displayViewModel == null)
            {
                return null;
            }

            // The passed view model is changed in place, so it reports Full even if a small view
            // already uses it.
            displayViewModel.DisplayType = DisplayTypeEnum.Full;

            return new KCubeLaserDiodeView(displayViewModel);
        }

        /// <summary>
        /// Creates a small view from a <see cref="IDeviceViewModel"/>.
        /// </summary>
        /// <param name="deviceViewModel">The <see cref="IDeviceViewModel"/>.</param>
        /// <returns>View used with this device</returns>
        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            DisplayViewModel displayViewModel = deviceViewModel as DisplayViewModel;

            if (displayViewModel == null)
            {
                return null;
            }

            // Same in-place change as the large view; the view model now reports Small.
            displayViewModel.DisplayType = DisplayTypeEnum.Small;

            return new KCubeLaserDiodeSmallView(displayViewModel);
        }
    }
}
