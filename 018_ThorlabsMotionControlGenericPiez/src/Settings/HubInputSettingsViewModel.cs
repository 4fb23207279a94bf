/*
 * Lets the user pick the hub's analogue input mode from a list of enum descriptions and moves that
 * choice between the view model and a piezo device's hub input source section. The description
 * dictionary is built once, in the constructor. GetSettings then loads and validates the stored
 * mode, and PutSettings writes the current mode back. Both methods use an as-cast and a null
 * check, so devices without a hub input section are passed over without an exception. In that case
 * GetSettings leaves IsValid false.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using HubAnalogueModes = Thorlabs.MotionControl.GenericPiezoCLI.Settings.HubInputSourceSettings.HubAnalogueModes;

    /// <summary>
    /// Provides view support for setting the input source
    /// </summary>
    public class HubInputSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        private HubAnalogueModes _hubMode;
        private Dictionary<HubAnalogueModes, string> _hubModes;

        #endregion Fields

        public HubInputSettingsViewModel(IEditableSource owner)
            : base(owner)
        {
            // The dictionary maps each HubAnalogueModes value to its description string;
            // GetSettings does not rebuild it.
            HubModes = EnumAttribute.EnumDescriptions<HubAnalogueModes>();
        }

        /// <summary>
        /// Extracts settings from interface
        /// </summary>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // The as-cast yields null for settings that lack the hub interface, and that skips the
            // whole load.
            IHubInputSourceDeviceSettings hubInputSourceDeviceSettings = deviceSettings as IHubInputSourceDeviceSettings;

            if (hubInputSourceDeviceSettings != null)
            {
                HubInputSourceSettings hubInputSource = hubInputSourceDeviceSettings.HubInputSource;

                if (hubInputSource != null)
                {
                    // _updateOwner is cleared only around the HubMode assignment and set back to
                    // true right after it.
                    _updateOwner = false;
                    // AnalogueCh1 is passed as the fallback for a stored mode that does not
                    // validate.
                    HubMode = EnumAttribute.ValidateValue<HubAnalogueModes>(hubInputSource.HubMode, HubAnalogueModes.AnalogueCh1);
                    _updateOwner = true;

                    ActiveSettings = hubInputSource.IsActiveSettings(settingsLoadOption);

                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Uses viewmodel to set parameter to the interface
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IHubInputSourceDeviceSettings hubInputSourceDeviceSettings = deviceSettings as IHubInputSourceDeviceSettings;

            if (hubInputSourceDeviceSettings != null)
            {
                HubInputSourceSettings hubInputSource = hubInputSourceDeviceSettings.HubInputSource;

                if (hubInputSource != null)
                {
                    // This writes whatever HubMode holds, which is the validated loaded value
                    // unless it has been changed since.
                    hubInputSource.HubMode = HubMode;
                }
            }
        }

        public Dictionary<HubAnalogueModes, string> HubModes
        {
            get { return _hubModes; }
            set { _hubModes = value; RaisePropertyChanged(() => HubModes); }
        }

        public HubAnalogueModes HubMode
        {
            get { return _hubMode; }
            // MarkAsModified runs on every assignment, including the one GetSettings makes while
            // loading.
            set { _hubMode = value; RaisePropertyChanged(() => HubMode); MarkAsModified(); }
        }
    }
}
