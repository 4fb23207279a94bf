/*
 * Common base for solenoid settings view models, fixing the generic settings type and passing
 * false as the base constructor's second argument.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidCLI;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public abstract class TCubeSolenoidSettingsViewModel : SettingsBaseViewModel<ITCubeSolenoidDeviceSettings>
    {
        protected TCubeSolenoidSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }
    }
}
