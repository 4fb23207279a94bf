/*
 * Entry points that the device manager calls for the TEC controller. The two view builders wrap
 * the controller in a model and a display view model, initialize it with the startup settings
 * mode, and return the full or small view. Registration asks the controller type for its ID codes
 * and registers a UI factory, the TEC category and an image for each code. Unregistration removes
 * the UI for every supported code before unregistering the device type.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.Model;
using Thorlabs.MotionControl.TCube.TECUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECUI.Views;

namespace Thorlabs.MotionControl.TCube.TECUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeTECUI
    {
        public static DeviceUserControl CreateLargeView(TCubeTEC tec, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeTECModel(tec), DisplayTypeEnum.Full);
            // Initialize runs before the view is constructed, so the view receives a view model
            // that is already set up.
            viewModel.Initialize(startupSettingsMode);
            return new TCubeTECView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(TCubeTEC tec, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeTECModel(tec), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeTECSmallView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeTEC.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each ID code gets its own UIFactory instance, and every code gets the same image
                // request.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.TEC);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // This uses the supported device list rather than the codes returned at registration,
            // and that same list is the return value.
            var result = TCubeTEC.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeTEC.UnregisterDevice();
            return result;
        }
    }
}
