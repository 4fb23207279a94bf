#region Using directives
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI;
using Thorlabs.MotionControl.DeviceManagerUI;
#endregion
namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using IntegratedStepperMotorsUI = Thorlabs.MotionControl.IntegratedStepperMotorsUI.IntegratedStepperMotorsUI;

    /// <summary>
    /// Panel for integrated stepper motors. Unlike the other panels, the caller supplies the
    /// accepted type IDs and the display name, so one class serves several models.
    /// </summary>
    public class IntegratedStepperMotorViewModel : DeviceBaseViewModel
    {
        #region Constructor
        /// <summary>
        /// The ids list is handed to the model as given, and the name only forms the default title.
        /// For example, a name of "X" gives "X - Unloaded".
        /// </summary>
        public IntegratedStepperMotorViewModel(List<int> ids, string name) : base(new DeviceModel(ids, IntegratedStepperMotorsUI.CreateDevice), 1, $"{name} - Unloaded") 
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
                view = IntegratedStepperMotorsUI.CreateSmallView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }
            else
            {
                view = IntegratedStepperMotorsUI.CreateLargeView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }

            // The out value becomes the base class's _deviceViewModel. Title, ToggleSize and
            // device information all read from it.
            deviceViewModel = view.DeviceViewModel;

            return view;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Device reference of type IntegratedStepperMotor.
        /// </summary>
        public IntegratedStepperMotor Device
        {
            // Null when no device is open or when the opened device is not an
            // IntegratedStepperMotor.
            get { return _model.Device as IntegratedStepperMotor; }
        }
        #endregion
    }
}
