/*
 * Loads three on/off display options (normalise X and Y to the sum, show labels, overlay the sum
 * mask) from the GUI section of the device settings into bindable properties, and writes them
 * back. GetSettings first marks the model invalid and calls the base load. It then copies each
 * flag through its property with _updateOwner held false, restores the flag, and sets
 * ActiveSettings from the load option before setting IsValid. A null GUI section leaves IsValid
 * false. PutSettings copies the backing fields straight into the same section and does nothing
 * when that section is null.
 */
namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using DeviceManagerCLI;

    using DeviceManagerUI.ViewModels;

    using Tools.Common;

    using PositionAlignerCLI;

    public class GUISettingsViewModel : PositionAlignerSettingsViewModel
    {
        #region Public Constructors

        public GUISettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that a missing GUI section leaves the view model marked invalid
            // after the base load has run.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            GUISettings guiSettings = deviceSettings.GUI;
            if (guiSettings != null)
            {
                _updateOwner = false;
                NormalizeXYToSum = guiSettings.NormalizeXYToSum;
                DisplayLabels = guiSettings.DisplayLabels;
                OverlaySumMask = guiSettings.OverlaySumMask;

                _updateOwner = true;
                ActiveSettings = guiSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            GUISettings guiSettings = deviceSettings.GUI;
            if (guiSettings != null)
            {
                // The backing fields are written directly, so this step raises no change
                // notification and does not call MarkAsModified.
                guiSettings.NormalizeXYToSum = _normalizeXYToSum;
                guiSettings.DisplayLabels = _displayLabels;
                guiSettings.OverlaySumMask = _overlaySumMask;
            }
        }
        #endregion Public Methods

        #region Private Fields

        private bool _normalizeXYToSum;

        private bool _displayLabels;

        private bool _overlaySumMask;

        #endregion Private Fields

        #region Public Properties

        public bool NormalizeXYToSum
        {
            get
            {
                return _normalizeXYToSum;
            }
            set
            {
                _normalizeXYToSum = value;
                // Each of the three setters raises the notification and then calls MarkAsModified,
                // even when the new value equals the old one. During GetSettings these calls run
                // while _updateOwner is false.
                RaisePropertyChanged(() => NormalizeXYToSum);
                MarkAsModified();
            }
        }

        public bool DisplayLabels
        {
            get
            {
                return _displayLabels;
            }
            set
            {
                _displayLabels = value;
                RaisePropertyChanged(() => DisplayLabels);
                MarkAsModified();
            }
        }

        public bool OverlaySumMask
        {
            get
            {
                return _overlaySumMask;
            }
            set
            {
                _overlaySumMask = value;
                RaisePropertyChanged(() => OverlaySumMask);
                MarkAsModified();
            }
        }
        #endregion Public Properties
    }
}
