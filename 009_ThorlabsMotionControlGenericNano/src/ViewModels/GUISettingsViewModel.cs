/*
 * Edits the NanoTrak GUI settings section: whether labels are shown, plus the relative-circle
 * calibration, display units and horizontal and vertical increments. GetSettings loads a
 * GUISettings block into child up/down view models with owner updates switched off, then
 * subscribes to calibration changes. PutSettings writes the current child values back. A positive
 * fixed factor given at construction replaces the stored calibration and hides the factor editor,
 * and any fixed factor forces NanoTrak units. After loading, a change of units or calibration
 * updates both increment editors and tells the optional GUI owner the new units and calibration.
 */
using System.ComponentModel;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings;
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    public class GUISettingsViewModel : NanoTrakSettingsViewModel
    {
        /// <summary>
        /// Lower and upper bounds handed to both increment editors, which use a step of 0.01.
        /// </summary>
        static private readonly decimal MIN_NT_INCREMENT = 0.01M;
        static private readonly decimal MAX_NT_INCREMENT = 2.0M;

        private DisplayUnits _relativeCircleDisplayUnits;

        private DecimalUpDownViewModel _relativeCircleCalibration;

        private NanoTrak3StateParameterViewModel _relativeCircleHorizontalIncrements;

        private NanoTrak3StateParameterViewModel _relativeCircleVerticalIncrements;

        private Dictionary<DisplayUnits, string> _displayUnitsTable;

        private bool _displayLabels;

        private decimal _horizontalIncrements;
        private decimal _verticalIncrements;

        /// <summary>
        /// Set in GetSettings from the positive fixed factor, or otherwise from the stored
        /// calibration, and then clamped to 0.001–1000.
        /// </summary>
        private decimal _factor;

        /// <summary>
        /// Null means no override. A value of zero or less still counts as set: it forces NanoTrak
        /// units and drops microns from the units table, but the stored calibration stays in use.
        /// </summary>
        private double? _fixedFactor;

        private bool _showMicrons;

        /// <summary>
        /// Optional listener called from NotifyChanges; it may be null.
        /// </summary>
        private IGUISettingsUser _guiOwner;


        public GUISettingsViewModel(IEditableSource owner, IGUISettingsUser guiOwner, double? fixedFactor = null)
            : base(owner, false)
        {
            _guiOwner = guiOwner;
            _fixedFactor = fixedFactor;
            DisplayUnitsTable = EnumAttribute.EnumDescriptions<DisplayUnits>();
            // The microns entry is removed from the table offered to the view only when a fixed
            // factor of zero or less was given.
            if (_fixedFactor.HasValue && _fixedFactor.Value <= 0)
            {
                DisplayUnitsTable.Remove(GUISettings.DisplayUnits.Microns);
            }
        }

        private decimal FromFactor(decimal value)
        {
            return value / _factor;
        }

        private decimal ToFactor(decimal value)
        {
            return value * _factor;
        }

        /// <summary>
        /// True only for a fixed factor above zero. ShowFactor is its inverse, which lets the view
        /// hide the calibration editor whenever the factor is fixed.
        /// </summary>
        private bool HasFixedFactor
        {
            get
            {
                return _fixedFactor.HasValue && (_fixedFactor.Value > 0);
            }
        }

        public bool ShowFactor
        {
            get
            {
                return !HasFixedFactor;
            }
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false when the GUI block is missing, so an absent section leaves this
            // view model marked invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            GUISettings settings = deviceSettings.GUI;
            if (settings != null)
            {
                // Owner updates are switched off while properties are assigned. Otherwise the
                // RelativeCircleDisplayUnits setter would run NotifyChanges against increment
                // editors that do not exist yet on a first load.
                _updateOwner = false;
                DisplayLabels = settings.DisplayLabels;
                _horizontalIncrements = (decimal)settings.RelativeCircleHorizontalIncrements;
                _verticalIncrements = (decimal)settings.RelativeCircleVerticalIncrements;

                // The editor is created with the stored calibration and the bounds 0.001–1000,
                // step 0.01. Its value is then overwritten with the clamped factor.
                RelativeCircleCalibration = new DecimalUpDownViewModel(_owner, (decimal)settings.RelativeCircleCalibration, 0.001M, 1000M, 0.01M, "µm/NU", ""); 
                _factor = HasFixedFactor ? (decimal)_fixedFactor.Value : (decimal)settings.RelativeCircleCalibration;
                // For example, a stored 5000 becomes 1000 and a stored 0.0001 becomes 0.001. A
                // fixed factor of 2.5 gives 2.5 whatever is stored.
                _factor = Math.Max(Math.Min(1000M, _factor), 0.001M); //clamp factor to the calibration range

                RelativeCircleCalibration.Value = _factor;
                // With any fixed factor the units are forced to NanoTrak units whatever was stored;
                // otherwise an invalid stored value falls back to NanoTrak units.
                RelativeCircleDisplayUnits = _fixedFactor.HasValue ? GUISettings.DisplayUnits.NTUnits : EnumAttribute.ValidateValue<DisplayUnits>(settings.RelativeCircleDisplayUnits, GUISettings.DisplayUnits.NTUnits);
                ShowMicrons = RelativeCircleDisplayUnits == GUISettings.DisplayUnits.Microns;

                // Both editors are built from the stored increments and the units and calibration
                // just chosen. NotifyChanges later passes them new units and calibration through
                // Update.
                RelativeCircleHorizontalIncrements = new NanoTrak3StateParameterViewModel(_owner, RelativeCircleDisplayUnits, RelativeCircleCalibration.Value, _horizontalIncrements, MIN_NT_INCREMENT, MAX_NT_INCREMENT, 0.01M);
                RelativeCircleVerticalIncrements = new NanoTrak3StateParameterViewModel(_owner, RelativeCircleDisplayUnits, RelativeCircleCalibration.Value, _verticalIncrements, MIN_NT_INCREMENT, MAX_NT_INCREMENT, 0.01M);

                // Each GetSettings call creates a new calibration editor and subscribes to that
                // instance only.
                RelativeCircleCalibration.PropertyChanged += RelativeCircleCalibration_PropertyChanged;

                _updateOwner = true;
                // ActiveSettings is taken from the block for the load option in use.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }


        /// <summary>
        /// Does nothing while _updateOwner is false. Otherwise both increment editors are updated
        /// first, and then the owner receives the current units and calibration value.
        /// </summary>
        private void NotifyChanges()
        {
            if (_updateOwner)
            {
                RelativeCircleHorizontalIncrements.Update(RelativeCircleDisplayUnits, RelativeCircleCalibration.Value);
                RelativeCircleVerticalIncrements.Update(RelativeCircleDisplayUnits, RelativeCircleCalibration.Value);
                //notify gui view model
                _guiOwner?.OnGuiSettingsUpdate(_relativeCircleDisplayUnits, _relativeCircleCalibration.Value);
            }
        }

        private void RelativeCircleCalibration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the editor's Value property are passed on.
            if ((e.PropertyName == "Value") && _updateOwner)
            {
                NotifyChanges();
            }
        }

        /// <summary>
        /// Assumes GetSettings has created the child editors. The calibration written is the
        /// editor's value, so a fixed factor, or a clamped value, replaces what was stored.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            GUISettings settings = deviceSettings.GUI;
            if (settings != null)
            {

                settings.DisplayLabels = _displayLabels;
                settings.RelativeCircleCalibration = (double)_relativeCircleCalibration.Value;
                settings.RelativeCircleDisplayUnits = _relativeCircleDisplayUnits;
                settings.RelativeCircleHorizontalIncrements = (double)RelativeCircleHorizontalIncrements.Value;
                settings.RelativeCircleVerticalIncrements = (double)RelativeCircleVerticalIncrements.Value;
            }
        }

        public DecimalUpDownViewModel RelativeCircleCalibration
        {
            get { return _relativeCircleCalibration; }
            set
            {
                _relativeCircleCalibration = value;
                RaisePropertyChanged(() => RelativeCircleCalibration);
                MarkAsModified();
            }
        }

        public Dictionary<DisplayUnits, string> DisplayUnitsTable
        {
            get { return _displayUnitsTable; }
            set
            {
                _displayUnitsTable = value;
                RaisePropertyChanged(() => DisplayUnitsTable);
            }
        }

        /// <summary>
        /// Raises change for both the enum and its text form, updates ShowMicrons, and runs
        /// NotifyChanges. Unlike the other editable properties, it does not call MarkAsModified.
        /// </summary>
        public DisplayUnits RelativeCircleDisplayUnits
        {
            get { return _relativeCircleDisplayUnits; }
            set
            {
                _relativeCircleDisplayUnits = value;
                RaisePropertyChanged(() => RelativeCircleDisplayUnits);
                RaisePropertyChanged(() => DisplayUnits);
                ShowMicrons = _relativeCircleDisplayUnits == GUISettings.DisplayUnits.Microns;
                NotifyChanges();
            }

        }

        /// <summary>
        /// Label text for the chosen units. It is refreshed through the notification raised in the
        /// RelativeCircleDisplayUnits setter.
        /// </summary>
        public string DisplayUnits
        {
            get
            {
                return GUISettings.GetDisplayUnits(RelativeCircleDisplayUnits, true);
            }
        }
        public NanoTrak3StateParameterViewModel RelativeCircleHorizontalIncrements
        {
            get { return _relativeCircleHorizontalIncrements; }
            set
            {
                _relativeCircleHorizontalIncrements = value;
                RaisePropertyChanged(() => RelativeCircleHorizontalIncrements);
                MarkAsModified();
            }
        }

        public NanoTrak3StateParameterViewModel RelativeCircleVerticalIncrements
        {
            get { return _relativeCircleVerticalIncrements; }
            set
            {
                _relativeCircleVerticalIncrements = value;
                RaisePropertyChanged(() => RelativeCircleVerticalIncrements);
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

        public bool ShowMicrons
        {
            get
            {
                return _showMicrons;
            }
            set
            {
                _showMicrons = value;
                RaisePropertyChanged(() => ShowMicrons);
            }
        }
    }
}
