/*
 * Presents the input/output settings of an integrated precision piezo device as bindable
 * properties for an editing view. GetSettings copies the IO section of a device-settings object
 * into five enum properties and an invert flag. PutSettings writes the same six values back, so a
 * caller loads with GetSettings, lets the view edit, then saves with PutSettings. Both methods
 * reach the section only when the settings object is the integrated precision piezo kind and its
 * IO section is non-null. The constructor fills enum-to-description dictionaries that a view can
 * offer as the choices for each selector.
 */
namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings {

    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
    using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
    using System;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericPiezoUI;

    public class IOSettingsViewModel :PiezoSettingsBaseViewModel<IPiezoDeviceSettings> {

        #region fields
        /// <summary>
        /// Backing fields for the six values that are copied to and from the IO section; each is
        /// set only through its property so change notification and MarkAsModified run.
        /// </summary>
        private IOSettings.IPPIOControlModes _controlMode;
        private IOSettings.IPPIOOutputModes _outputMode;
        private IOSettings.IPPIOOutputBandwidths _outputBandwidth;
        private IOSettings.IPPIOFeedbackSourceDefinitions _feedbackSource;
        private IOSettings.IPPIODisplayIntensitys _displayIntensity;

        /// <summary>
        /// Choice lists mapping each enum value to its description text, built once in the
        /// constructor.
        /// </summary>
        private Dictionary<IOSettings.IPPIOControlModes, string> _controlModes;
        private Dictionary<IOSettings.IPPIOOutputModes, string> _outputModes;
        private Dictionary<IOSettings.IPPIOOutputBandwidths, string> _outputBandwidths;
        private Dictionary<IOSettings.IPPIOFeedbackSourceDefinitions, string> _feedbackSources;
        private Dictionary<IOSettings.IPPIODisplayIntensitys, string> _displayIntensitys;

        private readonly PiezoSettingsOptions.PiezoTypes _piezoType;
        private PiezoSettingsOptions _options;
        private bool _feedbackSourceEnabled;
        private bool _invertFeedbackSource;
        private bool _showInvertFeedbackSource;
        private bool _showDisplayIntensity;
        private string _header;
        #endregion
        /// <summary>
        /// Options must be non-null, because its PiezoType is read at once; showDisplayIntensity is
        /// fixed for the life of the view model.
        /// </summary>
        public IOSettingsViewModel(IEditableSource owner, PiezoSettingsOptions options, Boolean showDisplayIntensity)
            : base(owner, false) {

            _options = options;
            _piezoType = options.PiezoType;
            _showDisplayIntensity = showDisplayIntensity;

            // Each dictionary holds every member of its enum with the text EnumAttribute gives it,
            // so a selector shows all values the enum defines.
            OutputModes = EnumAttribute.EnumDescriptions<IOSettings.IPPIOOutputModes>();
            ControlModes = EnumAttribute.EnumDescriptions<IOSettings.IPPIOControlModes>();
            OutputBandwidths = EnumAttribute.EnumDescriptions<IOSettings.IPPIOOutputBandwidths>();
            FeedbackSources = EnumAttribute.EnumDescriptions<IOSettings.IPPIOFeedbackSourceDefinitions>();
            DisplayIntensitys = EnumAttribute.EnumDescriptions<IOSettings.IPPIODisplayIntensitys>();
            _header = "Device Control";
        }

        private void StageUpdated(object sender, EventArgs e) {

        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption) {

            // Validity is cleared before loading and set again only after a successful copy, so a
            // failed load leaves the view model marked invalid while the properties keep their
            // earlier values.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            IOSettings ioSettings = null;
            // A settings object of another piezo type gives a null cast, which leaves ioSettings
            // null and skips the copy.
            var IPPdeviceSettings = deviceSettings as IIntegratedPrecisionPiezoDeviceSettings;
            if (IPPdeviceSettings != null) {
                ioSettings = IPPdeviceSettings.IO;
            }

            if (ioSettings != null) {
                // _updateOwner is false while the six values are assigned and true again
                // afterwards, so every setter's MarkAsModified call during the load happens with
                // the flag cleared; the load order here is the same as the write order in
                // PutSettings.
                _updateOwner = false;
                ControlMode = ioSettings.ControlMode;
                OutputMode = ioSettings.OutputMode;
                OutputBandwidth = ioSettings.OutputBandwidth;
                FeedbackSource = ioSettings.FeedbackSource;
                DisplayIntensity = ioSettings.DisplayIntensity;
                InvertFeedbackSource = ioSettings.InvertFeedback;
                _updateOwner = true;
                
                // Whether these are the active settings depends on the load option passed in, and
                // is decided by the IO section itself.
                ActiveSettings = ioSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }

        }

        public override void PutSettings(IPiezoDeviceSettings deviceSettings) {
            IOSettings ioSettings = null;
            // When the object is not the integrated precision piezo kind, or its IO section is
            // null, nothing is written and no error is raised.
            var IPPdeviceSettings = deviceSettings as IIntegratedPrecisionPiezoDeviceSettings;
            if (IPPdeviceSettings != null) {
                ioSettings = IPPdeviceSettings.IO;
            }

            if (ioSettings != null) {
                ioSettings.ControlMode = ControlMode;
                ioSettings.OutputMode = OutputMode;
                ioSettings.OutputBandwidth = OutputBandwidth;
                ioSettings.FeedbackSource = FeedbackSource;
                ioSettings.DisplayIntensity = DisplayIntensity;
                ioSettings.InvertFeedback = InvertFeedbackSource;
            }
        }

        /// <summary>
        /// Like the other enum setters, this one raises PropertyChanged and calls MarkAsModified on
        /// every assignment, even when the value does not change.
        /// </summary>
        public IOSettings.IPPIOControlModes ControlMode {
            get { return _controlMode; }
            set {
                _controlMode = value;
                RaisePropertyChanged(() => ControlMode);
                MarkAsModified();
            }
        }

        public IOSettings.IPPIOOutputModes OutputMode {
            get { return _outputMode; }
            set {
                _outputMode = value;
                RaisePropertyChanged(() => OutputMode);
                MarkAsModified();
            }
        }

        public IOSettings.IPPIOOutputBandwidths OutputBandwidth {
            get { return _outputBandwidth; }
            set {
                _outputBandwidth = value;
                RaisePropertyChanged(() => OutputBandwidth);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Changing this flag raises PropertyChanged but does not mark the settings as modified,
        /// because it is not written to the device settings.
        /// </summary>
        public Boolean FeedbackSourceEnabled {
            get { return _feedbackSourceEnabled; }
            set {
                _feedbackSourceEnabled = value;
                RaisePropertyChanged(() => FeedbackSourceEnabled);
            }
        }

        public IOSettings.IPPIOFeedbackSourceDefinitions FeedbackSource {
            get { return _feedbackSource; }
            set {
                _feedbackSource = value;
                RaisePropertyChanged(() => FeedbackSource);
                MarkAsModified();
            }
        }

        public IOSettings.IPPIODisplayIntensitys DisplayIntensity {
            get { return _displayIntensity; }
            set {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Unlike the enum properties, this setter does nothing when the value is unchanged, so
        /// assigning the same value during a load neither notifies nor marks modified.
        /// </summary>
        public bool InvertFeedbackSource {
            get { return _invertFeedbackSource; }
            set {
                if (_invertFeedbackSource != value) {
                    _invertFeedbackSource = value;
                    RaisePropertyChanged(() => InvertFeedbackSource);
                    MarkAsModified();
                }
            }
        }

        /// <summary>
        /// A view-only flag: it notifies on change but is never copied to or from the device
        /// settings.
        /// </summary>
        public bool ShowInvertFeedbackSource {
            get { return _showInvertFeedbackSource; }
            set {
                if (_showInvertFeedbackSource != value) {
                    _showInvertFeedbackSource = value;
                    RaisePropertyChanged(() => ShowInvertFeedbackSource);
                }
            }
        }



        /// <summary>
        /// The setter replaces the whole dictionary and notifies, so a bound list refreshes only
        /// when a new dictionary is assigned, not when the existing one is changed in place.
        /// </summary>
        public Dictionary<IOSettings.IPPIOControlModes, string> ControlModes {

            get { return _controlModes; }
            set {
                _controlModes = value;
                RaisePropertyChanged(() => ControlModes);
            }
        }

        public Dictionary<IOSettings.IPPIOOutputModes, string> OutputModes {
            get { return _outputModes; }
            set {
                _outputModes = value;
                RaisePropertyChanged(() => OutputModes);
            }
        }

        public Dictionary<IOSettings.IPPIOOutputBandwidths, string> OutputBandwidths {
            get { return _outputBandwidths; }
            set {
                _outputBandwidths = value;
                RaisePropertyChanged(() => OutputBandwidths);
            }
        }

        public Dictionary<IOSettings.IPPIOFeedbackSourceDefinitions, string> FeedbackSources {
            get { return _feedbackSources; }
            set {
                _feedbackSources = value;
                RaisePropertyChanged(() => FeedbackSources);
            }
        }

        public Dictionary<IOSettings.IPPIODisplayIntensitys, string> DisplayIntensitys {
            get { return _displayIntensitys; }
            set {
                _displayIntensitys = value;
                RaisePropertyChanged(() => DisplayIntensitys);
            }
        }

        /// <summary>
        /// Read-only; its value comes from the constructor argument and raises no change
        /// notification.
        /// </summary>
        public Boolean ShowDisplayIntensity { get { return _showDisplayIntensity; } }

        /// <summary>
        /// Always returns the fixed text set in the constructor.
        /// </summary>
        public String Header
        {
            get{return _header;}
        }
    }
}
