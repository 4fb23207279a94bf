/*
 * Ties a KCube inertial motor to the shared device view model. DeviceModel accepts either prefix
 * and creates the device through CreateKCubeInertialMotor, and Device reads it back by cast.
 * CreateUserControl builds the large or small view with file settings and returns the view's own
 * view model.
 */
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class KCubeInertialMotorViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// The two prefix constants share one factory.
        /// </summary>
        public KCubeInertialMotorViewModel() : base(new Model.DeviceModel(new System.Collections.Generic.List<int> { Thorlabs.MotionControl.KCube.InertialMotorCLI.KCubeInertialMotor.DevicePrefix_KIM001,
            Thorlabs.MotionControl.KCube.InertialMotorCLI.KCubeInertialMotor.DevicePrefix_KIM101 }, Thorlabs.MotionControl.KCube.InertialMotorCLI.KCubeInertialMotor.CreateKCubeInertialMotor), 1, "KCube.InertialMotor - Unloaded")
        {
            
        }

        public Thorlabs.MotionControl.KCube.InertialMotorCLI.KCubeInertialMotor Device
        {
            get { return _model.Device as Thorlabs.MotionControl.KCube.InertialMotorCLI.KCubeInertialMotor; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            // The channel argument is unused, and no channel object is kept for this device.
            var retVal = largeView ? KCube.InertialMotorUI.KCubeInertialMotorUI.CreateLargeView(Device, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : KCube.InertialMotorUI.KCubeInertialMotorUI.CreateSmallView(Device, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        }
    }
}
