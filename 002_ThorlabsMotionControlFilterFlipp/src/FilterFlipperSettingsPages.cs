/*
 * Names a settings tab and groups the flipper's setting view models under it, passing the name and
 * optional list straight to SettingsPages. ConfigSettingsViewModel builds one such tab holding
 * both pin controls and the transit time control.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.FilterFlipperCLI;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    /// <summary>
    /// Class contains the Settings pages
    /// </summary>
    public class FilterFlipperSettingsPages : SettingsPages<IFilterFlipperDeviceSettings>
    {
        #region Constructor

        public FilterFlipperSettingsPages(string name) : base(name)
        {
        }

        public FilterFlipperSettingsPages(string name, List<SettingsBaseViewModel<IFilterFlipperDeviceSettings>> list) : base(name, list)
        {
        }

        #endregion
    }

}
