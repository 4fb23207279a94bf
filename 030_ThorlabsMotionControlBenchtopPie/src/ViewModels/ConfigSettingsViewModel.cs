using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    /// <summary>
    /// The SettingsViewModel collects the Settings Page viewmodels to provide the structure of the settings dialog.
    /// It is based on the IPiezoDeviceSettings interface, which is passed to its base class.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        /// <summary>
        /// Instantiate the settings class to the generic one for the default implementation
        /// </summary>
        public ConfigSettingsViewModel(PiezoSettingsOptions options)
        {
            Options = options;
        }

        /// <summary>
        /// Gets the piezo settings options.
        /// </summary>
        /// <value>The options.</value>
        public PiezoSettingsOptions Options
        {
            get;
            private set;
        }

        /// <summary>
        /// Provides a list of SettingsPages containing all visible viewmodels. Requires the panel owner
        /// as a parameter. Each viewmodel then refers to the owner for its settings.
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public override List<SettingsPages<IPiezoDeviceSettings>> BuildPageStructure(IEditableSource owner)
        {
            // Pages appear in the settings dialog in the order they are added, so "Control" comes
            // before "Advanced".
            List<SettingsPages<IPiezoDeviceSettings>> settingsPages = new List<SettingsPages<IPiezoDeviceSettings>>();
            // Every viewmodel on a page is given the same owner, which it refers to when reading
            // and writing its settings.
            SettingsPages <IPiezoDeviceSettings> settingsPage = new SettingsPages<IPiezoDeviceSettings>("Control", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
            {
                new FeedbackLoopSettingsViewModel(owner),
                new ControlSettingsViewModel(owner, Options.MaxTravel),
                new OutputVoltageSettingsViewModel(owner, Options.VariableMaxVoltage, true)
            });
            settingsPages.Add(settingsPage);

            // The same local is reused for the second page; the first page object is already held
            // by the list, so replacing the reference does not lose it.
            settingsPage = new SettingsPages<IPiezoDeviceSettings>("Advanced", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
            {
                new InputSourceSettingsViewModel(owner),
                new ForceCalibSettingsViewModel(owner, Options.FirmwareVersion.Major > 0)
            });
            settingsPages.Add(settingsPage);

            return settingsPages;
        }
    }
}
