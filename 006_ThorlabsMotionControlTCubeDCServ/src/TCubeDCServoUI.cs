/*
 * Provides entry points that build DC servo views and register the servo's UI with the device
 * manager. Each view builder wraps the servo in a new model and display view model, initializes it
 * with the chosen settings source (file settings by default), and hands it to the small or full
 * view. RegisterDevice registers the device type, then registers a UI factory and an image for
 * each ID code it returns. UnregisterDevice removes those UI entries before unregistering the
 * device type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
using Thorlabs.MotionControl.TCube.DCServoUI.Model;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.TCube.DCServoUI.Properties;
using Thorlabs.MotionControl.TCube.DCServoUI.ViewModels;
using Thorlabs.MotionControl.TCube.DCServoUI.Views;

namespace Thorlabs.MotionControl.TCube.DCServoUI
{
    public class TCubeDCServoUI
    {
        static public TCubeDCServoSmallView CreateSmallView(TCubeDCServo tCubeDCServo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            // Create Model 
            var viewModel = new DisplayViewModel(new TCubeDCServoModel(tCubeDCServo), DisplayTypeEnum.Small);
            // Create Small view Model
            viewModel.Initialize(startupSettingsMode);
            // Initialize has already run at this point, so the view is constructed with an
            // initialized view model.
            return new TCubeDCServoSmallView(viewModel);
        }

        static public TCubeDCServoView CreateLargeView(TCubeDCServo tCubeDCServo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            // Create Model 
            var viewModel = new DisplayViewModel(new TCubeDCServoModel(tCubeDCServo), DisplayTypeEnum.Full);
            // Create Large view Model
            viewModel.Initialize(startupSettingsMode);
            return new TCubeDCServoView(viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = TCubeDCServo.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each ID code gets its own UIFactory instance, and every ID code gets the same
                // image.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.DCServo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }

            return idCodeList;
        }

        #region Register/Unregister

        public static List<Int32> UnregisterDevice()
        {
            // The ID list is read before the device type is unregistered, and that list is the
            // value returned.
            var result = TCubeDCServo.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeDCServo.UnregisterDevice();
            return result;
        }
        #endregion Register/Unregister
    }
}
