/*
 * Loads the PID constant sets from piezo device settings, lets the user pick one, and edits its
 * proportional, integral and derivative terms through three decimal up-down editors. Selecting a
 * set copies its terms into the editors. Each editor's PropertyChanged handler then copies its
 * value back into the selected set, so edits change the set objects directly. PutSettings writes
 * those same objects back sorted by PIDIndex, and it needs GetSettings to have created the
 * dictionary first. A view built for closed-loop mode stays read-only.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System.ComponentModel;
    using System.Linq;
    using DeviceManagerCLI;
    using DeviceManagerUI.ViewModels;
    using GenericPiezoCLI.Piezo;
    using GenericPiezoCLI.Settings;
    using Tools.Logging;

    public class PIDConstantsSettingsArrayViewModel : SettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        private DecimalUpDownViewModel _proportionalViewModel;
        private DecimalUpDownViewModel _integralViewModel;
        private DecimalUpDownViewModel _derivativeViewModel;
        private DecimalUpDownViewModel _derivativeFilterFrequencyViewModel;
        /// <summary>
        /// Mirrors FilterEnabled. The setter pushes it into the selected set's PIDDerivFilterOn,
        /// but changing the selection does not read it back.
        /// </summary>
        private bool _filterEnabled;
        /// <summary>
        /// Keyed by the set objects themselves; the string value is the set's PIDIndex as text,
        /// e.g. "0" or "1".
        /// </summary>
        private System.Collections.Generic.Dictionary<PIDConstantsSet, string> _pIDConstantsSets;
        private readonly bool _hasFilterFrequencySetting;
        private PIDConstantsSet _selectedPIDConstantSet;
        /// <summary>
        /// True only when built for closed-loop mode; SetEditable then keeps CanEdit false whatever
        /// it is asked.
        /// </summary>
        private bool _isReadOnly;

        #endregion // Fields

        #region Constructor

        public PIDConstantsSettingsArrayViewModel(IEditableSource owner, bool hasFilterFrequencySetting, bool isClosedLoop)
            : base(owner, false)
        {
            _hasFilterFrequencySetting = hasFilterFrequencySetting;
            const string titleName = "SharedTitleColumn";
            _proportionalViewModel = new DecimalUpDownViewModel(_owner, 0, 0.0M, 10000, 1.0M, "", "");
            _proportionalViewModel.TitleGroupName = titleName;
            // The handler ignores which property changed. Every PropertyChanged from this editor,
            // including those caused by UpdateSelectedSet, copies Value into the selected set.
            _proportionalViewModel.PropertyChanged += ProportionalChanged;

            _integralViewModel = new DecimalUpDownViewModel(_owner, 0, 0.0M, 10000, 1.0M, "", "");
            _integralViewModel.TitleGroupName = titleName;
            _integralViewModel.PropertyChanged += IntegralChanged;

            _derivativeViewModel = new DecimalUpDownViewModel(_owner, 0, 0.0M, 10000, 1.0M, "", "");
            _derivativeViewModel.TitleGroupName = titleName;
            _derivativeViewModel.PropertyChanged += DerivativeChanged;

            // ReadOnlyMessage has only a getter, so the constructor is the one place it can be
            // set; GetSettings later uses a non-empty message to turn CanEdit off.
            if (isClosedLoop)
            {
                ReadOnlyMessage = "PID editing is disabled when device is in Closed Loop mode";
                _isReadOnly = true;
            }
        }

        #endregion // Constructor

        #region Public Method

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid starts true, and both the loop and the final block run only while it stays
            // true. If anything clears it, the dictionary stays empty and the previous selection
            // remains.
            IsValid = true;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // Callers must pass settings that implement IPIDConstArraySettings: 'as' gives null
            // otherwise, and the next line dereferences it.
            var piezoSettings = deviceSettings as IPIDConstArraySettings;

            var pIDConstSettingsArray = piezoSettings.PIDConstArray;

            var pidConstantsSets = pIDConstSettingsArray.GetData();

            _pIDConstantsSets = new System.Collections.Generic.Dictionary<PIDConstantsSet, string>();
            for (var i = 0; i < pidConstantsSets.Count && IsValid; i++)
            {
                _pIDConstantsSets.Add(pidConstantsSets[i], pidConstantsSets[i].PIDIndex.ToString());
            }


            if (IsValid)
            {
                if (!string.IsNullOrEmpty(ReadOnlyMessage))
                {
                    CanEdit = false;
                }
                // Set before the selection below, so it is already true when the selection setter
                // calls MarkAsModified.
                _updateOwner = true;
                RaisePropertyChanged(() => PIDConstantsSets);
                // Selects the set with PIDIndex 0. When there is none, FirstOrDefault returns a
                // default pair whose Key is null, so the setter skips UpdateSelectedSet and the
                // editors keep their earlier values.
                SelectedPIDConstantSet = _pIDConstantsSets.FirstOrDefault(kvp => kvp.Key.PIDIndex == 0).Key;

                ActiveSettings = pIDConstSettingsArray.IsActiveSettings(settingsLoadOption);
            }           

		}

        public string ReadOnlyMessage { get; }

        public bool HasFilterFrequencySetting => _hasFilterFrequencySetting;

        public System.Collections.Generic.Dictionary<PIDConstantsSet, string> PIDConstantsSets
        {
            get { return _pIDConstantsSets; }
            set
            {
                _pIDConstantsSets = value;
                RaisePropertyChanged(() => PIDConstantsSets);
            }
        }

        public PIDConstantsSet SelectedPIDConstantSet
        {
            get
            {
                return _selectedPIDConstantSet;
            }

            // Runs MarkAsModified on every assignment, even of the same set, and only then fills
            // the editors for a non-null set.
            set
            {
                _selectedPIDConstantSet = value;
                RaisePropertyChanged(() => SelectedPIDConstantSet);                
                MarkAsModified();

                if (value != null)
                {
                    UpdateSelectedSet(value);
                }
            }
        }

        /// <summary>
        /// Runs after _selectedPIDConstantSet already holds the new set, so each editor's handler
        /// writes the value straight back into that same set. For example, a set with Proportional
        /// 5 puts 5 in the editor, and ProportionalChanged stores 5 again.
        /// </summary>
        private void UpdateSelectedSet(PIDConstantsSet value)
        {
            ProportionalViewModel.Value = value.Proportional;
            IntegralViewModel.Value = value.Integral;
            DerivativeViewModel.Value = value.Derivative;
        }
        

        public DecimalUpDownViewModel ProportionalViewModel
        {
            get
            {
                return _proportionalViewModel;
            }

            set
            {
                _proportionalViewModel = value;
                RaisePropertyChanged(() => ProportionalViewModel);
            }
        }

        public DecimalUpDownViewModel IntegralViewModel
        {
            get
            {
                return _integralViewModel;
            }

            set
            {
                _integralViewModel = value;
                RaisePropertyChanged(() => IntegralViewModel);
            }
        }

        public DecimalUpDownViewModel DerivativeViewModel
        {
            get
            {
                return _derivativeViewModel;
            }

            set
            {
                _derivativeViewModel = value;
                RaisePropertyChanged(() => DerivativeViewModel);
            }
        }

        public DecimalUpDownViewModel DerivativeFilterFrequencyViewModel
        {
            get
            {
                return _derivativeFilterFrequencyViewModel;
            }

            set
            {
                _derivativeFilterFrequencyViewModel = value;
                RaisePropertyChanged(() => DerivativeFilterFrequencyViewModel);
            }
        }
        public bool FilterEnabled
        {
            get
            {
                return _filterEnabled;
            }
            set
            {               
                _filterEnabled = value;
                if (SelectedPIDConstantSet != null)
                {
                    SelectedPIDConstantSet.PIDDerivFilterOn = _filterEnabled;
                }
                RaisePropertyChanged(() => FilterEnabled);
            }
        }
 
        /// <summary>
        /// Clears IsValid, then hands every key to SetData ordered by PIDIndex, so sets loaded as
        /// indices 2, 0, 1 are written as 0, 1, 2. Edits already live in the set objects, so no
        /// editor values are read here.
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IsValid = false;

			var piezoSettings = deviceSettings as IPIDConstArraySettings;
			piezoSettings.PIDConstArray.SetData(_pIDConstantsSets.Keys.OrderBy(k => k.PIDIndex).ToList());
        }
        #endregion // Public Method

        #region Helpers

        private void DerivativeChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no selection the edit is dropped; IntegralChanged and ProportionalChanged use
            // the same guard.
            if (SelectedPIDConstantSet != null)
            {
                SelectedPIDConstantSet.Derivative = _derivativeViewModel.Value;
            }
        }
        private void IntegralChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectedPIDConstantSet != null)
            {
                SelectedPIDConstantSet.Integral = _integralViewModel.Value;
            }
        }
        private void ProportionalChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectedPIDConstantSet != null)
            {
                SelectedPIDConstantSet.Proportional = _proportionalViewModel.Value;
            }
        }

        public override void SetEditable(bool canEdit)
        {
            // A closed-loop instance ignores canEdit and stays locked, while others defer to the
            // base class.
            if (!_isReadOnly)
            {
                base.SetEditable(canEdit);
            }
            else
            {
                CanEdit = false;
            }
        }

        #endregion // Helpers
    }
}
