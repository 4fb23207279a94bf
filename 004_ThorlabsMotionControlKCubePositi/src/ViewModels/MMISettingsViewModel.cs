/*
 * Edits the MMI display settings: brightness, dimming timeout, dimmed brightness and whether
 * dimming is on. GetSettings builds three integer up-down models (intensity 0–100 %, timeout 1–480
 * min, dim intensity 0–10 %). It subscribes to changes on the intensity model, clamps the dim
 * intensity with UpdateValues and derives DisplayDimEnable from a non-zero stored timeout. Each
 * later change on the intensity model reruns UpdateValues, so the dim ceiling tracks the main
 * brightness. PutSettings writes the values back as shorts and encodes dimming that is switched
 * off as a timeout of zero.
 */
using System.ComponentModel;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using DeviceManagerCLI;

    using DeviceManagerUI.ViewModels;

    using Tools.Common;

    using PositionAlignerCLI;

    public class MMISettingsViewModel : PositionAlignerSettingsViewModel
    {
        #region Public Constructors

        public MMISettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        #endregion Protected Methods

        #region Public Methods

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            MMISettings mmiSettings = deviceSettings.MMI;
            if (mmiSettings != null)
            {
                _updateOwner = false;

                DisplayIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayIntensity, 0, 100, 1, "%");
                // Subscribed before DisplayDimIntensity is created below, which is why the handler
                // checks both models for null before using them.
                DisplayIntensity.PropertyChanged += DisplayIntensity_PropertyChanged;
                DisplayTimeout = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayTimeout, 1, 480, 1, "min");
                DisplayDimIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayDimIntensity, 0, 10, 1, "%");

                UpdateValues();
                // A stored timeout of 0 means dimming is off, so any positive stored timeout turns
                // the dimming option on.
                DisplayDimEnable = mmiSettings.DisplayTimeout > 0;

                _updateOwner = true;
                ActiveSettings = mmiSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Keeps the dimmed brightness no higher than the main brightness and never above 10. With
        /// intensity 6 and dim 8, ShowDimSettings becomes true, the ceiling drops to min(10, 6) = 6
        /// and dim is clamped to 6. With intensity 0 the dim options are hidden, the ceiling
        /// returns to 10 and dim is only clamped to 10.
        /// </summary>
        void UpdateValues()
        {
            ShowDimSettings = DisplayIntensity.Value > 0;

            if (ShowDimSettings)
            {
                DisplayDimIntensity.MaxValue = System.Math.Min(10, DisplayIntensity.Value);
                DisplayDimIntensity.Value = System.Math.Min(DisplayDimIntensity.Value, DisplayDimIntensity.MaxValue);
            }
            else
            {
                DisplayDimIntensity.MaxValue = 10;
                DisplayDimIntensity.Value = System.Math.Min(DisplayDimIntensity.Value, 10);
            }
        }

        private void DisplayIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler runs on any property change of the intensity model, not only on changes
            // to its value.
            if (DisplayDimIntensity != null && DisplayIntensity != null)
            {
                UpdateValues();
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            MMISettings mmiSettings = deviceSettings.MMI;
            if (mmiSettings != null)
            {
                mmiSettings.DisplayIntensity = (short)DisplayIntensity.Value;
                // The timeout and dim intensity are taken from the editors only while the display
                // intensity is above zero.
                if (mmiSettings.DisplayIntensity > 0)
                {
                    mmiSettings.DisplayTimeout = (short)(DisplayDimEnable ? DisplayTimeout.Value : 0); // 0 (zero) switches off the timeout functionality
                    mmiSettings.DisplayDimIntensity = (short)DisplayDimIntensity.Value;
                }
                else
                {
                    // With intensity 0 the dim editors are hidden, so the fixed values 10 and 2
                    // are stored instead of whatever the editors hold.
                    mmiSettings.DisplayTimeout = 10;
                    mmiSettings.DisplayDimIntensity = 2;
                }
            }
        }
        #endregion Public Methods

        #region Private Fields

        private IntegerUpDownViewModel _displayIntensity;

        private IntegerUpDownViewModel _displayTimeout;

        private IntegerUpDownViewModel _displayDimIntensity;

        private bool _displayDimEnable;

        private bool _showDimSettings;

        #endregion Private Fields

        #region Public Properties

        public IntegerUpDownViewModel DisplayIntensity
        {
            get
            {
                return _displayIntensity;
            }
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }

        public IntegerUpDownViewModel DisplayTimeout
        {
            get
            {
                return _displayTimeout;
            }
            set
            {
                _displayTimeout = value;
                RaisePropertyChanged(() => DisplayTimeout);
            }
        }

        public IntegerUpDownViewModel DisplayDimIntensity
        {
            get
            {
                return _displayDimIntensity;
            }
            set
            {
                _displayDimIntensity = value;
                RaisePropertyChanged(() => DisplayDimIntensity);
            }
        }

        public bool DisplayDimEnable
        {
            get
            {
                return _displayDimEnable;
            }
            set
            {
                _displayDimEnable = value;
                RaisePropertyChanged(() => DisplayDimEnable);
                // PutSettings writes a timeout of 0 as no timeout, so enabling dimming with a zero
                // timeout would still leave it off. The timeout is therefore raised to 10 first.
                if ((_displayDimEnable) && (_displayTimeout.Value == 0))
                {
                    DisplayTimeout.Value = 10;
                }
                MarkAsModified();
            }
        }

        public bool ShowDimSettings
        {
            get
            {
                return _showDimSettings;
            }
            set
            {
                _showDimSettings = value;
                RaisePropertyChanged(() => ShowDimSettings);
            }
        }
        #endregion Public Properties
    }
}
