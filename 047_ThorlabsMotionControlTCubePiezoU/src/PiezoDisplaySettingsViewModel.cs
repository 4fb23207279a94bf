/*
 * Fixes the generic display settings view model to piezo device settings and passes the editable
 * owner to the base without adding behaviour.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    public class PiezoDisplaySettingsViewModel : DisplaySettingsViewModel<IPiezoDeviceSettings>
    {
        public PiezoDisplaySettingsViewModel(IEditableSource owner) : base(owner)
        {
        }
    }
}
