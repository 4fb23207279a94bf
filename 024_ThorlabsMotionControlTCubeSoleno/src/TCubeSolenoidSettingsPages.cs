/*
 * Typed settings page for solenoid device settings, built from a name alone or from a name and its
 * list of settings view models; both constructors pass straight to the base.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public class TCubeSolenoidSettingsPages : SettingsPages<ITCubeSolenoidDeviceSettings>
    {
        public TCubeSolenoidSettingsPages(string name) :
            base(name)
        {
        }

        public TCubeSolenoidSettingsPages(string name, List<SettingsBaseViewModel<ITCubeSolenoidDeviceSettings>> list) : base(name, list)
        {
        }
    }
}
