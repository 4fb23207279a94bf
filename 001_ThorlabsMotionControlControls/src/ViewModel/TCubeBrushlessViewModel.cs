#region Using directives
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI;
#endregion
namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Panel for the TCube brushless motor, a device with one channel.
    /// </summary>
    public class TCubeBrushlessViewModel : DeviceBaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Accepts only the single type ID in the list and uses its factory to open the device. The
        /// default title is shown until a device is created.
        /// </summary>
        public TCubeBrushlessViewModel() : base(new DeviceModel(new List<int> { TCubeBrushlessMotor.DevicePrefix }, TCubeBrushlessMotor.CreateTCubeBrushlessMotor), 1, "TCube.Brushless - Unloaded") 
        {}
        #endregion
        #region Methods
        /// <summary>
        /// Creates a new user control specific to this device. Returns the user control to be displayed and the device view model.
        /// </summary>
        /// <param name="channel">Device channel, one indexed.</param>
        /// <param name="largeView">A boolean value to determine if the user control is the small or large view.</param>
        /// <param name="deviceViewModel">The IDeviceViewModel of device user control.</param>
        /// <returns>A DeviceUserControl.</returns>
        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            DeviceUserControl view;

            if (largeView == false)
            {
                // The channel argument is not used because the factory has no channel parameter.
                view = TCubeBrushlessMotorUI.CreateSmallView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }
            else
            {
                view = TCubeBrushlessMotorUI.CreateLargeView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }

            // The out value becomes the base class's _deviceViewModel. Title, ToggleSize and
            // device information all read from it.
            deviceViewModel = view.DeviceViewModel;

            return view;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Device reference of type TCubeBrushlessMotor.
        /// </summary>
        public TCubeBrushlessMotor Device
        {
            // Null when no device is open or when the model's device is of another type.
            get { return _model.Device as TCubeBrushlessMotor; }
        }
        #endregion
    }
}
