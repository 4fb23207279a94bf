/*
 * Typed settings page group for piezo device settings; both constructors pass the name, and
 * optionally a list of pages, straight to the generic base.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    public class PiezoSettingsPages : SettingsPages<IPiezoDeviceSettings>
    {
        public PiezoSettingsPages(string name)
            : base(name)
        { }

        public PiezoSettingsPages(string name, List<SettingsBaseViewModel<IPiezoDeviceSettings>> list)
            : base(name, list)
        { }
    }
}
