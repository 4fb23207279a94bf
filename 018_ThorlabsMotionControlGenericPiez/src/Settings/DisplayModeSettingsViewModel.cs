/*
 * Binds a strain-gauge device's display mode to an editable page. The constructor fills
 * DisplayModes with each TSGDisplayModes value and its description for a selector. GetSettings
 * copies the stored mode into DisplayMode, and PutSettings writes it back. Both methods act only
 * when the device settings carry a DisplayMode section, so a device without one leaves the page
 * invalid and its settings untouched.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Class DisplayModeSettingsViewModel.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings.PiezoSettingsBaseViewModel&lt;Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge.ICommonStrainGaugeDeviceSettings&gt;" />
    public class DisplayModeSettingsViewModel : PiezoSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        #region Fields

        /// <summary>
        /// Currently selected mode, which PutSettings copies into the device section.
        /// </summary>
        private DisplayModeSettings.TSGDisplayModes _displayMode;
        /// <summary>
        /// Maps each mode to its display text; it is built once in the constructor and not rebuilt
        /// by GetSettings.
        /// </summary>
        private Dictionary<DisplayModeSettings.TSGDisplayModes, string> _displayModes;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayModeSettingsViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public DisplayModeSettingsViewModel(IEditableSource owner) : base(owner)
        {
            DisplayModes = EnumAttribute.EnumDescriptions<DisplayModeSettings.TSGDisplayModes>();
        }

        #endregion Constructor

        #region Methods

        /// <inheritdoc />
        public override void GetSettings(ICommonStrainGaugeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so the page reads as invalid unless a display mode section is found
            // below. The base call runs before this class reads its own section.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            var displayModeSettings = deviceSettings.DisplayMode;

            if (displayModeSettings != null)
            {
                // The flag stays false while the loaded value passes through the DisplayMode
                // setter, which calls MarkAsModified, and is set back once loading is done.
                _updateOwner = false;

                // Position is the fallback passed for the stored mode.
                DisplayMode = EnumAttribute.ValidateValue(displayModeSettings.DisplayMode, DisplayModeSettings.TSGDisplayModes.Position);

                _updateOwner = true;

                // Whether this section counts as active is decided by the section itself for the
                // load option passed in.
                ActiveSettings = displayModeSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <inheritdoc />
        public override void PutSettings(ICommonStrainGaugeDeviceSettings deviceSettings)
        {
            var displayModeSettings = deviceSettings.DisplayMode;

            // With no section nothing is written, and the chosen mode is dropped.
            if (displayModeSettings != null)
            {
                displayModeSettings.DisplayMode = DisplayMode;
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the display modes.
        /// </summary>
        /// <value>The display modes.</value>
        public Dictionary<DisplayModeSettings.TSGDisplayModes, string> DisplayModes
        {
            get { return _displayModes; }
            set
            {
                _displayModes = value;
                RaisePropertyChanged(() => DisplayModes);
            }
        }

        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        /// <value>The display mode.</value>
        public DisplayModeSettings.TSGDisplayModes DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;
                RaisePropertyChanged(() => DisplayMode);
                // Every assignment calls this, including the one made during GetSettings.
                MarkAsModified();
            }
        }

        #endregion Properties
    }
}
