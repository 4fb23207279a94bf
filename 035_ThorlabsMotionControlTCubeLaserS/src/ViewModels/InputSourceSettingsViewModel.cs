namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;
    using System.Collections.Generic;

    /// <summary>
    /// InputSourceSettingsViewModel
    /// </summary>
    public class InputSourceSettingsViewModel : LaserSettingsViewModel
    {
        private InputSourceSettings.LaserSourceInputSourceFlags _inputSource;
        private Dictionary<InputSourceSettings.LaserSourceInputSourceFlags, string> _inputSources;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The Owner editable source.</param>
        public InputSourceSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
            InputSources = EnumAttribute.EnumDescriptions<InputSourceSettings.LaserSourceInputSourceFlags>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the input sources.
        /// </summary>
        /// <value>
        /// The  input sources.
        /// </value>
        public Dictionary<InputSourceSettings.LaserSourceInputSourceFlags, string> InputSources
        {
            get
            {
                return _inputSources;
            }
            set
            {
                _inputSources = value;
                RaisePropertyChanged(() => InputSources);
            }
        }

        /// <summary>
        /// Gets or sets the current input source.
        /// </summary>
        /// <value>
        /// The  input source
        /// </value>
        public InputSourceSettings.LaserSourceInputSourceFlags InputSource
        {
            get
            {
                return _inputSource;
            }
            set
            {
                _inputSource = value;
                RaisePropertyChanged(() => InputSource);
                MarkAsModified();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false if the device settings carry no input-source section, marking this page
            // as unusable.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.InputSource;
            if (settings != null)
            {
                // Suppresses owner notification while loading so that the InputSource setter's
                // MarkAsModified is not treated as a user edit.
                _updateOwner = false;
                InputSource = settings.InputSource;
                _updateOwner = true;
                // Taken from the load option so the page reflects whether these are the active
                // settings.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            // Leaves the device settings untouched when they have no input-source section.
            var settings = deviceSettings.InputSource;
            if (settings != null)
            {
                settings.InputSource = InputSource;
            }
        }

        #endregion

    }
}
