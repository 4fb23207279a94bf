/*
 * Loads PID criteria from piezo device settings and wraps each one in a PIDCriteriaViewModel. Each
 * wrapper is paired with the display name that niceCriteriaNames gives its CriteriaId. Selecting
 * an entry copies its constants index, priority and target error window percentage into three
 * up-down editors, whose PropertyChanged handlers copy edits back into the selected wrapper;
 * priority is written back only when ShowPriority is true. PutSettings turns the wrappers into
 * PIDCriteriaParams sorted by CriteriaId and needs GetSettings to have run first. A view built for
 * closed-loop mode stays read-only.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using DeviceManagerCLI;
	using DeviceManagerUI.ViewModels;
	using GenericPiezoCLI.ControlParameters;
	using GenericPiezoCLI.Piezo;
	using GenericPiezoCLI.Settings;
	using Tools.Logging;

	public class PIDCriteriaSettingsArrayViewModel : SettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        private IntegerUpDownViewModel _pidConstantsIndexViewModel;
        private DecimalUpDownViewModel _targetErrorWindowViewModel;
        private IntegerUpDownViewModel _priorityViewModel;
        /// <summary>
        /// Keys are the editable wrappers; values are display names looked up in
        /// _niceCriteriaNames.
        /// </summary>
        private System.Collections.Generic.Dictionary<PIDCriteriaViewModel, string> _pIDCriteriaSets;
        /// <summary>
        /// Maps each known criteria ID to a display name. Its Count is the exact number of criteria
        /// GetSettings accepts.
        /// </summary>
        private System.Collections.Generic.Dictionary<byte, string> _niceCriteriaNames;
        private PIDCriteriaViewModel _selectedPIDCriteriaSet;
        private bool _isReadOnly;

        #endregion // Fields

        #region Constructor

        public PIDCriteriaSettingsArrayViewModel(IEditableSource owner, System.Collections.Generic.Dictionary<byte, string> niceCriteriaNames, int maximumPIDIndex, bool isClosedLoop, bool showPriority) : base(owner, false)
        {
            _niceCriteriaNames = niceCriteriaNames;
            const string titleName = "SharedTitleColumn";
            _pidConstantsIndexViewModel = new IntegerUpDownViewModel(_owner, 0, 0, maximumPIDIndex, 1, "", "");
            _pidConstantsIndexViewModel.TitleGroupName = titleName;
            _pidConstantsIndexViewModel.PropertyChanged += PIDConstantsIndexChanged;

            // This editor works in percent: it is filled from and written to
            // TargetErrorWindowPercentage, never the raw ushort window.
            _targetErrorWindowViewModel = new DecimalUpDownViewModel(_owner, 0.1M, 0, 100, 0.1M, "%", "");
            _targetErrorWindowViewModel.TitleGroupName = titleName;
            _targetErrorWindowViewModel.PropertyChanged += TargetErrorWindowChanged;

            _priorityViewModel = new IntegerUpDownViewModel(_owner, 0, 0, ushort.MaxValue, 1, "", "");
            _priorityViewModel.TitleGroupName = titleName;
            _priorityViewModel.PropertyChanged += PriorityChanged;
            // ShowPriority both hides this editor and gates PriorityChanged, so a hidden priority
            // is never written back.
            _priorityViewModel.IsVisible = showPriority;
            ShowPriority = showPriority;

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
            IsValid = true;
            base.GetSettings(deviceSettings, settingsLoadOption);

            var piezoSettings = deviceSettings as IPIDCriteriaArraySettings;
            var pIDCriteriaArraySettings = piezoSettings.PIDCriteriaArray;
            var pIDCriteriaSets = pIDCriteriaArraySettings.GetData();

            _pIDCriteriaSets = new System.Collections.Generic.Dictionary<PIDCriteriaViewModel, string>();

            // A count mismatch clears IsValid, which stops the loop and skips the final block.
            // With 4 names and 3 stored criteria the warning reads "expected 4 found 3", the
            // dictionary stays empty and the previous selection remains.
            if (pIDCriteriaSets.Count != _niceCriteriaNames.Count)
            {
                IsValid = false;
                EventLogManager.DefaultLogger.RecordWarning(0, "Settings",
                    $"Incorrect number of criterias found in settings, expected {_niceCriteriaNames.Count} found {pIDCriteriaSets.Count}", null);
            }

            for (var i = 0; i < pIDCriteriaSets.Count && IsValid; i++)
            {
                var id = pIDCriteriaSets[i].CriteriaId;
                // An unknown ID is logged in hex and skipped without clearing IsValid. The
                // dictionary can therefore hold fewer entries than the settings even when the
                // counts matched.
                if (!_niceCriteriaNames.ContainsKey(id))
                {
                    EventLogManager.DefaultLogger.RecordWarning(0, "Settings",
                        $"Unknown PID Criteria ID found value = {pIDCriteriaSets[i].CriteriaId:X} ", null);
                    continue;
                }

                var niceName = _niceCriteriaNames[id];
                // The wrapper keeps the raw ushort target error window; conversion to percent
                // happens only in its TargetErrorWindowPercentage property.
                var criteriaViewModel = new PIDCriteriaViewModel(pIDCriteriaSets[i].CriteriaId, pIDCriteriaSets[i].PIDConstIndex, pIDCriteriaSets[i].Priority, pIDCriteriaSets[i].TargetErrorWindow);
                _pIDCriteriaSets.Add(criteriaViewModel, niceName);
            }

            if (IsValid)
            {
                if (!string.IsNullOrEmpty(ReadOnlyMessage))
                {
                    CanEdit = false;
                }
                _updateOwner = true;
                RaisePropertyChanged(() => PIDCriteriaSets);
                // First() throws InvalidOperationException when no criteria were added, e.g. when
                // every stored ID was unknown.
                SelectedPIDCriteriaSet = _pIDCriteriaSets.Keys.First();

                ActiveSettings = pIDCriteriaArraySettings.IsActiveSettings(settingsLoadOption);
            }            
		}

        public string ReadOnlyMessage { get; }

        public System.Collections.Generic.Dictionary<PIDCriteriaViewModel, string> PIDCriteriaSets
        {
            get
            {
                return _pIDCriteriaSets;
            }
            set
            {
                _pIDCriteriaSets = value;
                RaisePropertyChanged(() => PIDCriteriaSets);
            }
        }

        public PIDCriteriaViewModel SelectedPIDCriteriaSet
        {
            get
            {
                return _selectedPIDCriteriaSet;
            }

            // MarkAsModified runs on every assignment, and the editors are filled only for a
            // non-null entry.
            set
            {
                _selectedPIDCriteriaSet = value;
                RaisePropertyChanged(() => SelectedPIDCriteriaSet);
                MarkAsModified();

                if (value != null)
                {
                    UpdateSelectedSet(value);
                }
            }

        }

        /// <summary>
        /// The new entry is already selected, so each assignment fires a handler that writes back
        /// into it. For the window, this round trip keeps the raw value: raw 1000 shows as 3.1
        /// percent, and writing 3.1 back matches the current percentage. TargetErrorWindow
        /// therefore stays 1000 instead of becoming 1016.
        /// </summary>
        private void UpdateSelectedSet(PIDCriteriaViewModel value)
        {
            PIDConstantsIndexViewModel.Value = value.PIDConstIndex;
            PriorityViewModel.Value = value.Priority;
            TargetErrorWindowViewModel.Value = value.TargetErrorWindowPercentage;
        }

        public IntegerUpDownViewModel PIDConstantsIndexViewModel
        {
            get
            {
                return _pidConstantsIndexViewModel;
            }
            set
            {
                _pidConstantsIndexViewModel = value;
                RaisePropertyChanged(() => PIDConstantsIndexViewModel);
            }
        }

        public DecimalUpDownViewModel TargetErrorWindowViewModel
        {
            get
            {
                return _targetErrorWindowViewModel;
            }
            set
            {
                _targetErrorWindowViewModel = value;
                RaisePropertyChanged(() => TargetErrorWindowViewModel);
            }
        }

        public IntegerUpDownViewModel PriorityViewModel
        {
            get
            {
                return _priorityViewModel;
            }
            set
            {
                _priorityViewModel = value;
                RaisePropertyChanged(() => PriorityViewModel);
            }
        }

        /// <summary>
        /// Set once in the constructor from showPriority.
        /// </summary>
        public bool ShowPriority { get; private set; }

		#endregion // Public Method

		#region Public Method
	    public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IsValid = false;
            // Callers must pass settings that implement IPIDCriteriaArraySettings, since the
            // result of 'as' is used without a null check.
            var piezoSettings = deviceSettings as IPIDCriteriaArraySettings;

            // Builds new PIDCriteriaParams from the raw values, sorted by CriteriaId, so IDs 3, 1,
            // 2 are sent as 1, 2, 3. The display names are not written.
            var pIDCriteriaParamsList = (from vm in _pIDCriteriaSets.Keys select new PIDCriteriaParams(vm.CriteriaId, vm.PIDConstIndex, vm.Priority, vm.TargetErrorWindow)).OrderBy(k => k.CriteriaId).ToList();
            piezoSettings.PIDCriteriaArray.SetData(pIDCriteriaParamsList);
        }

        //Priority is only supported on some devices so the setting can only be set if the priority control is displayed
        private void PriorityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ShowPriority)
            {
                SelectedPIDCriteriaSet.Priority = (ushort)_priorityViewModel.Value;
            }
        }
        private void TargetErrorWindowChanged(object sender, PropertyChangedEventArgs e)
        {
            // Goes through TargetErrorWindowPercentage, which clamps the percent to 0–100 and
            // converts it to the raw window only when it differs from the current rounded
            // percentage.
            SelectedPIDCriteriaSet.TargetErrorWindowPercentage = _targetErrorWindowViewModel.Value ;
        }

        private void PIDConstantsIndexChanged(object sender, PropertyChangedEventArgs e)
        {
            // Like the other handlers here, this one needs an entry to be selected, which a
            // successful GetSettings provides.
            SelectedPIDCriteriaSet.PIDConstIndex = (ushort)_pidConstantsIndexViewModel.Value;
        }

        public override void SetEditable(bool canEdit)
        {
            // Closed-loop construction overrides any request, leaving CanEdit false.
            if (!_isReadOnly)
            {
                base.SetEditable(canEdit);
            }
            else
            {
                CanEdit = false;
            }
        }

        #endregion // Public Method
    }
}
