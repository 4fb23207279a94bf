/*
 * Ties a KCube laser diode to the shared device view model. DeviceModel creates it from a single
 * prefix, Device reads it back by cast, and CreateUserControl builds the chosen view with file
 * settings and passes out its view model.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class KCubeLaserDiodeViewModel : DeviceBaseViewModel
    {
        public KCubeLaserDiodeViewModel() :
            base(new DeviceModel(new List<int> { KCubeLaserDiodeCLI.Cube_DevicePrefix }, KCubeLaserDiode.CreateKCubeLaserDiode), 1, "KCube.LaserDiode - Unloaded")
        {
            
        }

        public KCubeLaserDiode Device
        {
            // The as cast gives null before a device is created.
            get { return _model.Device as KCubeLaserDiode; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The channel argument is ignored, since the view takes only the device.
            DeviceUserControl retVal = largeView ? KCubeLaserDiodeUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : KCubeLaserDiodeUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    } 
}
