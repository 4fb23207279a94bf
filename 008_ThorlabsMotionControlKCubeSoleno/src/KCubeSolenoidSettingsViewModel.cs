/*
 * Common base for solenoid settings pages: it ties each page to IKCubeSolenoidDeviceSettings and
 * passes its owner plus a fixed false to the base.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public abstract class KCubeSolenoidSettingsViewModel : SettingsBaseViewModel<IKCubeSolenoidDeviceSettings>
    {
        protected KCubeSolenoidSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }
    }
}
