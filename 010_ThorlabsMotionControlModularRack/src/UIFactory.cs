/*
 * Implements the device manager's IUIFactory for modular-rack channels, turning a GenericDevice
 * into a channel model, a display view model or a WPF view. Each method that starts from a
 * GenericDevice reads the rack from CoreDevice and looks up the channel object by device.Channel.
 * It then switches on the channel's ModularRackDeviceType and also checks the channel object's
 * class before building anything. View creation runs in two steps: CreateViewModel builds the view
 * model, then the view-model overload of CreateView picks the large or small control from the view
 * model's device type. An unmatched type or class returns null.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

using Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.ModularRackCLI.StepperMotor;

using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views;

using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;

namespace Thorlabs.MotionControl.ModularRackUI
{
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
    public class UIFactory : IUIFactory
    {
        public GenericDeviceModel CreateModel(GenericDevice device)
        {
            // The as casts give null if CoreDevice is not a ModularRack or the channel entry is
            // not an IModularRackDevice. Either null then throws NullReferenceException at the
            // indexer or at the switch, so callers must pass a rack channel.
            ModularRack modularRack = device.CoreDevice as ModularRack;
            IModularRackDevice modularRackDevice = modularRack[device.Channel] as IModularRackDevice;

            // Only piezo, stepper and NanoTrak channels have a case here; a brushless channel,
            // like any other type, reaches the final return and gets null.
            switch (modularRackDevice.ModularRackDeviceType)
            {
                case ModularRackDevices.ModularRackPiezo:
                    // The type code and the channel's class must agree; a channel that reports the
                    // piezo type but is of another class breaks out and also returns null.
                    if (modularRackDevice is PiezoChannel)
                    {
                        return new ModularRackPiezoModel(modularRack, device.Channel);
                    }
                    break;
                case ModularRackDevices.ModularRackStepperMotor:
                    if (modularRackDevice is StepperMotorChannel)
                    {
                        return new ModularRackStepperMotorModel(modularRack, device.Channel);
                    }
                    break;
                case ModularRackDevices.ModularRackNanoTrak:
                    if (modularRackDevice is NanoTrakChannel)
                    {
                        return new ModularRackNanoTrakModel(modularRack, device.Channel);
                    }
                    break;
            }
            return null; //default value
        }

 
        public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
        {

            ModularRack modularRack = device.CoreDevice as ModularRack;
            IModularRackDevice modularRackDevice = modularRack[device.Channel] as IModularRackDevice;




            // Unlike CreateModel, this switch also covers brushless channels, so all four rack
            // device types can yield a view model.
            switch (modularRackDevice.ModularRackDeviceType)
            {
                case ModularRackDevices.ModularRackPiezo:
                    if (modularRackDevice is Thorlabs.MotionControl.ModularRackCLI.Piezo.PiezoChannel)
                    {
                        // The view model is returned as built, with no call to Initialize; the
                        // ModularRackUI helpers make that call themselves before building a view.
                        return new PiezoDisplayViewModel(new ModularRackPiezoModel(modularRack, device.Channel), viewType, device.Channel);
                    }
                    break;
                case ModularRackDevices.ModularRackStepperMotor:
                    if (modularRackDevice is Thorlabs.MotionControl.ModularRackCLI.StepperMotor.StepperMotorChannel)
                    {
                        return new StepperMotorDisplayViewModel(new ModularRackStepperMotorModel(modularRack, device.Channel), viewType, device.Channel);
                    }
                    break;
                case ModularRackDevices.ModularRackNanoTrak:
                    if (modularRackDevice is Thorlabs.MotionControl.ModularRackCLI.NanoTrak.NanoTrakChannel)
                    {
                        var model = new ModularRackNanoTrakModel(modularRack, device.Channel);
                        return new NanoTrakDisplayViewModel(new ThorlabsNanoTrakSettingsFactory(), model, viewType);
                    }
                    break;
                case ModularRackDevices.ModularRackBrushlessMotor:
                    if (modularRackDevice is Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor.BrushlessMotorChannel)
                    {
                        return new BrushlessMotorDisplayViewModel(new ModularRackBrushlessMotorModel(modularRack, device.Channel), viewType, device.Channel);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Although device defaults to null, CreateViewModel dereferences it at once, so a real
        /// device is required.
        /// </summary>
        public Thorlabs.MotionControl.DeviceManagerUI.DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
        {
            // If no view model can be built, no view is built either and null is returned.
            IDeviceViewModel viewModel = this.CreateViewModel(viewType, device);
            if (viewModel == null)
                return null;
            return CreateView(viewType, viewModel);
        }

        public DeviceUserControl CreateLargeView(GenericDevice device)
        {
            // Both convenience wrappers go through the two-step CreateView, so they return null in
            // the same cases.
            return CreateView(DisplayTypeEnum.Large, device);
        }

        public DeviceUserControl CreateSmallView(GenericDevice device)
        {
            return CreateView(DisplayTypeEnum.Small, device);
        }


        public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
        {
            // DisplayType is written before any check, so the view model passed in is changed even
            // when this method ends up returning null.
            deviceViewModel.DisplayType = viewType;
            // The view model itself, not a rack channel, must implement IModularRackDevice; one
            // that does not gives null, and its ModularRackDeviceType picks the case below.
            var modularRackDevice = deviceViewModel as IModularRackDevice;
            if (modularRackDevice == null)
                return null;

            switch (modularRackDevice.ModularRackDeviceType)
            {
                case ModularRackDevices.ModularRackPiezo:
                    if (deviceViewModel is PiezoDisplayViewModel)
                    {
                        // Large selects the full view; any other DisplayTypeEnum value falls to
                        // the small view, and the same rule holds in every case below.
                        if(viewType == DisplayTypeEnum.Large)
                            return new ModularRackPiezoView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.PiezoDisplayViewModel);
                        else
                            return new ModularRackPiezoSmallView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.PiezoDisplayViewModel);
                    }
                    break;
                case ModularRackDevices.ModularRackStepperMotor:
                    if (deviceViewModel is Thorlabs.MotionControl.ModularRackUI.ViewModels.StepperMotorDisplayViewModel)
                    {
                        if (viewType == DisplayTypeEnum.Large)
                            return new ModularRackStepperMotorView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.StepperMotorDisplayViewModel);
                        else
                            return new ModularRackStepperMotorSmallView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.StepperMotorDisplayViewModel);
                    }
                    break;
                case ModularRackDevices.ModularRackNanoTrak:
                    if (deviceViewModel is NanoTrakDisplayViewModel)
                    {
                        if (viewType == DisplayTypeEnum.Large)
                            return new ModularRackNanoTrakView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.NanoTrakDisplayViewModel);
                        else
                            return new ModularRackNanoTrakSmallView(deviceViewModel as Thorlabs.MotionControl.ModularRackUI.ViewModels.NanoTrakDisplayViewModel);
                    }
                    break;
                case ModularRackDevices.ModularRackBrushlessMotor:
                    if (deviceViewModel is BrushlessMotorDisplayViewModel)
                    {
                        if (viewType == DisplayTypeEnum.Large)
                            return new ModularRackBrushlessMotorView(deviceViewModel as BrushlessMotorDisplayViewModel);
                        else
                            return new ModularRackBrushlessMotorSmallView(deviceViewModel as BrushlessMotorDisplayViewModel);
                    }
                    break;
            }
            return null; //default value
        }

        /// <summary>
        /// These overloads wrap an existing view model, for example one built by CreateViewModel,
        /// and only fix the display type.
        /// </summary>
        public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
        {
            return CreateView(DisplayTypeEnum.Large, deviceViewModel);
        }

        public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
        {
            return CreateView(DisplayTypeEnum.Small, deviceViewModel);
        }
    }
}
