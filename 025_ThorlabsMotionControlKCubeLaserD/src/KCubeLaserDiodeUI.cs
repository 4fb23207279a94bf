namespace Thorlabs.MotionControl.KCube.LaserDiodeUI
{
    using System.Collections.Generic;

    using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
    using Thorlabs.MotionControl.DeviceManagerUI;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserDiodeUI.Views;

    /// <summary>DeviceManagerCLI KCube LaserDiode .Net UI wrapper class</summary>
    public class KCubeLaserDiodeUI
    {
        /// <summary>
        /// Creates a KCube Laser Diode Large View
        /// </summary>
        /// <param name="laserDiode">Instance of the KCube LaserDiode core device</param>
        /// <param name="startupSettingsMode">Determines which settings are used when the view is initialized. Local device file, last used settings or factory settings.</param>
        /// <returns>A KCube Laser Diode UI</returns>
        public static KCubeLaserDiodeView CreateLargeView(KCubeLaserDiode laserDiode, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            // Initialize runs with the chosen settings mode before the view is constructed, so the
            // view is bound to an initialised view model.
            DisplayViewModel displayViewModel = new DisplayViewModel(new KCubeLaserDiodeModel(laserDiode), DisplayTypeEnum.Full);
            displayViewModel.Initialize(startupSettingsMode);
            return new KCubeLaserDiodeView(displayViewModel);
        }

        /// <summary>
        /// Creates a KCube Laser Diode Small View
        /// </summary>
        /// <param name="laserDiode">Instance of the KCube LaserDiode core device</param>
        /// <param name="startupSettingsMode">Determines which settings are used when the view is initialized. Local device file, last used settings or factory settings.</param>
        /// <returns>A KCube Laser Diode UI</returns>
        public static KCubeLaserDiodeSmallView CreateSmallView(KCubeLaserDiode laserDiode, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseDeviceSettings)
        {
            DisplayViewModel displayViewModel = new DisplayViewModel(new KCubeLaserDiodeModel(laserDiode), DisplayTypeEnum.Small);
            displayViewModel.Initialize(startupSettingsMode);
            return new KCubeLaserDiodeSmallView(displayViewModel);
        }

        /// <summary>
        /// Registers the KCube Laser Diode with the Device Manager. This enables creation of the UI.
        /// </summary>
        /// <returns>List of supported serial numbers</returns>
        public static List<int> RegisterDevice()
        {
            // Every serial number the core device registers gets its own factory and image entry
            // under the Laser category. The same list is returned to the caller.
            var serialNumbers = KCubeLaserDiode.RegisterDevice();
            foreach (int serialNumber in serialNumbers)
            {
                DeviceManagerUI.DeviceManager.RegisterUI(serialNumber, new UIFactory(), DeviceManagerUI.DeviceManager.DeviceCatagory.LaserDiode);
                DeviceManagerUI.DeviceManager.RegisterImage(serialNumber, DisplayViewModel.GetImage(false));
            }

            return serialNumbers;
        }

        /// <summary>
        /// Un-registers the device with the Device Manager.
        /// </summary>
        /// <returns>List of serial numbers</returns>
        public static List<int> UnregisterDevice()
        {
            // Serial numbers are read, and the UI entries removed, before the core device is
            // unregistered, so no UI registration outlives the core one. This list comes from
            // SupportedDevices, not from the earlier RegisterDevice result.
            var serialNumbers = KCubeLaserDiode.SupportedDevices();
            foreach (int serialNumber in serialNumbers)
            {
                DeviceManagerUI.DeviceManager.UnregisterUI(serialNumber);
            }

            KCubeLaserDiode.UnregisterDevice();
            return serialNumbers;
        }
    }
}
