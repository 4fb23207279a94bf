namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
    using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
    using Thorlabs.MotionControl.DeviceManagerUI;

    /// <summary>
    /// Class for instantiating a brushless motor UI
    /// </summary>
    public class BenchtopBrushlessMotorUI
    {
        #region Public Methods

        /// <summary>
        /// Creates the large UI view.
        /// </summary>
        /// <param name="brushlessMotor">The brushless motor to bind to.</param>
        /// <param name="channel">The channel to use.</param>
        /// <param name="startupSettingsMode">The settings use mode for when the view is created.</param>
        /// <returns>BenchtopBrushlessMotorView</returns>
        public static BenchtopBrushlessMotorView CreateLargeView(BenchtopBrushlessMotor brushlessMotor, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseFileSettings)
        {
            // The view model is fully initialized with the chosen settings mode before the view is
            // built, so the view binds to ready values.
            BenchtopBrushlessBaseViewModel viewModel = UIFactory.CreateSpecializedViewModel(DisplayTypeEnum.LargeView, brushlessMotor, channel);
            viewModel.Initialize(startupSettingsMode);
            return new BenchtopBrushlessMotorView(viewModel);
        }

        /// <summary>
        /// Creates the small UI view.
        /// </summary>
        /// <param name="brushlessMotor">The brushless motor to bind to.</param>
        /// <param name="channel">The channel to use.</param>
        /// <param name="startupSettingsMode">The settings use mode for when the view is created.</param>
        /// <returns>BenchtopBrushlessMotorSmallView</returns>
        public static BenchtopBrushlessMotorSmallView CreateSmallView(BenchtopBrushlessMotor brushlessMotor, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseFileSettings)
        {            
            // Same order as the large view: create, initialize, then wrap in the compact view.
            BenchtopBrushlessBaseViewModel viewModel = UIFactory.CreateSpecializedViewModel(DisplayTypeEnum.SmallView, brushlessMotor, channel);
            viewModel.Initialize(startupSettingsMode);
            return new BenchtopBrushlessMotorSmallView(viewModel);
        }

        /// <summary>
        /// Registers device with the UI factory.
        /// </summary>
        /// <returns>The list of registered devices</returns>
        public static List<int> RegisterDevice()
        {
            // register with the CCB
            List<int> devices = BenchtopBrushlessMotor.RegisterDevice();
            // Now also register with this UI dll
            foreach (int prefix in devices)
            {
                // Each prefix gets its own factory instance; registration happens only for
                // prefixes the device library reported as registered.
                DeviceManager.RegisterUI(prefix, new UIFactory(), DeviceManager.DeviceCatagory.Benchtop);
                // Only DevicePrefix103 gets the multi-channel image; every other returned prefix
                // gets the single-channel image.
                if (prefix == BenchtopBrushlessMotor.DevicePrefix103)
                {
                    DeviceManager.RegisterImage(prefix, Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.BBD30XViewModel.GetImage(false));
                }
                else
                {
                    DeviceManager.RegisterImage(prefix, Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.BBD20XViewModel.GetImage(false));
                }
            }
            return devices;
        }

        /// <summary>
        /// Device Unregistration methos
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            // The list comes from SupportedDevices, not from what RegisterDevice returned, so
            // every supported prefix is unregistered from the UI.
            List<int> devices = BenchtopBrushlessMotor.SupportedDevices();
            foreach (int prefix in devices)
            {
                DeviceManager.UnregisterUI(prefix);
            }
            // UI entries are removed before the device library itself is unregistered.
            BenchtopBrushlessMotor.UnregisterDevice();
            return devices;
        }
        #endregion

    }
}
