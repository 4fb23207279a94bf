/*
 * Common base for the flipper's setting controls, binding them to IFilterFlipperDeviceSettings and
 * passing the owner with false to SettingsBaseViewModel.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;


namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    public abstract class FilterFlipperSettingsViewModel : SettingsBaseViewModel<IFilterFlipperDeviceSettings>
    {
        protected FilterFlipperSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }
    }
}
