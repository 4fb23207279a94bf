using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.CircleParameters;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    /// <summary>
    /// View model for IAPT NT settings tracking settings tab .
    /// </summary>
    public class TrackingSettingsViewModel : NanoTrakSettingsViewModel, IEditableSource, IGUISettingsUser
    {
        DoubleUpDownViewModel _horizontalPhaseCompensation;

        DoubleUpDownViewModel _verticalPhaseCompensation;

        IntegerUpDownViewModel _loopGain;

        DoubleUpDownViewModel _trackThreshold;

        NanoTrak3StateParameterViewModel _userDiameter;

        DoubleUpDownViewModel _circleOscFrequency;

        TIARange _tiaRange = TIARange.Range300nA;

        CircleDiameterModes _circleDiameterModes;

        Dictionary<CircleDiameterModes, string> _circleDiameterModeTable;

        ObservableCollection<LUTDiameterViewModel> _LUTDiameters;

        bool _lutMode;

        /// <summary>
        /// Initializes a new instance of the TrackingSettingsViewModel class.
        /// </summary>
        public TrackingSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
            var circleDiameterModeTable =
                new Dictionary<CircleDiameterModes, string>
                    {
                        {
                            CircleDiameterModes.UserDefined, CircleDiameterModes.UserDefined.GetStringValue()
                        },
                        {
                            CircleDiameterModes.Table, CircleDiameterModes.Table.GetStringValue()
                        }
                    };
            CircleDiameterModeTable = circleDiameterModeTable;
            LUTDiameters = new ObservableCollection<LUTDiameterViewModel>();
        }


        /// <summary>
        /// Fills the NanoTrak tracking settings view model.
        /// </summary>
        /// <param name="deviceSettings"></param>
        /// <param name="settingsLoadOption"></param>
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Validity stays false until both tracking and GUI sections load, so a non-APT or
            // incomplete settings object leaves the tab invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // do nothing if the settings are invalid
            if (deviceSettings != null)
            {
                var ts = deviceSettings.Tracking;
                var gs = deviceSettings.GUI;

                // Both sections are required because the user diameter editor takes its display
                // units and calibration from the GUI section.
                if (ts != null && gs != null)
                {
                    // here we MUST turn off updates to the parent view model,  because there are validation functions in child view models
                    // that rely on the parent ViewModel mediator interface to report validity (such as TB_Lost_Delay_ms_Validation),
                    // which was not registered when this method is called. We try to publish validity before any updates have been
                    // registered, so this causes an exception. The value is saved when this is turned initialized to true via the bound property,
                    // After the ViewModeli s constructed, a call is made to MarkAsModified() which
                    // does not have that problem because the parent is know to be registered as a mediator.
                    _updateOwner = false;

                    // Ranges: phase -180..180 in steps of 1 degree, loop gain 100..10000 in steps
                    // of 100, threshold 1E-9..1E-3 A shown to 9 decimals, frequency 17.5..87.5 Hz
                    // in steps of 0.1.
                    HorizontalPhaseCompensation = new DoubleUpDownViewModel(_owner,
                        ts.HorizontalPhaseCompensation, -180, 180,1, "°", "");
                    LoopGain = new IntegerUpDownViewModel(_owner, ts.LoopGain, 100, 10000, 100, "", "");
                    TrackThreshold = new DoubleUpDownViewModel(_owner, ts.TrackThreshold, 1E-9,
                        1E-3, 1E-9, 9, "A", "");
                    // User diameter is bounded to 0..5 in steps of 0.1 and converted through the
                    // GUI calibration factor for display.
                    UserDiameter = new NanoTrak3StateParameterViewModel(_owner, gs.RelativeCircleDisplayUnits,
                        (decimal)gs.RelativeCircleCalibration, (decimal)ts.UserDiameter, decimal.Zero,(decimal)5.0, 1E-1m, null);
                    CircleOscFrequency = new DoubleUpDownViewModel(_owner, ts.CircleOscFrequency, 17.5,
                        87.5, 0.1, "Hz", "");
                    VerticalPhaseCompensation = new DoubleUpDownViewModel(_owner,
                        ts.VerticalPhaseCompensation, -180, 180, 1, "°", "");
                    // Setting the mode here also sets LUTMode and calls MarkAsModified while owner
                    // updates are still off.
                    CircleDiameterModes = ts.DiameterMode;

                    // The table's first range is kept so PutSettings can rebuild the table with
                    // the same starting range.
                    _tiaRange = ts.LUTDiameters.FirstElement();
                    LUTDiameters =
                        new ObservableCollection<LUTDiameterViewModel>(
                            ts.LUTDiameters.LookUpTable()
                                .Select((item, index) => new LUTDiameterViewModel(this, item.Key, item.Value))
                                .ToList());

                    // Owner updates resume only after every child view model exists, so later
                    // changes report to the parent.
                    _updateOwner = true;

                    ActiveSettings = ts.IsActiveSettings(settingsLoadOption);
                    IsValid = true;
                    // Runs after IsValid is set so per-row validity reflects the freshly loaded
                    // table.
                    ValidateLUTs();
                }
            }
        }

        /// <summary>
        /// Keeps the user diameter display in step when GUI units or the micrometre factor change.
        /// </summary>
        public void OnGuiSettingsUpdate(GUISettings.DisplayUnits units, decimal umFactor)
        {
            UserDiameter.Update(units, umFactor);
        }

        /// <summary>
        /// Saves the NanoTrak tracking settings from the view model.
        /// </summary>
        /// <param name="deviceSettings"></param>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                var trackingSettings = deviceSettings.Tracking;
                if (trackingSettings != null)
                {
                    // Every editor is dereferenced here, so PutSettings assumes GetSettings has
                    // already filled them.
                    trackingSettings.HorizontalPhaseCompensation = _horizontalPhaseCompensation.Value;
                    trackingSettings.VerticalPhaseCompensation = _verticalPhaseCompensation.Value;
                    trackingSettings.LoopGain = _loopGain.Value;
                    trackingSettings.TrackThreshold = _trackThreshold.Value;
                    trackingSettings.UserDiameter = (double)_userDiameter.Value;
                    trackingSettings.CircleOscFrequency = _circleOscFrequency.Value;
                    trackingSettings.DiameterMode = _circleDiameterModes;
                    trackingSettings.TrackThreshold = _trackThreshold.Value;

                    // ToDictionary throws if two rows share the same range index.
                    Dictionary<TIARange, double> lutDictionary = 
                        LUTDiameters.ToDictionary(item => item.Index, item => item.Diameter.Value);

                    trackingSettings.LUTDiameters = new CircleDiameterLUT(lutDictionary, _tiaRange);
                }
            }
        }


        /// <summary>
        /// Gets or sets the horizontal phase compensation view model.
        /// </summary>
        public DoubleUpDownViewModel HorizontalPhaseCompensation
        {
            get { return _horizontalPhaseCompensation; }
            set
            {
                _horizontalPhaseCompensation = value;
                RaisePropertyChanged(() => HorizontalPhaseCompensation);
            }
        }

        /// <summary>
        /// Gets or sets the vertical phase compensation view model.
        /// </summary>
        public DoubleUpDownViewModel VerticalPhaseCompensation
        {
            get { return _verticalPhaseCompensation; }
            set
            {
                _verticalPhaseCompensation = value;
                RaisePropertyChanged(() => VerticalPhaseCompensation);
            }
        }

        /// <summary>
        /// Gets or sets the loop gain view model.
        /// </summary>
        public IntegerUpDownViewModel LoopGain
        {
            get { return _loopGain; }
            set
            {
                _loopGain = value;
                RaisePropertyChanged(() => LoopGain);
            }
        }

        /// <summary>
        /// Gets or sets the circle oscillation frequency view model.
        /// </summary>
        public DoubleUpDownViewModel CircleOscFrequency
        {
            get { return _circleOscFrequency; }
            set
            {
                _circleOscFrequency = value;
                RaisePropertyChanged(() => CircleOscFrequency);
            }
        }

        /// <summary>
        /// Gets or sets the user diameter view model.
        /// </summary>
        public NanoTrak3StateParameterViewModel UserDiameter
        {
            get { return _userDiameter; }
            set
            {
                _userDiameter = value;
                RaisePropertyChanged(() => UserDiameter);
        }
        }

        /// <summary>
        /// Gets or sets the track threshold view model.
        /// </summary>
        public DoubleUpDownViewModel TrackThreshold
        {
            get { return _trackThreshold; }
            set
            {
                _trackThreshold = value;
                RaisePropertyChanged(() => TrackThreshold);
            }
        }

        /// <summary>
        /// Choosing Table mode enables LUT editing; any mode change marks the settings modified and
        /// revalidates the table.
        /// </summary>
        public CircleDiameterModes CircleDiameterModes
        {
            get { return _circleDiameterModes; }
            set
            {
                _circleDiameterModes = value;
                RaisePropertyChanged(()=>CircleDiameterModes);
                LUTMode = _circleDiameterModes == CircleDiameterModes.Table;
                MarkAsModified();
            }
        }

        public Dictionary<CircleDiameterModes, string> CircleDiameterModeTable
        {
            get { return _circleDiameterModeTable; }
            set
            {
                _circleDiameterModeTable = value;
                RaisePropertyChanged(() => CircleDiameterModeTable);
            }
        }

        public ObservableCollection<LUTDiameterViewModel> LUTDiameters
        {
            get { return _LUTDiameters; }
            set
            {
                _LUTDiameters = value;
                RaisePropertyChanged(() => LUTDiameters);
            }
        }

        /// <summary>
        /// Setting this also marks the settings modified, so the mode setter marks twice.
        /// </summary>
        public bool LUTMode
        {
            get { return _lutMode; }
            set
            {
                _lutMode = value;
                RaisePropertyChanged(() => LUTMode);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Hides the base method so every modification also rechecks the lookup table.
        /// </summary>
        public void MarkAsModified()
        {
            base.MarkAsModified();
            ValidateLUTs();
        }

        public void SetBusyState(SettingsBaseViewModel vm, bool state){}

        /// <summary>
        /// Checks that diameters strictly decrease as the range index rises, capped at 5 for the
        /// first row and at least 1.0E-3 for the last. Fewer than two rows are not checked.
        /// </summary>
        void ValidateLUTs()
        {
            // Rows are looked up by Index, so ranges must be contiguous from first to last; a gap
            // makes First throw.
            if (LUTDiameters != null && LUTDiameters.Count >= 2)
            {
                var lastIndex = LUTDiameters.Last().Index; //e.g. Last LUT item range
                var firstIndex = LUTDiameters.First().Index; //e.g. First LUT item range is Index 3

                LUTDiameterViewModel currentLUTDiameterItem = LUTDiameters.First();
                // Rows are matched by Index rather than position, so the collection order does not
                // matter except for which rows count as first and last.
                LUTDiameterViewModel nextLUTDiameterItem = LUTDiameters.First(item => item.Index == firstIndex + 1 );
                LUTDiameterViewModel previousLUTDiameterItem = null;

                //set the validity
                currentLUTDiameterItem.IsValid = ((currentLUTDiameterItem.Diameter.Value <= 5) && (currentLUTDiameterItem.Diameter.Value > nextLUTDiameterItem.Diameter.Value));

                // Walks only the middle ranges; each must be below its predecessor and above its
                // successor. With exactly two rows the loop is skipped.
                for (TIARange index = firstIndex + 1; index <= lastIndex - 1; index++)
                {
                    previousLUTDiameterItem = currentLUTDiameterItem;
                    currentLUTDiameterItem = nextLUTDiameterItem;
                    nextLUTDiameterItem = LUTDiameters.First(item => item.Index == index + 1);

                    currentLUTDiameterItem.IsValid = (currentLUTDiameterItem.Diameter.Value < previousLUTDiameterItem.Diameter.Value) &&
                                                    (currentLUTDiameterItem.Diameter.Value > nextLUTDiameterItem.Diameter.Value);
                }

                // Check the last item
                previousLUTDiameterItem = currentLUTDiameterItem;
                // With two rows this is the second row, compared against the first.
                currentLUTDiameterItem = nextLUTDiameterItem;

                currentLUTDiameterItem.IsValid = (currentLUTDiameterItem.Diameter.Value < previousLUTDiameterItem.Diameter.Value) &&
                                                (currentLUTDiameterItem.Diameter.Value >= 1.0E-3);
            }
        }
    }
}
