/*
 * Abstract base for motherboard settings view models bound to IBBD30XMotherboardSettings; its one
 * constructor passes the owner, with false, to SettingsBaseViewModel and adds nothing else.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard
{
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
    using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
    using DeviceManagerUI.ViewModels;

    public abstract class BBD30XMotherboardSettingsViewModelBase : SettingsBaseViewModel<IBBD30XMotherboardSettings>
    {
        protected BBD30XMotherboardSettingsViewModelBase(IEditableSource owner)
            : base(owner, false)
        {
        }
    }
}
