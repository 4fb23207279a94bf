/*
 * Connects the integrated stepper device layer to the device manager and builds panels for host
 * code. RegisterDevice registers a UIFactory under the stepper motor category and an image for
 * each id the device layer returns, choosing the image by id. UnregisterDevice removes the UI for
 * every supported id before it unregisters the device layer. Both view builders go through one
 * private CreateView, which makes the view model with a UIFactory, initializes it, and lets the
 * same factory build the view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id. Also opens a device and builds its views for the controls.
    /// </summary>
    public class IntegratedStepperMotorsUI
    {
        /// <summary>
        /// The device of the stage type the serial number's prefix names.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(string serialNo)
        {
            return IntegratedStepperMotor.CreateDevice(DeviceFactory.GetTypeIDFromSerialNo(serialNo), serialNo);
        }

        public static DeviceUserControl CreateSmallView(IntegratedStepperMotor integratedStepperMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, integratedStepperMotor, startupSettingsMode);
        }

        public static DeviceUserControl CreateLargeView(IntegratedStepperMotor integratedStepperMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, integratedStepperMotor, startupSettingsMode);
        }

        /// <summary>
        /// The view model is initialized before the view is built.
        /// </summary>
        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, IntegratedStepperMotor integratedStepperMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var factory = new UIFactory();
            // The motor is wrapped in a GenericDeviceHolder, and the entry its indexer returns for
            // 1 is passed on; if the factory returned a view model of another type, this cast
            // would throw InvalidCastException.
            var viewModel = (DisplayViewModel)factory.CreateViewModel(displayType, new GenericDeviceHolder(integratedStepperMotor)[1]);
            viewModel.Initialize(startupSettingsMode);
            // The view model overload reuses this initialized view model and only sets DisplayType
            // again to the same value.
            return factory.CreateView(displayType, viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = IntegratedStepperMotor.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.StepperMotor);
                // GetImage picks the picture per id, so registration needs no separate image step
                // for each stage type.
                DeviceManager.RegisterImage(idCode, GetImage(idCode));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = IntegratedStepperMotor.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            IntegratedStepperMotor.UnregisterDevice();
            return result;
        }

        /// <summary>
        /// Ids equal to the cage rotator or lab jack prefix constants get those view models'
        /// images; every other id, including one that is not recognised, gets the long travel stage
        /// image.
        /// </summary>
        private static BitmapImage GetImage(int idCode)
        {
            switch (idCode)
            {
                case IntegratedStepperMotor.DevicePrefixCageRotator:
                    return CageRotatorViewModel.GetImage(false);
                case IntegratedStepperMotor.DevicePrefixLabJack:
                    return LabJackViewModel.GetImage(false);
                default:
                    return LongTravelStageViewModel.GetImage(false);
            }
        }
    }
}
