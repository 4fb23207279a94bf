using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    /// <summary>
    ///     Class overriding the collection of settings page models with the ITECDeviceSettings interface
    /// </summary>
    /// <seealso cref="SettingsPages{T}" />
    public class TECSettingsPages : SettingsPages<ITECDeviceSettings>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TECSettingsPages" /> class.
        /// </summary>
        public TECSettingsPages(string name) : base(name)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TECSettingsPages"/> class.
        /// </summary>
        /// <param name="name">The name of the configuration.</param>
        /// <param name="list">The list.</param>
        public TECSettingsPages(string name, List<SettingsBaseViewModel<ITECDeviceSettings>> list) : base(name, list)
        {
        
        }
    }
}
