/*
 * Abstract base for polarizer settings pages that binds the settings type to
 * IPolarizerDeviceSettings and always passes false as the base constructor's second argument.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public abstract class PolarizerSettingsViewModel : SettingsBaseViewModel<IPolarizerDeviceSettings>
    {
        #region Ctor

        protected PolarizerSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
        }

        #endregion
    }
}
