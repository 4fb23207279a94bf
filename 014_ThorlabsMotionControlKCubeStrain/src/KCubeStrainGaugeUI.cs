/*
 * Static entry points that build a strain gauge panel in small or full form, each around a new
 * model and display view model, and that add or remove the cube's id codes in the device manager.
 * RegisterDevice fills the shared _registered list. UnregisterDevice later walks that list and
 * then empties it, so the two are meant to be called in that order.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Model;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels;
using Thorlabs.MotionControl.KCube.StrainGaugeUI.Views;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI
{
    /// <summary>
    /// Entry point of the K-Cube strain gauge UI library: builds its panels and registers the
    /// device type with the device manager.
    /// </summary>
    public class KCubeStrainGaugeUI
    {
        /// <summary>
        /// Holds the id codes from the last RegisterDevice call. It starts empty, so calling
        /// UnregisterDevice before any registration does nothing and returns an empty list.
        /// </summary>
        private static List<int> _registered = new List<int>();

        public static KCubeStrainGaugeSmallView CreateSmallView(KCubeStrainGauge strainGauge, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubeStrainGaugeModel(strainGauge), DisplayTypeEnum.Small);
            // The view model is initialized with the chosen startup settings mode before the view
            // is built around it. The default mode takes the settings from file.
            viewModel.Initialize(startupSettingsMode);
            return new KCubeStrainGaugeSmallView(viewModel);
        }

        public static KCubeStrainGaugeView CreateLargeView(KCubeStrainGauge strainGauge, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubeStrainGaugeModel(strainGauge), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new KCubeStrainGaugeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            // Replaces, rather than appends to, any list kept from an earlier call.
            _registered = KCubeStrainGauge.RegisterDevice();
            foreach (var idCode in _registered)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.StrainGauge);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return _registered;
        }

        public static List<int> UnregisterDevice()
        {
            // The old list goes back to the caller while the field gets a fresh empty one, so a
            // second call in a row returns nothing.
            var result = _registered;
            foreach (var idCode in result)
            {
                DeviceManager.UnregisterUI(idCode);
                DeviceFactory.UnregisterDevice(idCode);
            }
            _registered = new List<int>();
            return result;
        }
    }
}
