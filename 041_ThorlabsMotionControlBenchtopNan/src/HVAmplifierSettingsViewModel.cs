/*
 * Presents the high-voltage amplifier section of a benchtop NanoTrak settings object for editing
 * and copies it back. GetSettings reads the section into five bindable selections and sets
 * ActiveSettings and IsValid. PutSettings writes those selections back into the same kind of
 * object. Each selection setter raises a change notification and calls MarkAsModified, and the
 * three dictionaries built in the constructor supply the choice lists. IsValid becomes true only
 * when the passed object is a ThorlabsNanoTrakSettings whose HVAmplifier section is non-null.
 */
namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Exposes CurrentLimit1/2 and FeedbackSignal1/2 per channel, but only one LowPassFilter value,
    /// which is shared by both channels.
    /// </summary>
    public class HVAmplifierSettingsViewModel : NanoTrakSettingsViewModel
    {
        #region Constructors

        public HVAmplifierSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Each table maps an enum value to its description string from EnumAttribute. The
            // tables are filled once here, and GetSettings never rebuilds them.
            CurrentLimits = EnumAttribute.EnumDescriptions<HVAmplifier.CurrentLimits>();
            FeedbackSignals = EnumAttribute.EnumDescriptions<HVAmplifier.FeedbackSignalSelections>();
            LowPassFilters = EnumAttribute.EnumDescriptions<HVAmplifier.OutputLowPassFilters>();
        }
        #endregion

        #region Public Methods

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared before anything else. A settings object of another type, or one
            // without an HVAmplifier section, then leaves the view model marked invalid instead of
            // keeping the state from the previous load.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // The as-cast yields null for any other INanoTrakDeviceSettings implementation, and in
            // that case nothing after the base call runs.
            Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings deviceConfiguration = deviceSettings as Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings;
            if (deviceConfiguration != null)
            {
                GenericNanoTrakCLI.HVAmplifierSettings hvAmplifier = deviceConfiguration.HVAmplifier;

                if (hvAmplifier != null)
                {
                    // _updateOwner is held false only while the stored values are copied in
                    // through the setters, each of which calls MarkAsModified. It is set back to
                    // true before ActiveSettings and IsValid are updated.
                    _updateOwner = false;
                    CurrentLimit1 = hvAmplifier.CurrentLimit1;
                    CurrentLimit2 = hvAmplifier.CurrentLimit2;
                    // Only LowPassFilter1 is read. PutSettings writes this one value to both
                    // LowPassFilter1 and LowPassFilter2, so a different LowPassFilter2 held in the
                    // settings is overwritten on the next save.
                    LowPassFilter = hvAmplifier.LowPassFilter1;
                    FeedbackSignal1 = hvAmplifier.FeedbackSignal1;
                    FeedbackSignal2 = hvAmplifier.FeedbackSignal2;
                    _updateOwner = true;

                    ActiveSettings = hvAmplifier.IsActiveSettings(settingsLoadOption);
                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Writes the current selections into the HVAmplifier section of the passed object. Other
        /// object types and a null section are left untouched, and no error is raised.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings deviceConfiguration = deviceSettings as Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings;
            if (deviceConfiguration != null)
            {
                GenericNanoTrakCLI.HVAmplifierSettings hvAmplifier = deviceConfiguration.HVAmplifier;

                if (hvAmplifier != null)
                {
                    hvAmplifier.CurrentLimit1 = CurrentLimit1;
                    hvAmplifier.CurrentLimit2 = CurrentLimit2;
                    hvAmplifier.LowPassFilter1 = LowPassFilter;
                    hvAmplifier.LowPassFilter2 = LowPassFilter;
                    hvAmplifier.FeedbackSignal1 = FeedbackSignal1;
                    hvAmplifier.FeedbackSignal2 = FeedbackSignal2;
                    // Both trigger modes are set to TriggerModeUnknown on every save, whatever the
                    // section held before. No property in this class exposes them.
                    hvAmplifier.TriggerMode1 = HVAmplifier.BNCTriggerModes.TriggerModeUnknown;
                    hvAmplifier.TriggerMode2 = HVAmplifier.BNCTriggerModes.TriggerModeUnknown;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Like the other selection setters, this one raises PropertyChanged and calls
        /// MarkAsModified on every assignment, even when the value is unchanged.
        /// </summary>
        public HVAmplifier.CurrentLimits CurrentLimit1
        {
            get
            {
                return _currentLimit1; 
            }
            set
            {
                _currentLimit1 = value;
                RaisePropertyChanged(() => CurrentLimit1);
                MarkAsModified();
            }
        }

        public HVAmplifier.CurrentLimits CurrentLimit2
        {
            get
            {
                return _currentLimit2;
            }
            set
            {
                _currentLimit2 = value;
                RaisePropertyChanged(() => CurrentLimit2);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Unlike the selection setters, the table setters raise PropertyChanged without calling
        /// MarkAsModified.
        /// </summary>
        public Dictionary<HVAmplifier.CurrentLimits, string> CurrentLimits
        {
            get
            {
                return _currentLimits;
            }
            set
            {
                _currentLimits = value;
                RaisePropertyChanged(() => CurrentLimits);
            }
        }

        public HVAmplifier.OutputLowPassFilters LowPassFilter
        {
            get
            {
                return _lowPassFilter;
            }
            set
            {
                _lowPassFilter = value;
                RaisePropertyChanged(() => LowPassFilter);
                MarkAsModified();
            }
        }

        public Dictionary<HVAmplifier.OutputLowPassFilters, string> LowPassFilters
        {
            get
            {
                return _lowPassFilters;
            }
            set
            {
                _lowPassFilters = value;
                RaisePropertyChanged(() => LowPassFilters);
            }
        }

        public HVAmplifier.FeedbackSignalSelections FeedbackSignal1
        {
            get
            {
                return _feedbackSignal1; 
            }
            set
            {
                _feedbackSignal1 = value;
                RaisePropertyChanged(() => FeedbackSignal1);
                MarkAsModified();
            }
        }

        public HVAmplifier.FeedbackSignalSelections FeedbackSignal2
        {
            get
            {
                return _feedbackSignal2; 
            }
            set
            {
                _feedbackSignal2 = value;
                RaisePropertyChanged(() => FeedbackSignal2);
                MarkAsModified();
            }
        }

        public Dictionary<HVAmplifier.FeedbackSignalSelections, string> FeedbackSignals
        {
            get
            {
                return _feedbackSignals;
            }
            set
            {
                _feedbackSignals = value;
                RaisePropertyChanged(() => FeedbackSignals);
            }
        }
        #endregion

        #region Fields

        private Dictionary<HVAmplifier.CurrentLimits, string> _currentLimits;
        private Dictionary<HVAmplifier.OutputLowPassFilters, string> _lowPassFilters;
        private Dictionary<HVAmplifier.FeedbackSignalSelections, string> _feedbackSignals;
        private HVAmplifier.CurrentLimits _currentLimit1;
        private HVAmplifier.CurrentLimits _currentLimit2;
        private HVAmplifier.OutputLowPassFilters _lowPassFilter;
        private HVAmplifier.FeedbackSignalSelections _feedbackSignal1;
        private HVAmplifier.FeedbackSignalSelections _feedbackSignal2;
        #endregion
    }
}
