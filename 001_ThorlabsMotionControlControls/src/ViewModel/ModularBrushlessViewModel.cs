using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor;
    using Thorlabs.MotionControl.ModularRackCLI.Rack;
    using Thorlabs.MotionControl.ModularRackUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the ModularBrushless device
    /// </summary>
    public class ModularBrushlessViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Creates the modular brushless motor.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        /// <returns>ModularRack.</returns>
        public static ModularRack CreateModularBrushlessMotor(string serialNo)
        {
            // Wraps the rack factory so it fits the serial-number-only factory that DeviceModel
            // takes below. The fixed first argument is passed through as it stands.
            return ModularRack.CreateModularRack(54, serialNo);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModularBrushlessViewModel" /> class.
        /// </summary>
        public ModularBrushlessViewModel() :
            base(new DeviceModel(new List<int>() { ModularRack.ModularRackPrefix }, CreateModularBrushlessMotor), 2, "ModularRack.Brushless - Unloaded")
        {
        }

        /// <summary>
        /// Creates the user control.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="largeView">if set to <c>true</c> [large view].</param>
        /// <param name="deviceViewModel">The device view model.</param>
        /// <returns>DeviceUserControl.</returns>
        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // Builds the small or large brushless panel for one slot of the modular rack. In the
            // default unchecked context the int channel is narrowed to short, so 65537 would
            // become 1.
            DeviceUserControl control;
            if (!largeView)
            {
                // Both branches pass UseDeviceSettings, so the small and large panels start from
                // the same settings option.
                control = ModularRackUI.CreateBrushlessMotorSmallView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = ModularRackUI.CreateBrushlessMotorLargeView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;

            // for our external consumers.
            ModularBrushlessMotor = Device.GetBrushlessChannel((short)channel);
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public ModularRack Device { get { return _model.Device as ModularRack; } }
        /// <summary>
        /// Gets the modular brushless motor.
        /// </summary>
        /// <value>The modular brushless motor.</value>
        /// <remarks>This can then be used to interact with the hardware if required.</remarks>
        public BrushlessMotorChannel ModularBrushlessMotor { get; private set; }
        /// <summary>
        /// Gets the generic brushless motor.
        /// </summary>
        /// <value>The generic brushless motor.</value>
        /// <remarks>This can then be used to interact with the hardware if required.</remarks>
        public Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.GenericAdvancedMotorCLI GenericBrushlessMotor { get { return ModularBrushlessMotor; } }
    }
}
