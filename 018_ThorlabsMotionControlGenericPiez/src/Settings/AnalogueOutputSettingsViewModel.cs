/*
 * Edits which analogue output mode a strain gauge piezo device uses, as one item on a settings
 * page. The constructor fills AnalogueOutputs with every mode of the enum paired with its
 * description, so a view can list them. GetSettings copies the mode from the device's AnalogOutput
 * section into AnalogueOutput, and PutSettings writes the chosen mode back. When that section is
 * null, both leave the settings alone and GetSettings leaves IsValid false.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public class AnalogueOutputSettingsViewModel : PiezoSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        #region Fields

        private AnalogOutputSettings.TSGHubAnalogueModes _analogueOutput;

        private Dictionary<AnalogOutputSettings.TSGHubAnalogueModes, string> _analogueOutputs;

        #endregion Fields

        #region Constructors

        public AnalogueOutputSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            AnalogueOutputs = EnumAttribute.EnumDescriptions<AnalogOutputSettings.TSGHubAnalogueModes>();
        }

        #endregion Constructors

        #region Properties

        public Dictionary<AnalogOutputSettings.TSGHubAnalogueModes, string> AnalogueOutputs
        {
            get => _analogueOutputs;
            set
            {
                _analogueOutputs = value;
                RaisePropertyChanged(() => AnalogueOutputs);
            }
        }

        public AnalogOutputSettings.TSGHubAnalogueModes AnalogueOutput
        {
            get => _analogueOutput;
            set
            {
                _analogueOutput = value;
                RaisePropertyChanged(() => AnalogueOutput);
                // Every assignment marks the item modified, including the one GetSettings makes
                // while loading.
                MarkAsModified();
            }
        }

        #endregion Properties

        #region Methods

        public override void GetSettings(ICommonStrainGaugeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a device with no analogue output section ends up with an invalid
            // item that the page skips.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var analogOutput = deviceSettings.AnalogOutput;

            if (analogOutput != null)
            {
                // _updateOwner is held false only while the loaded value goes through the property
                // setter, then restored before anything else runs.
                _updateOwner = false;
                // HubChannel1 is passed to ValidateValue as the fallback mode alongside the
                // device's stored value.
                AnalogueOutput = EnumAttribute.ValidateValue(analogOutput.AnalogueOutput, AnalogOutputSettings.TSGHubAnalogueModes.HubChannel1);
                _updateOwner = true;

                ActiveSettings = analogOutput.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ICommonStrainGaugeDeviceSettings deviceSettings)
        {
            var analogOutput = deviceSettings.AnalogOutput;

            if (analogOutput != null)
            {
                // Only the mode is written; the rest of the section keeps whatever it already
                // held.
                analogOutput.AnalogueOutput = AnalogueOutput;
            }
        }

        #endregion Methods
    }
}
