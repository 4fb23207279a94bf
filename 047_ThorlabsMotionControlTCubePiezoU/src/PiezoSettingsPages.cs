/*
 * A named group of settings pages typed to piezo device settings; both constructors pass straight
 * to the base, with or without an initial page list.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    public class PiezoSettingsPages : SettingsPages<IPiezoDeviceSettings>
    {
        public PiezoSettingsPages(string name) : base(name)
        {
        }

        public PiezoSettingsPages(string name, List<SettingsBaseViewModel<IPiezoDeviceSettings>> list) : base(name, list)
        {
        }
    }
}
