using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.QuadUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeQuadUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(TCubeQuad quad, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubeQuadModel(quad), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateSmallView(viewModel);
        }

        public static DeviceUserControl CreateLargeView(TCubeQuad quad, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubeQuadModel(quad), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateLargeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeQuad.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Quad);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeQuad.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeQuad.UnregisterDevice();
            return result;
        }
    }
}
