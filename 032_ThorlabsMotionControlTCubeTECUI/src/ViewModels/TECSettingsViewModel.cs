/*
 * Common base for the TEC settings pages, fixing the settings type to ITECDeviceSettings and
 * passing false to the base constructor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public abstract class TECSettingsViewModel : SettingsBaseViewModel<ITECDeviceSettings>
    {

        protected TECSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

    }
}
