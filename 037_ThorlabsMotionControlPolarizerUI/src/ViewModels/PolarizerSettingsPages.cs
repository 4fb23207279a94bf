/*
 * Settings page collection typed to polarizer device settings; both constructors only pass the
 * page name, and optionally a list of settings view models, to the generic base.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;


namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class PolarizerSettingsPages : SettingsPages<IPolarizerDeviceSettings>
    {
        #region Overrides of SettingsPageViewModelBase

        public PolarizerSettingsPages(string name)
            : base(name)
        {

        }

        public PolarizerSettingsPages(string name, List<SettingsBaseViewModel<IPolarizerDeviceSettings>> list)
            : base(name, list)
        {
        }

        #endregion
    }
}
