/*
 * Maps a piezo device's input source setting to a selected PiezoInputSourceFlags value and a
 * dictionary of choices shown beside it. The choices come either from a caller's dictionary or
 * from the descriptions of every flag value, and are fixed at construction. GetSettings validates
 * and loads the stored source and records whether the section is active for the load option.
 * PutSettings writes the selected value back. Unlike the hub view model, both methods cast
 * directly to IInputSourceDeviceSettings.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using PiezoInputSourceFlags = Thorlabs.MotionControl.GenericPiezoCLI.Settings.InputSourceSettings.PiezoInputSourceFlags;

    /// <summary>
    /// Provides view support for setting the input source
    /// </summary>
    public class InputSourceSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        private PiezoInputSourceFlags _inputSource;
        private Dictionary<PiezoInputSourceFlags, string> _inputSources;

        /// <summary>
        /// The offered choices are exactly the dictionary the caller supplies.
        /// </summary>
        public InputSourceSettingsViewModel(IEditableSource owner, Dictionary<PiezoInputSourceFlags, string> dictionary)
            : base(owner)
        {
            InputSources = dictionary;
        }

        #endregion Fields

        /// <summary>
        /// Offers every PiezoInputSourceFlags value with its description.
        /// </summary>
        public InputSourceSettingsViewModel(IEditableSource owner)
            : base(owner)
        {
            InputSources = EnumAttribute.EnumDescriptions<PiezoInputSourceFlags>();
        }

        /// <summary>
        /// Extracts settings from interface
        /// </summary>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // This is a direct cast, so settings without IInputSourceDeviceSettings throw
            // InvalidCastException instead of being skipped.
            InputSourceSettings inputSource = ((IInputSourceDeviceSettings)deviceSettings).InputSource;

            if (inputSource != null)
            {
                _updateOwner = false;
                // SoftwareOnly is passed as the fallback for a stored source that does not validate. The
                // setter's MarkAsModified call runs here too.
                InputSource = EnumAttribute.ValidateValue<PiezoInputSourceFlags>(inputSource.InputSource, PiezoInputSourceFlags.SoftwareOnly);
                _updateOwner = true;

                // ActiveSettings is updated only when the section exists; a null section leaves
                // its previous value in place.
                ActiveSettings = inputSource.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }

        /// <summary>
        /// Uses viewmodel to set parameter to the interface
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            InputSourceSettings inputSource = ((IInputSourceDeviceSettings)deviceSettings).InputSource;

            if (inputSource != null)
            {
                // This reads a value property rather than a child editor, so it does not throw
                // before any GetSettings call; in that case it writes the enum's zero value.
                inputSource.InputSource = InputSource;
            }
        }

        #region Properties

        public Dictionary<PiezoInputSourceFlags, string> InputSources
        {
            get { return _inputSources; }
            set { _inputSources = value; RaisePropertyChanged(() => InputSources); }
        }

        public PiezoInputSourceFlags InputSource
        {
            get { return _inputSource; }
            // As with HubMode, MarkAsModified runs on every assignment, not only on user edits.
            set { _inputSource = value; RaisePropertyChanged(() => InputSource); MarkAsModified(); }
        }

        #endregion
    }
}
