/*
 * Ties a KCube position aligner to the shared device view model. DeviceModel creates the device
 * from one prefix, Device casts it back, and CreateUserControl builds the chosen view with file
 * settings, passing out its view model without keeping any channel.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class KCubePositionAlignerViewModel : DeviceBaseViewModel
    {
        public KCubePositionAlignerViewModel() :
            base(new DeviceModel(new List<int> { KCubePositionAligner.DevicePrefixKPA101 }, KCubePositionAligner.CreateKCubePositionAligner), 1, "KCube PositionAligner - Unloaded")
        {
            
        }

        public KCubePositionAligner Device
        {
            // The as cast gives null while nothing or another type is loaded.
            get { return _model.Device as KCubePositionAligner; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The channel argument is unused for this single-unit device.
            var retVal = largeView ? KCubePositionAlignerUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : KCubePositionAlignerUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    } 
}
