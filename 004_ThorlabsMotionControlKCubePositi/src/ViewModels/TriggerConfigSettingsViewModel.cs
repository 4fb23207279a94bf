/*
 * Edits the two trigger channels of a position aligner, each with a mode, a polarity and three
 * integer editors. GetSettings fills these from the TriggerConfig section, and PutSettings writes
 * them back, narrowing the editor values to short. The channel 1 sum minimum is kept in step with
 * a SharedSumHandler passed in from outside, which any other holder of the same handler can also
 * read and set. UseTrig1Sum, UseTrig1Diff and their channel 2 twins are derived from the modes and
 * announced again whenever a mode changes.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class TriggerConfigSettingsViewModel : PositionAlignerSettingsViewModel
    {
        /// <summary>
        /// The mode and polarity dictionaries depend only on the enum types, so they are built once
        /// here rather than on each GetSettings call.
        /// </summary>
        public TriggerConfigSettingsViewModel(IEditableSource owner, SharedSumHandler sharedSumHandler) : base(owner, false)
        {
            _sharedSumHandler = sharedSumHandler;
            TriggerModes = EnumAttribute.EnumDescriptions<PositionAlignerTriggerParameters.PositionAlignerTrigModes>();
            Polarities = EnumAttribute.EnumDescriptions<PositionAlignerTriggerParameters.PositionAlignerTrigPolarities>();
        }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings,
            DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false unless a TriggerConfig section exists; with no section, no
            // editors are built and no handlers are attached.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.TriggerConfig;
            if (settings != null)
            {
                _updateOwner = false;
                Trig1Mode = settings.Trig1Mode;
                Trig1Polarity = settings.Trig1Polarity;
                // Every integer editor is created with 1, 99 and 1 beside the device value, and
                // only the channel 1 sum minimum editor is watched for changes.
                Trig1SumMaxViewModel = new IntegerUpDownViewModel(_owner, settings.Trig1SumMax, 1, 99, 1, "", "");
                Trig1SumMinViewModel = new IntegerUpDownViewModel(_owner, settings.Trig1SumMin, 1, 99, 1, "", "");
                // The PropertyChanged hook is attached to the newly created editor, so edits made
                // in this instance's channel 1 sum minimum reach the shared handler.
                Trig1SumMinViewModel.PropertyChanged += Trig1SumMinViewModel_PropertyChanged;
                Trig1DiffThresholdViewModel = new IntegerUpDownViewModel(_owner, settings.Trig1DiffThreshold, 1, 99, 1, "", "");
                Trig2Mode = settings.Trig2Mode;
                Trig2Polarity = settings.Trig2Polarity;
                Trig2SumMaxViewModel = new IntegerUpDownViewModel(_owner, settings.Trig2SumMax, 1, 99, 1, "", "");
                Trig2SumMinViewModel = new IntegerUpDownViewModel(_owner, settings.Trig2SumMin, 1, 99, 1, "", "");
                Trig2DiffThresholdViewModel = new IntegerUpDownViewModel(_owner, settings.Trig2DiffThreshold, 1, 99, 1, "", "");
                // This subscription lets a sum set elsewhere through SetSum be written into the
                // channel 1 sum minimum.
                _sharedSumHandler.SharedSumChanged += _sharedSumHandler_SharedSumChanged;
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Writes an incoming shared sum into the channel 1 sum minimum only when it differs; this
        /// check and the one in Trig1SumMinViewModel_PropertyChanged stop the two updates from
        /// bouncing back and forth.
        /// </summary>
        private void _sharedSumHandler_SharedSumChanged(int sharedsum)
        {
            if(Trig1SumMinViewModel.Value != sharedsum)
            {
                Trig1SumMinViewModel.Value = sharedsum;
            }
        }

        /// <summary>
        /// Pushes edits of the channel 1 sum minimum to the shared handler. For example, if
        /// SharedSum is 3 and the user sets 5, SetSum(5) fires SharedSumChanged, and
        /// _sharedSumHandler_SharedSumChanged finds the editor already at 5 and writes nothing.
        /// </summary>
        private void Trig1SumMinViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the Value property is passed on, and any other property change of the editor is
            // ignored.
            if(e.PropertyName == "Value")
            {
                if(_sharedSumHandler.SharedSum != Trig1SumMinViewModel.Value)
                {
                    _sharedSumHandler.SetSum(Trig1SumMinViewModel.Value);
                }
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.TriggerConfig;
            if (settings != null)
            {
                settings.Trig1Mode = _trig1Mode;
                settings.Trig1Polarity = _trig1Polarity;
                // Editor values are cast to short for the device section, and a value such as 99
                // fits without change.
                settings.Trig1SumMax = (short)_trig1SumMaxViewModel.Value;
                settings.Trig1SumMin = (short)_trig1SumMinViewModel.Value;
                settings.Trig1DiffThreshold = (short)_trig1DiffThresholdViewModel.Value;
                settings.Trig2Mode = _trig2Mode;
                settings.Trig2Polarity = _trig2Polarity;
                settings.Trig2SumMax = (short)_trig2SumMaxViewModel.Value;
                settings.Trig2SumMin = (short)_trig2SumMinViewModel.Value;
                settings.Trig2DiffThreshold = (short)_trig2DiffThresholdViewModel.Value;
            }
        }

        /// <summary>
        /// Changing the mode also announces UseTrig1Diff and UseTrig1Sum, because both are computed
        /// from _trig1Mode and have no setters of their own.
        /// </summary>
        public PositionAlignerTriggerParameters.PositionAlignerTrigModes Trig1Mode
        {
            get { return _trig1Mode; }
            set
            {
                _trig1Mode = value;
                RaisePropertyChanged(() => Trig1Mode);
                RaisePropertyChanged(() => UseTrig1Diff);
                RaisePropertyChanged(() => UseTrig1Sum);
                MarkAsModified();
            }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigPolarities Trig1Polarity
        {
            get { return _trig1Polarity; }
            set
            {
                _trig1Polarity = value;
                RaisePropertyChanged(() => Trig1Polarity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// The editor properties raise a change when replaced but do not mark the section modified;
        /// each editor is handed _owner when it is built.
        /// </summary>
        public IntegerUpDownViewModel Trig1SumMaxViewModel
        {
            get { return _trig1SumMaxViewModel; }
            set
            {
                _trig1SumMaxViewModel = value;
                RaisePropertyChanged(() => Trig1SumMaxViewModel);
            }
        }

        public IntegerUpDownViewModel Trig1SumMinViewModel
        {
            get { return _trig1SumMinViewModel; }
            set
            {
                _trig1SumMinViewModel = value;
                RaisePropertyChanged(() => Trig1SumMinViewModel);
            }
        }

        public IntegerUpDownViewModel Trig1DiffThresholdViewModel
        {
            get { return _trig1DiffThresholdViewModel; }
            set
            {
                _trig1DiffThresholdViewModel = value;
                RaisePropertyChanged(() => Trig1DiffThresholdViewModel);
            }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigModes Trig2Mode
        {
            get { return _trig2Mode; }
            set
            {
                _trig2Mode = value;
                RaisePropertyChanged(() => Trig2Mode);
                RaisePropertyChanged(() => UseTrig2Diff);
                RaisePropertyChanged(() => UseTrig2Sum);
                MarkAsModified();
            }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigPolarities Trig2Polarity
        {
            get { return _trig2Polarity; }
            set
            {
                _trig2Polarity = value;
                RaisePropertyChanged(() => Trig2Polarity);
                MarkAsModified();
            }
        }

        public IntegerUpDownViewModel Trig2SumMaxViewModel
        {
            get { return _trig2SumMaxViewModel; }
            set
            {
                _trig2SumMaxViewModel = value;
                RaisePropertyChanged(() => Trig2SumMaxViewModel);
            }
        }

        public IntegerUpDownViewModel Trig2SumMinViewModel
        {
            get { return _trig2SumMinViewModel; }
            set
            {
                _trig2SumMinViewModel = value;
                RaisePropertyChanged(() => Trig2SumMinViewModel);
            }
        }

        public IntegerUpDownViewModel Trig2DiffThresholdViewModel
        {
            get { return _trig2DiffThresholdViewModel; }
            set
            {
                _trig2DiffThresholdViewModel = value;
                RaisePropertyChanged(() => Trig2DiffThresholdViewModel);
            }
        }

        /// <summary>
        /// Maps each trigger mode to its description text from EnumAttribute.EnumDescriptions.
        /// </summary>
        public System.Collections.Generic.Dictionary<PositionAlignerTriggerParameters.PositionAlignerTrigModes, string> TriggerModes
        {
            get { return _triggerModes; }
            set
            {
                _triggerModes = value;
                RaisePropertyChanged(() => TriggerModes);
            }
        }

        public System.Collections.Generic.Dictionary<PositionAlignerTriggerParameters.PositionAlignerTrigPolarities, string> Polarities
        {
            get { return _polarities; }
            set
            {
                _polarities = value;
                RaisePropertyChanged(() => Polarities);
            }
        }

        /// <summary>
        /// True for SumAboveSpecifiedThreshold and SumThresholdAndDiffAboveThreshold, so the
        /// combined mode turns on both this flag and UseTrig1Diff.
        /// </summary>
        public bool UseTrig1Sum
        {
            get { return _trig1Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumAboveSpecifiedThreshold || _trig1Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumThresholdAndDiffAboveThreshold; }
        }

        public bool UseTrig2Sum
        {
            get { return _trig2Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumAboveSpecifiedThreshold || _trig2Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumThresholdAndDiffAboveThreshold; }
        }

        /// <summary>
        /// True for DifferenceAboveSpecifiedThreshold and for the combined sum-and-difference mode;
        /// any other mode gives false.
        /// </summary>
        public bool UseTrig1Diff
        {
            get { return _trig1Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.DifferenceAboveSpecifiedThreshold || _trig1Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumThresholdAndDiffAboveThreshold; }
        }

        public bool UseTrig2Diff
        {
            get { return _trig2Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.DifferenceAboveSpecifiedThreshold || _trig2Mode == PositionAlignerTriggerParameters.PositionAlignerTrigModes.SumThresholdAndDiffAboveThreshold; }
        }

        #region Fields

        private System.Collections.Generic.Dictionary<PositionAlignerTriggerParameters.PositionAlignerTrigModes, string> _triggerModes;
        private System.Collections.Generic.Dictionary<PositionAlignerTriggerParameters.PositionAlignerTrigPolarities, string> _polarities;
        private PositionAlignerTriggerParameters.PositionAlignerTrigModes _trig1Mode;
        private PositionAlignerTriggerParameters.PositionAlignerTrigPolarities _trig1Polarity;
        private IntegerUpDownViewModel _trig1SumMaxViewModel;
        private IntegerUpDownViewModel _trig1SumMinViewModel;
        private IntegerUpDownViewModel _trig1DiffThresholdViewModel;
        
        private PositionAlignerTriggerParameters.PositionAlignerTrigModes _trig2Mode;
        private PositionAlignerTriggerParameters.PositionAlignerTrigPolarities _trig2Polarity;
        private IntegerUpDownViewModel _trig2SumMaxViewModel;
        private IntegerUpDownViewModel _trig2SumMinViewModel;
        private IntegerUpDownViewModel _trig2DiffThresholdViewModel;
        /// <summary>
        /// The handler is held for the view model's life: GetSettings subscribes to it, and the
        /// channel 1 sum minimum editor feeds it.
        /// </summary>
        private readonly SharedSumHandler _sharedSumHandler;

        #endregion

        /// <summary>
        /// Holds one sum value and announces each change, so every subscriber can follow the value
        /// set through SetSum.
        /// </summary>
        public class SharedSumHandler
        {
            public SharedSumHandler(int sharedSum)
            {
                SharedSum = sharedSum;
            }

            public delegate void SharedSumChangedDelegate(int sharedSum);
            public event SharedSumChangedDelegate SharedSumChanged;

            /// <summary>
            /// Stores the value and raises SharedSumChanged even when the value is unchanged, so
            /// the callers here compare first; with no subscribers, the null-conditional call does
            /// nothing.
            /// </summary>
            public void SetSum(int sharedSum)
            {
                SharedSum = sharedSum;
                SharedSumChanged?.Invoke(sharedSum);
            }

            /// <summary>
            /// The setter is private, so the constructor and SetSum are the only ways to change the
            /// sum, and only SetSum raises the event.
            /// </summary>
            public int SharedSum { get; private set; }
        }
    }
}
