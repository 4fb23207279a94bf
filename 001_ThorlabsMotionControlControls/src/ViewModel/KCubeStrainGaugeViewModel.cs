#region Using directives
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.KCube.StrainGaugeUI;
#endregion
namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Panel for the KCube strain gauge, a device with one channel.
    /// </summary>
    public class KCubeStrainGaugeViewModel : DeviceBaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Accepts the single type ID in the list and uses its factory to open the device. The
        /// default title is shown while nothing is loaded.
        /// </summary>
        public KCubeStrainGaugeViewModel() : base(new DeviceModel(new List<int> { KCubeStrainGauge.DevicePrefix }, KCubeStrainGauge.CreateKCubeStrainGauge), 1, "KCube.StrainGauge - Unloaded") 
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
                // These factories take no channel argument, so the channel passed in is ignored
                // for this one-channel device.
                view = KCubeStrainGaugeUI.CreateSmallView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }
            else
            {
                view = KCubeStrainGaugeUI.CreateLargeView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }

            // The out value becomes the base class's _deviceViewModel. Title, ToggleSize and
            // device information all read from it.
            deviceViewModel = view.DeviceViewModel;

            return view;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Device reference of type KCubeStrainGauge.
        /// </summary>
        public KCubeStrainGauge Device
        {
            // Null if no device is open or the opened device is not a KCubeStrainGauge.
            get { return _model.Device as KCubeStrainGauge; }
        }
        #endregion
    }
}
