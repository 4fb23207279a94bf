/*
 * Exposes a K-Cube NanoTrak's tracking settings to the UI as editable view models and copies them
 * back to the device settings object. GetSettings rebuilds every child view model from the
 * device's tracking and GUI settings, and PutSettings writes their current values back, so
 * PutSettings relies on an earlier successful GetSettings. Edits reach MarkAsModified, which also
 * re-checks the circle diameter look-up table. That table must hold diameters that fall strictly
 * as the range index rises, with the first no more than 5 and the last at least 0.001.
 */
namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using static Thorlabs.MotionControl.GenericNanoTrakCLI.CircleParameters;
    using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KTIARangeParameters;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;

    public class KCubeTrackingSettingsViewModel : NanoTrakSettingsViewModel, IEditableSource, IGUISettingsUser
    {
        #region Fields
        private DoubleUpDownViewModel _horizontalPhaseCompensation;

        private DoubleUpDownViewModel _verticalPhaseCompensation;

        private IntegerUpDownViewModel _loopGain;

        private DoubleUpDownViewModel _trackThreshold;

        private NanoTrak3StateParameterViewModel _userDiameter;

        private DoubleUpDownViewModel _circleOscFrequency;

        private CircleDiameterModes _circleDiameterModes;

        /// <summary>
        /// Pairs each of the two selectable diameter modes with its display string; it is filled
        /// once in the constructor.
        /// </summary>
        private Dictionary<CircleDiameterModes, string> _circleDiameterModeTable;

        private ObservableCollection<KLUTDiameterViewModel> _LUTDiameters;

        private bool _lutMode;

        /// <summary>
        /// Starts at Range3 until a load replaces it with the table's FirstElement(); PutSettings
        /// passes it back unchanged into the new KCircleDiameterLUT.
        /// </summary>
        private KTIARange _tiaRange = KTIARange.Range3;
        #endregion

        public KCubeTrackingSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Only FixedDiameter and LUT are offered, each labelled by its GetStringValue() text.
            this.CircleDiameterModeTable = new Dictionary<CircleDiameterModes, string>()
                                                    {
                                                        {
                                                            CircleDiameterModes.FixedDiameter,
                                                            CircleDiameterModes.FixedDiameter
                                                                .GetStringValue()
                                                        },
                                                        {
                                                            CircleDiameterModes.LUT,
                                                            CircleDiameterModes.LUT.GetStringValue()
                                                        }
                                                    };
            // Starts empty so ValidateLUTs and bindings see a collection before any settings are
            // loaded.
            this.LUTDiameters = new ObservableCollection<KLUTDiameterViewModel>();
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so the view model is not reported valid while its children are being
            // rebuilt. If the tracking or GUI settings are missing, it stays false and the earlier
            // child view models are left in place.
            this.IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var kCubeNanoTrakSettings = deviceSettings as IKCubeNanoTrakDeviceSettings;
            var nanoTrakSettings = deviceSettings as IKCubeNanoTrakDeviceSettings;
            var trackingSettings = nanoTrakSettings?.Tracking;
            var guiSettings = kCubeNanoTrakSettings?.GUI;

            if (trackingSettings != null && guiSettings != null)
            {
                // Held false while the child view models are replaced and set back to true once
                // they are all built.
                this._updateOwner = false;
                this.HorizontalPhaseCompensation = new DoubleUpDownViewModel(
                    this._owner,
                    trackingSettings.HorizontalPhaseCompensation,
                    -180,
                    180,
                    1,
                    "°",
                    "");

                this.LoopGain = new IntegerUpDownViewModel(
                    this._owner,
                    trackingSettings.LoopGain,
                    100,
                    10000,
                    100,
                    "",
                    "");

                this.TrackThreshold = new DoubleUpDownViewModel(
                    this._owner,
                    trackingSettings.TrackThreshold,
                    1e-9,
                    0.001,
                    1e-9,
                    9,
                    "A",
                    "");
                // Takes its display units and calibration factor from the GUI settings, so the
                // same diameter value can be shown in different units. OnGuiSettingsUpdate later
                // changes both.
                this.UserDiameter = new NanoTrak3StateParameterViewModel(
                    this._owner,
                    guiSettings.RelativeCircleDisplayUnits,
                    (decimal)guiSettings.RelativeCircleCalibration,
                    (decimal)trackingSettings.UserDiameter,
                    0,
                    5,
                    0.1M);
                this.CircleOscFrequency = new DoubleUpDownViewModel(
                    this._owner,
                    trackingSettings.CircleOscFrequency,
                    8.75,
                    87.5,
                    0.1,
                    "Hz",
                    "");
                this.VerticalPhaseCompensation = new DoubleUpDownViewModel(
                    this._owner,
                    trackingSettings.VerticalPhaseCompensation,
                    -180,
                    180,
                    1,
                    "°",
                    "");

                // Set before LUTDiameters is replaced, so the MarkAsModified call inside this
                // setter validates the old collection. The explicit ValidateLUTs at the end of
                // this block then checks the newly loaded table.
                this.CircleDiameterModes = trackingSettings.DiameterMode;
                this._tiaRange = trackingSettings.LUTDiameters.FirstElement();
                // Builds one row per table entry, keyed by its range index, with this view model
                // as the row's owner.
                this.LUTDiameters = new ObservableCollection<KLUTDiameterViewModel>(
                    trackingSettings.LUTDiameters.LookUpTable().Select((item, index) => new KLUTDiameterViewModel(this, item.Key, item.Value)).ToList());

                this._updateOwner = true;

                this.ActiveSettings = trackingSettings.IsActiveSettings(settingsLoadOption);
                this.IsValid = true;

                this.ValidateLUTs();
            }
        }

        /// <summary>
        /// Reads the backing fields directly, so if GetSettings has never populated them,
        /// dereferencing .Value throws a NullReferenceException.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            var kCubeNanoTrakSettings = deviceSettings as IKCubeNanoTrakDeviceSettings;
            var trackingSettings = kCubeNanoTrakSettings?.Tracking;

            if (trackingSettings != null)
            {
                trackingSettings.HorizontalPhaseCompensation = this._horizontalPhaseCompensation.Value;
                trackingSettings.VerticalPhaseCompensation = this._verticalPhaseCompensation.Value;
                trackingSettings.LoopGain = this._loopGain.Value;
                trackingSettings.TrackThreshold = this._trackThreshold.Value;
                trackingSettings.UserDiameter = (double)this._userDiameter.Value;
                trackingSettings.CircleOscFrequency = this._circleOscFrequency.Value;
                trackingSettings.DiameterMode = this._circleDiameterModes;

                trackingSettings.TrackThreshold = this._trackThreshold.Value;
                // ToDictionary throws an ArgumentException if two rows share the same Index.
                Dictionary<KTIARange, double> LUTDict = this.LUTDiameters.ToDictionary(item => item.Index, item => item.Diameter.Value);
                trackingSettings.LUTDiameters = new KCircleDiameterLUT(LUTDict, this._tiaRange);
            }
        }

        #region All Properties that are exposed to the UI are explicitly defined below

        #region GenericNanoTrak specific
        public DoubleUpDownViewModel HorizontalPhaseCompensation
        {
            get
            {
                return this._horizontalPhaseCompensation;
            }
            set
            {
                this._horizontalPhaseCompensation = value;
                this.RaisePropertyChanged(() => this.HorizontalPhaseCompensation);
            }
        }

        public DoubleUpDownViewModel VerticalPhaseCompensation
        {
            get
            {
                return this._verticalPhaseCompensation;
            }

            set
            {
                this._verticalPhaseCompensation = value;
                this.RaisePropertyChanged(() => this.VerticalPhaseCompensation);
            }
        }

        public IntegerUpDownViewModel LoopGain
        {
            get
            {
                return this._loopGain;
            }
            set
            {
                this._loopGain = value;
                this.RaisePropertyChanged(() => this.LoopGain);
            }
        }

        public DoubleUpDownViewModel CircleOscFrequency
        {
            get
            {
                return this._circleOscFrequency;
            }
            set
            {
                this._circleOscFrequency = value;
                this.RaisePropertyChanged(() => this.CircleOscFrequency);
            }
        }

        public NanoTrak3StateParameterViewModel UserDiameter
        {
            get
            {
                return this._userDiameter;
            }
            set
            {
                this._userDiameter = value;
                this.RaisePropertyChanged(() => this.UserDiameter);
            }
        }
        #endregion

        #region KCubeNanoTrak specific
        public DoubleUpDownViewModel TrackThreshold
        {
            get
            {
                return this._trackThreshold;
            }
            set
            {
                this._trackThreshold = value;
                this.RaisePropertyChanged(() => this.TrackThreshold);
            }
        }

        /// <summary>
        /// Changing the mode also switches LUTMode on when the mode is LUT and off otherwise, and
        /// marks the settings as modified.
        /// </summary>
        public CircleDiameterModes CircleDiameterModes
        {
            get
            {
                return this._circleDiameterModes;
            }
            set
            {
                this._circleDiameterModes = value;
                this.RaisePropertyChanged(() => this.CircleDiameterModes);
                this.LUTMode = this._circleDiameterModes == CircleDiameterModes.LUT;
                this.MarkAsModified();
            }
        }

        public Dictionary<CircleDiameterModes, string> CircleDiameterModeTable
        {
            get
            {
                return this._circleDiameterModeTable;
            }
            set
            {
                this._circleDiameterModeTable = value;
                this.RaisePropertyChanged(() => this.CircleDiameterModeTable);
            }
        }

        public ObservableCollection<KLUTDiameterViewModel> LUTDiameters
        {
            get
            {
                return this._LUTDiameters;
            }
            set
            {
                this._LUTDiameters = value;
                this.RaisePropertyChanged(() => this.LUTDiameters);
            }
        }

        /// <summary>
        /// Derived from CircleDiameterModes. Its setter calls MarkAsModified as well, so a mode
        /// change marks the settings as modified twice.
        /// </summary>
        public bool LUTMode
        {
            get
            {
                return this._lutMode;
            }
            set
            {
                this._lutMode = value;
                this.RaisePropertyChanged(() => this.LUTMode);
                this.MarkAsModified();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Passes the new units and factor to the diameter view model so its display is converted.
        /// Before a successful load, UserDiameter is null and this call throws.
        /// </summary>
        public void OnGuiSettingsUpdate(GUISettings.DisplayUnits units, decimal umFactor)
        {
            this.UserDiameter.Update(units, umFactor);
        }

        /// <summary>
        /// Hides rather than overrides the base method, so only calls made through this class's
        /// type also run ValidateLUTs.
        /// </summary>
        public new void MarkAsModified()
        {
            base.MarkAsModified();
            this.ValidateLUTs();
        }

        public void SetBusyState(SettingsBaseViewModel vm, bool state)
        {
        }

        /// <summary>
        /// Marks each table row valid or invalid so that diameters strictly decrease as the range
        /// index rises. Rows are walked by index value, from the Index of the collection's first
        /// row to that of its last row. Every index between them must be present, because otherwise
        /// First throws InvalidOperationException. Example: rows at three consecutive indices with
        /// 4.0, 2.5 and 1.0 are all valid. Changing the middle row to 5.0 makes both the first row
        /// (4.0 &gt; 5.0 fails) and the middle row invalid.
        /// </summary>
        private void ValidateLUTs()
        {
            // With fewer than two rows, there is no neighbour to compare against, and existing
            // IsValid flags are left untouched.
            if (this.LUTDiameters == null || this.LUTDiameters.Count < 2)
            {
                return;
            }

            KTIARange lastIndex = this.LUTDiameters.Last().Index;
            KTIARange firstIndex = this.LUTDiameters.First().Index;
            var current = this.LUTDiameters.First();
            var next = this.LUTDiameters.First(item => item.Index == firstIndex + 1);
            KLUTDiameterViewModel previous = null;
            // The first row has no predecessor, so an upper limit of 5 replaces the comparison
            // with the previous row.
            current.IsValid = current.Diameter.Value <= 5
                        && current.Diameter.Value > next.Diameter.Value;
            // Visits only the inner rows. With exactly two rows, the loop body never runs, and the
            // code below compares the last row directly with the first.
            for (KTIARange i = firstIndex + 1; i <= lastIndex - 1; i++)
            {
                previous = current;
                current = next;
                next = this.LUTDiameters.First(node => node.Index == i + 1);
                current.IsValid = current.Diameter.Value < previous.Diameter.Value
                            && current.Diameter.Value > next.Diameter.Value;
            }

            // The last row has no successor, so a lower limit of 0.001 replaces the comparison
            // with the next row.
            previous = current;
            current = next;
            current.IsValid = current.Diameter.Value < previous.Diameter.Value
                        && current.Diameter.Value >= 0.001;
        }
    }
}
