/*
 * Builds modular-rack channel views for a host application, and registers or unregisters the
 * rack's device types with the device manager. Each Create method follows the same chain. A
 * channel model is built from the rack and channel number, then wrapped in a display view model
 * marked Large or Small. That view model is initialized with the chosen settings mode and handed
 * to the matching WPF view. RegisterDevice first lets ModularRack register its device types, then
 * attaches a UIFactory and an image to each recognised type; UnregisterDevice removes the UI
 * registrations before the rack's own.
 */
using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.Properties;
using Thorlabs.MotionControl.DeviceManagerCLI;


using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;



using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Views;

using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;



namespace Thorlabs.MotionControl.ModularRackUI
{
    public class ModularRackUI
    {
        #region Other user controls for use by a host application wanting a custom look and feel, e.g. Xbus devices

        /// <summary>
        /// The view model is initialized before the view is built, so the view receives a model
        /// already set up from the requested settings source, which by default is
        /// UseDeviceSettings. Every helper in this region repeats the same order: model, view
        /// model, Initialize, view.
        /// </summary>
        public static ModularRackStepperMotorView CreateStepperMotorLargeView(ModularRackCLI.Rack.ModularRack modularRack, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new StepperMotorDisplayViewModel(new ModularRackStepperMotorModel(modularRack, channel), DisplayTypeEnum.Large, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackStepperMotorView(viewModel);
        }

        /// <summary>
        /// This matches the large stepper helper except for DisplayTypeEnum.Small and the small
        /// view class; each call builds its own model, so the two views share no state.
        /// </summary>
        public static ModularRackStepperMotorSmallView CreateStepperMotorSmallView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                                   DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new StepperMotorDisplayViewModel(new ModularRackStepperMotorModel(modularRack, channel), DisplayTypeEnum.Small, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackStepperMotorSmallView(viewModel);
        }

        public static ModularRackPiezoSmallView CreatePiezoSmallView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                                  DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new PiezoDisplayViewModel(new ModularRackPiezoModel(modularRack, channel), DisplayTypeEnum.Small, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackPiezoSmallView(viewModel);
        }

        public static ModularRackPiezoView CreatePiezoLargeView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                          DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new PiezoDisplayViewModel(new ModularRackPiezoModel(modularRack, channel), DisplayTypeEnum.Large, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackPiezoView(viewModel);
        }

        public static ModularRackNanoTrakView CreateNanoTrakLargeView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                      DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var model = new ModularRackNanoTrakModel(modularRack, channel);
            // The NanoTrak view model takes a settings factory and the model but no channel
            // argument, unlike the other device types; the channel reaches it only through the
            // model.
            var viewModel = new NanoTrakDisplayViewModel(new ThorlabsNanoTrakSettingsFactory(), model, DisplayTypeEnum.Large);

            viewModel.Initialize(startupSettingsMode);
            return new ModularRackNanoTrakView(viewModel);
        }

        public static ModularRackNanoTrakSmallView CreateNanoTrakSmallView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                    DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var model = new ModularRackNanoTrakModel(modularRack, channel);
            var viewModel = new NanoTrakDisplayViewModel(new ThorlabsNanoTrakSettingsFactory(), model, DisplayTypeEnum.Small);

            viewModel.Initialize(startupSettingsMode);
            return new ModularRackNanoTrakSmallView(viewModel);
        }


        public static ModularRackBrushlessMotorView CreateBrushlessMotorLargeView(ModularRackCLI.Rack.ModularRack modularRack, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new BrushlessMotorDisplayViewModel(new ModularRackBrushlessMotorModel(modularRack, channel), DisplayTypeEnum.Large, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackBrushlessMotorView(viewModel);
        }

        public static ModularRackBrushlessMotorSmallView CreateBrushlessMotorSmallView(ModularRackCLI.Rack.ModularRack modularRack, short channel,
                                                                                   DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            var viewModel = new BrushlessMotorDisplayViewModel(new ModularRackBrushlessMotorModel(modularRack, channel), DisplayTypeEnum.Small, channel);
            viewModel.Initialize(startupSettingsMode);
            return new ModularRackBrushlessMotorSmallView(viewModel);
        }
        #endregion

        #region Device Management

        /// <summary>
        /// Registers all known devices with the device manager that have been compiled with this 
        /// </summary>
        /// <returns>List of successfully registered devices</returns> 
        public static List<int> RegisterDevice()
        {
            // ModularRack.RegisterDevice supplies the list of device type ids, which is both
            // iterated here and returned unchanged to the caller.
            var registedDevices = ModularRack.RegisterDevice();
            foreach (int device in registedDevices)
            {

                // Each id is cast to ModularRackDevices; an id matching none of the four cases
                // gets no UI or image but still stays in the returned list.
                switch ((ModularRackDevices)device)
                {
                    case ModularRackDevices.ModularRackNanoTrak:
                        // Each device type gets its own UIFactory instance along with a category;
                        // UIFactory holds no fields, so the separate instances behave alike.
                        DeviceManager.RegisterUI(device, new UIFactory(), DeviceManager.DeviceCatagory.NanoTrak);
                        // The image comes from the view model's static GetImage with false as its
                        // argument, the same argument used for every type below.
                        DeviceManager.RegisterImage(device, NanoTrakDisplayViewModel.GetImage(false));
                        break;
                    case ModularRackDevices.ModularRackPiezo:
                        DeviceManager.RegisterUI(device, new UIFactory(), DeviceManager.DeviceCatagory.Piezo);
                        DeviceManager.RegisterImage(device, PiezoDisplayViewModel.GetImage(false));
                        break;
                    case ModularRackDevices.ModularRackStepperMotor:
                        DeviceManager.RegisterUI(device, new UIFactory(), DeviceManager.DeviceCatagory.StepperMotor);
                        DeviceManager.RegisterImage(device, StepperMotorDisplayViewModel.GetImage(false));
                        break;
                    case ModularRackDevices.ModularRackBrushlessMotor:
                        DeviceManager.RegisterUI(device, new UIFactory(), DeviceManager.DeviceCatagory.BrushlessMotor);
                        DeviceManager.RegisterImage(device, BrushlessMotorDisplayViewModel.GetImage(false));
                        break;
                }

            }
            return registedDevices;
        }

        /// <summary>
        /// Unregisters all previously registered devices.
        /// </summary>
        /// <returns>List of successfully unregistered devices</returns>
        public static List<int> UnregisterDevice()
        {
            //Unregister the UI first
            List<int> registedDevices = ModularRack.SupportedDevices();
            // The UI loop walks SupportedDevices rather than the list RegisterDevice returned, so
            // every supported type is unregistered whether or not a UI was attached to it.
            foreach (int device in registedDevices)
            {
                Thorlabs.MotionControl.DeviceManagerUI.DeviceManager.UnregisterUI(device);
            }

            // The rack's own registrations are removed only after every UI registration is gone,
            // the reverse of the order used in RegisterDevice.
            ModularRack.UnregisterDevice();

            // The returned list is the supported-device list used above, not a record of which
            // unregistrations succeeded.
            return registedDevices;
        }
        #endregion
    }
}
