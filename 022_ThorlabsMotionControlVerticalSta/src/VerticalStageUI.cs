/*
 * Builds vertical stage views straight from a stage, and registers or unregisters the stage with
 * the device manager. Each view builder makes a new model and view model of the chosen size and
 * initializes it with the startup settings mode. It then wraps the view model in a view.
 * Registration does the device layer first and the UI second, while unregistration removes the UI
 * entries first.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.VerticalStageCLI;
using Thorlabs.MotionControl.VerticalStageUI.Model;
using Thorlabs.MotionControl.VerticalStageUI.ViewModels;
using Thorlabs.MotionControl.VerticalStageUI.Views;

namespace Thorlabs.MotionControl.VerticalStageUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class VerticalStageUI
    {
        public static DeviceUserControl CreateLargeView(VerticalStage verticalStage, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new VerticalStageModel(verticalStage), DisplayTypeEnum.Full);
            // Initialize runs before the view is built, so the view is constructed over a view
            // model that has already been set up.
            viewModel.Initialize(startupSettingsMode);
            return new VerticalStageView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(VerticalStage verticalStage, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new VerticalStageModel(verticalStage), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new VerticalStageView(viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = VerticalStage.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each id gets its own UIFactory and is filed under the DCServo category, followed
                // by its image.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.DCServo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            // The ids come from SupportedDevices, not from the list that RegisterDevice returned.
            var result = VerticalStage.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            // The device layer is unregistered only after every UI entry has been removed.
            VerticalStage.UnregisterDevice();
            return result;
        }
    }
}
