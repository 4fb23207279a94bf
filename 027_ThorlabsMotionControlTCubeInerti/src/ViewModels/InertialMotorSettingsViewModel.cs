/*
 * A common base for the inertial motor settings pages. It binds them to
 * IInertialMotorDeviceSettings and passes the owner, with false, to the base.
 */
#region Using Directives

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;

#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public abstract class InertialMotorSettingsViewModel : SettingsBaseViewModel<IInertialMotorDeviceSettings>
    {
        protected InertialMotorSettingsViewModel(IEditableSource owner) : base(owner, false) { }
    }
}
