/*
 * Holds the laser diode input source setting for the Advanced page. A table of input source values
 * with their descriptions is built once, in the constructor. Loading copies the device value into
 * InputSource and marks the item valid; saving writes it back.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using static Thorlabs.MotionControl.KCube.LaserDiodeCLI.InputSourceSettings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// ViewModel for the Source settings.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.LaserSettingsViewModel" />
    public class InputSourceSettingsViewModel : LaserSettingsViewModel
    {
        /// <summary>
        /// Input Source
        /// </summary>
        private LaserDiodeInputSourceFlags _inputSource;

        /// <summary>
        /// Maps each input source flag to its description text; the constructor fills it.
        /// </summary>
        private Dictionary<LaserDiodeInputSourceFlags, string> _inputSources =
            new Dictionary<LaserDiodeInputSourceFlags, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceSettingsViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public InputSourceSettingsViewModel(IEditableSource owner)
            : base(owner,false)
        {
            InputSources = EnumAttribute.EnumDescriptions<LaserDiodeInputSourceFlags>();
        }

        #region Methods

        /// <summary>
        /// Retrieves the setting.
        /// </summary>
        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // The item stays invalid if the InputSource section is missing, so the page's
            // PutSettings and Reset skip it.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);
            if (deviceSettings.InputSource != null)
            {
                var settings = deviceSettings.InputSource;
                // _updateOwner is false only while the value is assigned, and that assignment runs
                // the setter's MarkAsModified call.
                _updateOwner = false;

                    InputSource = EnumAttribute.ValidateValue(settings.InputSource, LaserDiodeInputSourceFlags.EN);

                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.InputSource;
            if (settings != null)
            {
                // The backing field is written as it is, with no further checking here.
                settings.InputSource = _inputSource;
            }
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the available input sources.
        /// </summary>
        /// <value>
        /// The available input sources.
        /// </value>
        public Dictionary<LaserDiodeInputSourceFlags, string> InputSources
        {
            get { return _inputSources; }
            set
            {
                _inputSources = value;
                RaisePropertyChanged(() => InputSources);
            }
        }

        /// <summary>
        /// Input Source
        /// </summary>
        public LaserDiodeInputSourceFlags InputSource
        {
            get { return _inputSource; }
            set
            {
                _inputSource = value;
                // Every assignment raises the change and then calls MarkAsModified, and this
                // includes assignments made while loading.
                RaisePropertyChanged((() => InputSource));
                MarkAsModified();
            }
        }
        #endregion
    }
}
