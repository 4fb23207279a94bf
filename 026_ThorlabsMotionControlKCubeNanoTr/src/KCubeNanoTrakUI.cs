/*
 * Entry point for the K-Cube NanoTrak. RegisterDevice registers the device layer, then gives each
 * returned id a UIFactory, the NanoTrak category and an image. UnregisterDevice removes the UI for
 * each supported id before unregistering the device layer. The static view builders make a model
 * and DisplayViewModel for a given device and, unlike UIFactory, call Initialize on it before
 * building the view.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Views;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id; also builds the panels of a device for the controls.
    /// </summary>
    public class KCubeNanoTrakUI
    {
        public static DeviceUserControl CreateSmallView(KCubeNanoTrak kCubeNanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubeNanoTrakModel(kCubeNanoTrak), DisplayTypeEnum.Small);
            // Initialize runs before the view is built, with UseFileSettings as the default
            // startup mode.
            viewModel.Initialize(startupSettingsMode);
            return new KCubeNanoTrakSmallView(viewModel);
        }

        public static DeviceUserControl CreateLargeView(KCubeNanoTrak kCubeNanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubeNanoTrakModel(kCubeNanoTrak), DisplayTypeEnum.Full);
            // This follows the same order as the small view, with the full display type and view
            // class.
            viewModel.Initialize(startupSettingsMode);
            return new KCubeNanoTrakView(viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeNanoTrak.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.NanoTrak);
                // Every id gets the same image, taken from GetImage(false).
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            // UI entries are removed for every supported id, not only the ids a registration
            // returned.
            var result = KCubeNanoTrak.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeNanoTrak.UnregisterDevice();
            return result;
        }
    }
}
