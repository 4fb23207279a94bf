/*
 * Builds filter flipper panels from an open device and hooks the device type into the device
 * manager. Both view builders wrap the device in a model and initialize a view model with the
 * chosen startup settings mode. They then hand it to the same view class, differing only in
 * display type. Registering ties each returned type id to a UI factory and an image. Unregistering
 * removes the UI for every supported id before the device layer itself is unregistered.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.FilterFlipperUI.Model;
using Thorlabs.MotionControl.FilterFlipperUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperUI.Views;

namespace Thorlabs.MotionControl.FilterFlipperUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class FilterFlipperUI
    {
        public static DeviceUserControl CreateLargeView(FilterFlipper filterFlipper, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new FilterFlipperModel(filterFlipper), DisplayTypeEnum.Full);
            // Initialize runs before the view is built, so the view receives an already
            // initialized view model.
            viewModel.Initialize(startupSettingsMode);
            return new FilterFlipperView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(FilterFlipper filterFlipper, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new FilterFlipperModel(filterFlipper), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new FilterFlipperView(viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = FilterFlipper.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.FilterFlipper);
                // GetImage(false) supplies the image registered for every id.
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            // The ids come from SupportedDevices before the device layer is unregistered; the same
            // list drives the UI removal and is returned.
            var result = FilterFlipper.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            FilterFlipper.UnregisterDevice();
            return result;
        }
    }
}
