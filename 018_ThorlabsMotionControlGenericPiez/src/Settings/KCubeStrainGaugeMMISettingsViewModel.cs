/*
 * Edits the front-panel display settings of a K-Cube strain-gauge device: full intensity, the
 * timeout before dimming and the dimmed intensity. GetSettings builds one up-down editor per value
 * from the device's MMI section. It also listens to the intensity editor, so that every change
 * reruns UpdateValues, which keeps the dim level no higher than the full level and hides the dim
 * options at zero intensity. PutSettings copies the editors back, storing a timeout of zero when
 * dimming is off. Settings without the MMI interface bring an error box on load and are skipped on
 * save.
 */
using System;
using System.ComponentModel;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Class KCubeStrainGaugeMMISettingsViewModel.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings.PiezoSettingsBaseViewModel&lt;Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge.ICommonStrainGaugeDeviceSettings&gt;" />
    public class KCubeStrainGaugeMMISettingsViewModel : PiezoSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        #region Fields

        private IntegerUpDownViewModel _displayIntensity;
        private IntegerUpDownViewModel _displayTimeout;
        private IntegerUpDownViewModel _displayDimIntensity;
        private bool _displayDimEnable;
        /// <summary>
        /// True only while full intensity is above zero; set by UpdateValues.
        /// </summary>
        private bool _showDimSettings;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeStrainGaugeMMISettingsViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public KCubeStrainGaugeMMISettingsViewModel(IEditableSource owner) : base(owner)
        {
        }

        #endregion Constructor

        #region Methods

        /// <inheritdoc />
        public override void GetSettings(ICommonStrainGaugeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;

            // The settings must implement the MMI interface; otherwise an error box is shown and
            // IsValid remains false.
            var settings = deviceSettings as IKCubeStrainGaugeMMISettings;

            if (settings == null)
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
                return;
            }

            var mmi = settings.MMISettings;
            _updateOwner = false;

            // Ranges: intensity 0 to 100 %, timeout 1 to 480 min and dim intensity 0 to 10 %, all
            // in steps of 1.
            DisplayIntensity = new IntegerUpDownViewModel(_owner, mmi.DisplayIntensity, 0, 100, 1, "%");
            // Subscribed before the dim editor is created, so on the first load the handler may
            // run while DisplayDimIntensity is still null.
            DisplayIntensity.PropertyChanged += DisplayIntensity_PropertyChanged;

            DisplayTimeout = new IntegerUpDownViewModel(_owner, mmi.DisplayTimeout, 1, 480, 1, "min");
            DisplayDimIntensity = new IntegerUpDownViewModel(_owner, mmi.DisplayDimIntensity, 0, 10, 1, "%");

            // Called once here because the handler only reacts to later changes. It sets
            // ShowDimSettings and clamps the loaded dim level.
            UpdateValues();

            // A stored timeout of zero reads as dimming off. This must follow the creation of
            // DisplayTimeout, because the setter reads its value and would meet a null field on
            // the first load.
            DisplayDimEnable = mmi.DisplayTimeout > 0;

            _updateOwner = true;

            ActiveSettings = mmi.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// Example: intensity 6 with dim level 8 gives a dim maximum of 6 and a dim value of 6.
        /// Intensity 50 gives a maximum of 10. Intensity 0 hides the dim settings and sets the
        /// maximum back to 10.
        /// </summary>
        private void UpdateValues()
        {
            ShowDimSettings = DisplayIntensity.Value > 0;

            if (ShowDimSettings)
            {
                DisplayDimIntensity.MaxValue = Math.Min(10, DisplayIntensity.Value);
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, DisplayDimIntensity.MaxValue);
            }
            else
            {
                DisplayDimIntensity.MaxValue = 10;
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, 10);
            }
        }

        private void DisplayIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler runs for any property change on the intensity editor, not only its
            // value.
            if (DisplayDimIntensity != null && DisplayIntensity != null)
            {
                UpdateValues();
            }
        }

        /// <inheritdoc />
        public override void PutSettings(ICommonStrainGaugeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as IKCubeStrainGaugeMMISettings;

            if (settings == null)
            {
                return;
            }

            var mmi = settings.MMISettings;
            mmi.DisplayIntensity = DisplayIntensity.Value;

            // Dim values are taken from the editors only when intensity is above zero. With zero
            // intensity the editors are ignored, and the fixed values 10 and 2 are written for
            // timeout and dim level.
            if (mmi.DisplayIntensity > 0)
            {
                // Dimming off is stored as a timeout of 0, the same value GetSettings reads back
                // as disabled.
                mmi.DisplayTimeout = DisplayDimEnable ? DisplayTimeout.Value : 0;
                mmi.DisplayDimIntensity = DisplayDimIntensity.Value;
            }
            else
            {
                mmi.DisplayTimeout = 10;
                mmi.DisplayDimIntensity = 2;
            }
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the display intensity.
        /// </summary>
        /// <value>The display intensity.</value>
        public IntegerUpDownViewModel DisplayIntensity
        {
            get { return _displayIntensity; }
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }

        /// <summary>
        /// Gets or sets the display timeout.
        /// </summary>
        /// <value>The display timeout.</value>
        public IntegerUpDownViewModel DisplayTimeout
        {
            get { return _displayTimeout; }
            set
            {
                _displayTimeout = value;
                RaisePropertyChanged(() => DisplayTimeout);
            }
        }

        /// <summary>
        /// Gets or sets the display dim intensity.
        /// </summary>
        /// <value>The display dim intensity.</value>
        public IntegerUpDownViewModel DisplayDimIntensity
        {
            get { return _displayDimIntensity; }
            set
            {
                _displayDimIntensity = value;
                RaisePropertyChanged(() => DisplayDimIntensity);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the [display dim enable].
        /// </summary>
        /// <value><c>true</c> if [display dim enable]; otherwise, <c>false</c>.</value>
        public bool DisplayDimEnable
        {
            get { return _displayDimEnable; }
            set
            {
                _displayDimEnable = value;
                RaisePropertyChanged(() => DisplayDimEnable);

                // Enabling dimming with a zero timeout sets the timeout to 10, so the saved value
                // is not 0, which would read back as disabled.
                if (_displayDimEnable && _displayTimeout.Value == 0)
                {
                    DisplayTimeout.Value = 10;
                }

                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show dim settings].
        /// </summary>
        /// <value><c>true</c> if [show dim settings]; otherwise, <c>false</c>.</value>
        public bool ShowDimSettings
        {
            get { return _showDimSettings; }
            set
            {
                _showDimSettings = value;
                RaisePropertyChanged(() => ShowDimSettings);
            }
        }

        #endregion Properties
    }
}
