/*
 * Contract for a settings dialog view model. It exposes save, OK, cancel, device-settings and
 * reload commands, and settable factories for opening device settings and closing the dialog. It
 * also holds state for the actuator name, the displayed settings name and the base settings. Flags
 * record whether settings are defined, which settings are shown, edited or modified, and whether
 * saving is allowed.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public interface ISettingsViewModel
    {
        ICommand ClickSaveCommand { get; }
        ICommand ClickOKCommand { get; }
        ICommand ClickCancelCommand { get; }
        ICommand ClickDeviceSettingsCommand { get; }
        ICommand ClickReloadSettingsCommand { get; }
        IDeviceSettingsFactory DeviceSettingsFactory { get; set; }
        IDialogCloseFactory DialogCloseFactory { get; set; }
        object DataContext { get; }

        bool ShowCurrentSettings { get; set; }
        string ActuatorName { get; set; }
        string SettingsNameDisplay { get; set; }
        bool HasDefinedSettings { get; set; }
        bool DeviceSettingsEdited { get; set; } // if any of the settings tabs have opened
        bool CurrentSettingsModified { get; set; }
        bool SelectedSettingsModified { get; set; }
        bool CurrentSettingsEdited { get; set; } // if the tab has been opened
        bool SelectedSettingsEdited { get; set; } // if the tab has been opened
        bool CanSave { get; set; }
        string SettingsBasedOn { get; set; }
        string SettingsBasedOnTag { get; set; }
    }
}
