/*
 * Exposes the shared display settings page for devices that use piezo device settings, adding
 * nothing to the generic base beyond fixing its settings type.
 */
using System.Diagnostics.CodeAnalysis;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class PiezoDisplaySettingsViewModel : DisplaySettingsViewModel<IPiezoDeviceSettings>
    {
        public PiezoDisplaySettingsViewModel(IEditableSource owner) : base(owner)
        {
        }
    }
}
