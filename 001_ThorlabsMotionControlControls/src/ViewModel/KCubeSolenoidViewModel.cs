/*
 * Ties a KCube solenoid to the shared device view model. DeviceModel accepts one prefix and
 * CreateKCubeSolenoid, Device reads the instance back by cast, and CreateUserControl returns the
 * large or small view built with file settings.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.SolenoidUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class KCubeSolenoidViewModel : DeviceBaseViewModel
    {
        public KCubeSolenoidViewModel() :
            base(new DeviceModel(new List<int> { KCubeSolenoid.DevicePrefix }, KCubeSolenoid.CreateKCubeSolenoid), 1, "KCube.Solenoid - Unloaded")
        {
            
        }

        public KCubeSolenoid Device
        {
            // The property is null until a KCubeSolenoid has been created.
            get { return _model.Device as KCubeSolenoid; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The channel argument is ignored, and no channel state is stored.
            var retVal = largeView ? KCubeSolenoidUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : KCubeSolenoidUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    } 
}
