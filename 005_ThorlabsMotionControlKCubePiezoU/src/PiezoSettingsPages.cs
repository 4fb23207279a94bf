/*
 * Names a settings page typed to piezo device settings, created either empty or with its list of
 * view models. Both constructors pass straight to the generic base.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class PiezoSettingsPages : SettingsPages<IPiezoDeviceSettings>
    {
        public PiezoSettingsPages(string name) : base(name)
        { }

        public PiezoSettingsPages(string name, List<SettingsBaseViewModel<IPiezoDeviceSettings>> list) : base(name, list)
        { }
    }
}
