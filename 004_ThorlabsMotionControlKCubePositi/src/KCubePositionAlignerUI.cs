/*
 * Connects the position aligner to the device manager and builds its panels directly from a
 * device. Each view builder creates a model and a view model of the requested size and initializes
 * it. It then passes it to the factory's view-model overloads, which pick the matching view class.
 * RegisterDevice files every returned id under the Quad category with a UI factory and image.
 * UnregisterDevice removes the UI for each supported id, unregisters the device layer, and returns
 * those ids.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class KCubePositionAlignerUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(KCubePositionAligner positionAligner, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubePositionAlignerModel(positionAligner), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            // The view-model overload keeps this initialized view model; the device overload would
            // build a new one without calling Initialize.
            return new UIFactory().CreateSmallView(viewModel);
        }

        public static DeviceUserControl CreateLargeView(KCubePositionAligner positionAligner, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubePositionAlignerModel(positionAligner), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateLargeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = KCubePositionAligner.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Quad);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // The id list is taken before the device layer is unregistered and is also the return
            // value.
            var result = KCubePositionAligner.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubePositionAligner.UnregisterDevice();
            return result;
        }
    }
}
