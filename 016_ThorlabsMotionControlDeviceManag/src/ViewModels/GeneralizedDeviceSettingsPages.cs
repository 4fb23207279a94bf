using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// A named page of settings panels over any settings object.
    /// </summary>
    public class GeneralizedDeviceSettingsPages : SettingsPages<IDeviceSettingsBase>
    {
        public GeneralizedDeviceSettingsPages(string name, List<SettingsBaseViewModel<IDeviceSettingsBase>> list)
            : base(name, list)
        {
        }
    }
}
