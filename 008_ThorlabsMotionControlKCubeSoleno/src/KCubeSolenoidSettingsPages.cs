/*
 * Gives solenoid settings a page collection typed to IKCubeSolenoidDeviceSettings, passing a name
 * and, optionally, an initial list of page view models straight to the SettingsPages base.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public class KCubeSolenoidSettingsPages : SettingsPages<IKCubeSolenoidDeviceSettings>
    {
        public KCubeSolenoidSettingsPages(string name)
            : base(name)
        {
        }

        public KCubeSolenoidSettingsPages(string name, List<SettingsBaseViewModel<IKCubeSolenoidDeviceSettings>> list)
            : base(name, list)
        {
        }
    }
}
