using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels
{
    /// <summary>
    /// Settings of the strain gauge cube: the reading shown and the force calibration on the
    /// "Settings" page, the front panel and trigger ports on the "Advanced" page.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        public override List<SettingsPages<ICommonStrainGaugeDeviceSettings>> BuildPageStructure(IEditableSource owner)
        {
            return new List<SettingsPages<ICommonStrainGaugeDeviceSettings>>
            {
                new SettingsPages<ICommonStrainGaugeDeviceSettings>("Settings", new List<SettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>>
                {
                    new DisplayModeSettingsViewModel(owner),
                    new AnalogueOutputSettingsViewModel(owner),
                    new ForceCalibSettingsViewModel(owner)
                }),
                new SettingsPages<ICommonStrainGaugeDeviceSettings>("Advanced", new List<SettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>>
                {
                    new KCubeStrainGaugeMMISettingsViewModel(owner),
                    new KCubeStrainGaugeTriggerConfigViewModel(owner)
                })
            };
        }
    }
}
