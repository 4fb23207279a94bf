namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI
{
    using System;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.DeviceManagerUI.Models;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    
    
    /// <summary>
    /// Provider of views and view models for the benchtop brushless motor.
    /// </summary>
    public class UIFactory : IUIFactory
    {
        /// <summary>
        /// Factory method to create a device model specific to this cube.
        /// </summary>
        /// <param name="device">The device for which the model should be created.</param>
        /// <returns>A device model.</returns>
        public GenericDeviceModel CreateModel(Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder.GenericDevice device)
        {
            // The cast yields null when the core device is not a BenchtopBrushlessMotor, and that
            // null is passed on to the model.
            return new BenchtopBrushlessMotorModel(device.CoreDevice as Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI.BenchtopBrushlessMotor, device.Channel);
        }

        /// <summary>
        /// Factory method that creates the view model for the specified device.
        /// The view model may either be for a small or large view.
        /// </summary>
        /// <param name="viewType">Specifies whether to return a view model for a small view or one for a large view.</param>
        /// <param name="device">The device for which the view model should be created.</param>
        /// <returns>An instance of IDeviceViewModel.</returns>
        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder.GenericDevice device)
        {
            return CreateSpecializedViewModel(viewType, device);
        }

        /// <summary>
        /// Factory method to create a specialized view model for the device. Client code can interact
        /// with additional APT members via this method.
        /// </summary>
        /// <param name="viewType">Specifies whether to return a view model for a small view or one for a large view.</param>
        /// <param name="device">The device for which the view model should be created.</param>
        /// <returns>An instance of IDeviceViewModel.</returns>
        internal static BenchtopBrushlessBaseViewModel CreateSpecializedViewModel(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device)
        {
            // A core device of another type becomes null here and is passed through unchecked.
            BenchtopBrushlessMotor dev = device.CoreDevice as BenchtopBrushlessMotor;
            return CreateSpecializedViewModel(viewType, dev, device.Channel);
        }

        /// <summary>
        /// Factory method to create a specialized view model for the device. Client code can interact
        /// with additional APT members via this method.
        /// </summary>
        /// <param name="viewType">Specifies whether to return a view model for a small view or one for a large view.</param>
        /// <param name="benchtopBrushlessMotor">The device for which the view model should be created.</param>
        /// <param name="channel">The channel.</param>
        /// <returns>An instance of IDeviceViewModel.</returns>
        internal static BenchtopBrushlessBaseViewModel CreateSpecializedViewModel(DisplayTypeEnum viewType, BenchtopBrushlessMotor benchtopBrushlessMotor, short channel)
        {
            // The model decides whether the channel belongs to a multi-channel unit; that choice
            // selects the view model type.
            BenchtopBrushlessMotorModel apm = new BenchtopBrushlessMotorModel(benchtopBrushlessMotor, channel);
            if (apm.UsesMultiChannelViewModel)
            {
                return CreateMultiChannelViewModel(viewType, benchtopBrushlessMotor, apm, channel);
            }
            // Single-channel units get a standalone view model with no shared motherboard.
            return new BBD20XViewModel(apm, viewType, channel);
        }

        /// <summary>
        /// Factory method that creates the UI view for the specified device.
        /// The view may either be for a small view or one for a large view.
        /// </summary>
        /// <param name="viewType">Specifies whether to return a view model for a small view or one for a large view.</param>
        /// <param name="device">The device for which the user control should be created.</param>
        /// <returns>A DeviceUserControl for the device.</returns>
        public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDeviceHolder.GenericDevice device = null)
        {
            // Any display type other than LargeView, including values not otherwise handled,
            // produces the small view.
            if (viewType != DisplayTypeEnum.LargeView)
            {
                return CreateSmallView(device);
            }
            else
            {
                return CreateLargeView(device);
            }
        }

        /// <summary>
        /// Factory method to create a large-size brushless motor user control for the device.
        /// </summary>
        /// <param name="device">The device for which the view should be created.</param>
        /// <returns>A DeviceUserControl for the motor.</returns>
        public DeviceUserControl CreateLargeView(GenericDeviceHolder.GenericDevice device)
        {
            return new BenchtopBrushlessMotorView(CreateSpecializedViewModel(DisplayTypeEnum.LargeView, device));
        }

        /// <summary>
        /// Factory method to create a small-size brushless motor user control for the device.
        /// </summary>
        /// <param name="device">The device for which the view should be created.</param>
        /// <returns>A DeviceUserControl for the motor.</returns>
        public DeviceUserControl CreateSmallView(GenericDeviceHolder.GenericDevice device)
        {
            return new BenchtopBrushlessMotorSmallView(CreateSpecializedViewModel(DisplayTypeEnum.SmallView, device));
        }

        #region IUIFactoryExtra Members

        /// <summary>
        /// Factory method that creates a user control specific to the device type and with the given view model.
        /// </summary>
        /// <param name="viewType">Specifies whether to return a view model for a small view or one for a large view, using
        /// values from the DisplayTypeEnum enumeration.</param>
        /// <param name="deviceViewModel">Note that this is the type returned from the IConfigUIFactory.CreateViewModel method.
        /// Therefore the implementation may decide to enforce this parameter to be of the particlar subclass of IDeviceViewModel
        /// and cast accordingly in the method.</param>
        /// <returns>A DeviceUserControl that is of the correct display type and for the correct device.</returns>
        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            // As with the device overload, anything but LargeView falls back to the small view.
            if (viewType != DisplayTypeEnum.LargeView)
            {
                return CreateSmallView(deviceViewModel);
            }
            else
            {
                return CreateLargeView(deviceViewModel);
            }
        }

        /// <summary>
        /// Factory method that creates a large-display user control specific to the device type and with the given view model.
        /// </summary>
        /// <param name="deviceViewModel">Note that this is the type returned from the IConfigUIFactory.CreateViewModel method.
        /// Therefore the implementation may decide to enforce this parameter to be of the particular subclass of IDeviceViewModel
        /// and cast accordingly in the method.</param>
        /// <returns>A DeviceUserControl that is of the correct display type and for the correct device.</returns>
        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            // A view model from another factory is rejected with null rather than an exception;
            // callers must check the result.
            BenchtopBrushlessBaseViewModel baseView = deviceViewModel as BenchtopBrushlessBaseViewModel;
            if (baseView == null)
            {
                return null;
            }
            // The display type is overwritten so a view model first built for the small view can
            // be shown in the large view.
            baseView.DisplayType = DisplayTypeEnum.LargeView;
            return new BenchtopBrushlessMotorView(baseView);
        }  
  
        /// <summary>
        /// Factory method that creates a small-display user control specific to the device type and with the given view model.
        /// </summary>
        /// <param name="deviceViewModel">Note that this is the type returned from the IConfigUIFactory.CreateViewModel method.
        /// Therefore the implementation may decide to enforce this parameter to be of the particular subclass of IDeviceViewModel
        /// and cast accordingly in the method.</param>
        /// <returns>A DeviceUserControl that is of the correct display type and for the correct device.</returns>
        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            BenchtopBrushlessBaseViewModel baseView = deviceViewModel as BenchtopBrushlessBaseViewModel;
            if (baseView == null)
            {
                return null;
            }
            // The display type is reset to SmallView, whatever it was created with.
            baseView.DisplayType = DisplayTypeEnum.SmallView;
            return new BenchtopBrushlessMotorSmallView(baseView);
        }
        #endregion

        /// <summary>
        /// Create the view model for a motor channel
        /// </summary>
        /// <param name="viewType">The display type.</param>
        /// <param name="bbm">The benchtop brushless motor.</param>
        /// <param name="cube">The channel model.</param>
        /// <param name="channel">The channel.</param>
        /// <returns>The view model for the channel.</returns>
        private static BenchtopBrushlessBaseViewModel CreateMultiChannelViewModel(DisplayTypeEnum viewType, Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI.BenchtopBrushlessMotor bbm, BenchtopBrushlessMotorModel cube, short channel)
        {
            // The serial number must parse as an Int32; a non-numeric serial throws
            // FormatException and no view model is created.
            Int32 serialNumber = Int32.Parse(bbm.SerialNo);
            MotherboardModel mBoard = null;
            // All channels of one unit share a single motherboard model keyed by serial number, so
            // the first channel creates it and later channels reuse it.
            if (MultChannelDeviceViewModelManager.Instance.MultiChannelDeviceExists(serialNumber))
            {
                mBoard = MultChannelDeviceViewModelManager.Instance.GetMultChannelViewModel(serialNumber).MotherBoard;
            }
            else
            {
                // create the board
                mBoard = new MotherboardModel(bbm);
                // The board is registered before any channel view model is built, so the next
                // channel of this unit finds it.
                MultChannelDeviceViewModelManager.Instance.AddMboard(serialNumber, mBoard);
            }

            BBD30XViewModel bmDevice = new BBD30XViewModel(cube, viewType, channel, mBoard);

            // Each channel view model is recorded against its Identity so the shared manager can
            // reach every channel of the unit.
            MultChannelDeviceViewModelManager.Instance.AddAdvancedMotorChannel(bmDevice.Identity, bmDevice);
            return bmDevice;
        }
    }
}
