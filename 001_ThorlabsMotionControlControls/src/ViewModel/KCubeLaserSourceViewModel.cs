/*
 * Ties a KCube laser source to the shared device view model. One prefix and CreateKCubeLaserSource
 * are handed to DeviceModel, Device reads the instance back by cast, and CreateUserControl returns
 * the selected view together with its view model.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using Thorlabs.MotionControl.KCube.LaserSourceUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class KCubeLaserSourceViewModel : DeviceBaseViewModel
    {
        public KCubeLaserSourceViewModel() :
            base(new DeviceModel(new List<int> { KCubeLaserSourceCLI.Cube_DevicePrefix }, KCubeLaserSource.CreateKCubeLaserSource), 1, "KCube.LaserSource - Unloaded")
        {
            
        }

        public KCubeLaserSource Device
        {
            // The property is null until the model holds a KCubeLaserSource.
            get { return _model.Device as KCubeLaserSource; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // No channel is read here, and file settings are used for either view.
            var retVal = largeView ? KCubeLaserSourceUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : KCubeLaserSourceUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    }
}
