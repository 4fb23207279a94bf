/*
 * View models that edit individual sections of a laser source's device settings (MMI, operating
 * mode, trigger IO and input source), plus a separate view model for the jog step size. Each
 * section view model uses the same cycle. GetSettings copies one section into bindable properties
 * and sets IsValid and ActiveSettings only when that section exists. PutSettings writes the
 * properties back into the same section. ExtJogParamsViewModel instead talks to a connected device
 * through KCubeLaserSourceModel, keeping the device's current step apart from an edited one.
 * Initialize must run before its other methods, since they read the laser source and factory it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Views;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;


namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    /// <summary>
    /// Shared base that fixes the settings type to ILaserSourceDeviceSettings and passes owner and
    /// the advanced flag straight to the generic base; every derived class in this file passes
    /// false for that flag.
    /// </summary>
    public abstract class LaserSettingsViewModel : SettingsBaseViewModel<ILaserSourceDeviceSettings>
    {
        protected LaserSettingsViewModel(IEditableSource owner, bool advancedSettings) : base(owner, advancedSettings)
        {
        }
    }


    /// <summary>
    /// Named group of laser settings view models, built empty or from a ready list, that the
    /// generic base presents as one settings page.
    /// </summary>
    public class LaserSourceSettingsPages : SettingsPages<ILaserSourceDeviceSettings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LaserSourceSettingsPages"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public LaserSourceSettingsPages(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LaserSourceSettingsPages"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="list">The list of settings.</param>
        public LaserSourceSettingsPages(string name, List<SettingsBaseViewModel<ILaserSourceDeviceSettings>> list)
            : base(name, list)
        {
        }
    }

    #region MMISettingsViewModel
    /// <summary>
    /// This class wraps <see cref="ILaserSourceDeviceSettings"/>.MMI
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.LaserSettingsViewModel" />
    public class MMISettingsViewModel : LaserSettingsViewModel
    {
        /// <summary>
        /// Not an advanced settings page, so false is passed to the base constructor.
        /// </summary>
        public MMISettingsViewModel(IEditableSource owner) : base(owner, false) { }
        protected string DisplayUnits(int mode) { return "%"; }

        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that when the MMI section is null the view model stays invalid
            // after the base call.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            MMISettings settingsSection = deviceSettings.MMI;
            if (settingsSection != null)
            {
                _updateOwner = false; //don't update owners as we only want to reset from config

                // A fresh up-down view model is built on every load from the stored intensity,
                // with the literals 30, 100 and 1 and the "%" unit, replacing any earlier instance
                // and its edits.
                DisplayIntensity = new IntegerUpDownViewModel(_owner, settingsSection.DisplayIntensity, 30, 100, 1, "%", "");

                // Turned back on so later user edits reach the owner again.
                _updateOwner = true;

                // Whether this section counts as active is judged by the section itself for the
                // given load option.
                ActiveSettings = settingsSection.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// DisplayIntensity is only created by GetSettings, so a load with an MMI section comes
        /// before this write-back.
        /// </summary>
        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            MMISettings settingsSection = deviceSettings.MMI;
            if (settingsSection != null)
            {
                settingsSection.DisplayIntensity = DisplayIntensity.Value;
            }
        }

        private IntegerUpDownViewModel _displayIntensity;
        public IntegerUpDownViewModel DisplayIntensity
        {
            get { return _displayIntensity; }
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }

    }
    #endregion



    #region OpModeSettingsViewModel
    /// <summary>
    /// This class wraps <see cref="ILaserSourceDeviceSettings"/>.OpMode
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.LaserSettingsViewModel" />
    public class OpModeSettingsViewModel : LaserSettingsViewModel
    {
        public OpModeSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Maps every operating-mode enum value to its description, giving the list the view
            // binds its choices to.
            OpModes = EnumAttribute.EnumDescriptions<LaserSourceOPMode.OpModes>();
        }

        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            OpModeSettings settingsSection = deviceSettings.OpMode;
            if (settingsSection != null)
            {
                _updateOwner = false; //don't update owners as we only want to reset from config
                // Going through the property raises change notification and also calls
                // MarkAsModified, even while loading.
                OpMode = settingsSection.OperatingMode;
                _updateOwner = true;
                ActiveSettings = settingsSection.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            OpModeSettings settingsSection = deviceSettings.OpMode;
            if (settingsSection != null)
            {
                // Writes the selected mode back; with no OpMode section nothing is written.
                settingsSection.OperatingMode = OpMode;
            }
        }

        private Dictionary<LaserSourceOPMode.OpModes, string> _opModes;
        public Dictionary<LaserSourceOPMode.OpModes, string> OpModes
        {
            get { return _opModes; }
            set
            {
                _opModes = value;
                RaisePropertyChanged(() => OpModes);
            }
        }

        private LaserSourceOPMode.OpModes _opMode;
        public LaserSourceOPMode.OpModes OpMode
        {
            get { return _opMode; }
            set
            {
                _opMode = value;
                RaisePropertyChanged(() => OpMode);
                MarkAsModified();
            }
        }
    }
    #endregion



    #region TriggerIOSettingsViewModel
    /// <summary>
    /// This class wraps <see cref="ILaserSourceDeviceSettings"/>.TriggerIO
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.LaserSettingsViewModel" />
    public class TriggerIOSettingsViewModel : LaserSettingsViewModel
    {
        public TriggerIOSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Starts with every trigger mode and its description, then drops the two
            // external-control modes so they cannot be picked.
            TriggerModes = EnumAttribute.EnumDescriptions<LaserSourceTriggerIO.TriggerIOModes>();
            //GUI doesn't allow to select external laser power control and external laser index control
            TriggerModes.Remove(LaserSourceTriggerIO.TriggerIOModes.ExtLsPwrCtrl);
            TriggerModes.Remove(LaserSourceTriggerIO.TriggerIOModes.ExtLsIndexCtrl);

            // Polarities are all kept, unlike the modes.
            TriggerPolarities = EnumAttribute.EnumDescriptions<LaserSourceTriggerIO.TriggerPolarities>();
        }

        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            TriggerIOSettings settingsSection = deviceSettings.TriggerIO;
            if (settingsSection != null)
            {
                _updateOwner = false; //don't update owners as we only want to reset from config
                Trigger1Polarity = settingsSection.TriggerPolarity1;
                // Each loaded mode goes through FilterTriggerModes so the selection is always one
                // of the modes left in TriggerModes.
                Trigger1Mode = FilterTriggerModes(settingsSection.TriggerMode1);
                Trigger2Polarity = settingsSection.TriggerPolarity2;
                Trigger2Mode = FilterTriggerModes(settingsSection.TriggerMode2);
                _updateOwner = true;
                IsValid = true;
                ActiveSettings = settingsSection.IsActiveSettings(settingsLoadOption);
            }
        }

        /// <summary>
        /// Swaps the two removed external-control modes for Disabled and marks the page modified,
        /// so the swap counts as a pending change. For example, a device reporting ExtLsPwrCtrl on
        /// trigger 1 shows Disabled, and a later PutSettings writes Disabled to the device
        /// settings. Other modes pass through unchanged.
        /// </summary>
        private LaserSourceTriggerIO.TriggerIOModes FilterTriggerModes(LaserSourceTriggerIO.TriggerIOModes mode)
        {
            if(mode == LaserSourceTriggerIO.TriggerIOModes.ExtLsPwrCtrl 
                || mode == LaserSourceTriggerIO.TriggerIOModes.ExtLsIndexCtrl)
            {
                MarkAsModified();
                return LaserSourceTriggerIO.TriggerIOModes.Disabled;
            }
            return mode;
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            TriggerIOSettings settingsSection = deviceSettings.TriggerIO;
            if (settingsSection != null)
            {
                // Uses the backing fields, which hold the same values as the public properties.
                settingsSection.TriggerMode1 = _trigger1Mode;
                settingsSection.TriggerPolarity1 = _trigger1Polarity;
                settingsSection.TriggerMode2 = _trigger2Mode;
                settingsSection.TriggerPolarity2 = _trigger2Polarity;
            }
        }

        private Dictionary<LaserSourceTriggerIO.TriggerIOModes, string> _triggerModes;
        public Dictionary<LaserSourceTriggerIO.TriggerIOModes, string> TriggerModes
        {
            get { return _triggerModes; }
            set
            {
                _triggerModes = value;
                RaisePropertyChanged(() => TriggerModes);
            }
        }

        private Dictionary<LaserSourceTriggerIO.TriggerPolarities, string> _triggerPolarities;
        public Dictionary<LaserSourceTriggerIO.TriggerPolarities, string> TriggerPolarities
        {
            get { return _triggerPolarities; }
            set
            {
                _triggerPolarities = value;
                RaisePropertyChanged(() => TriggerPolarities);
            }
        }

        private LaserSourceTriggerIO.TriggerIOModes _trigger1Mode;
        public LaserSourceTriggerIO.TriggerIOModes Trigger1Mode
        {
            get { return _trigger1Mode; }
            set
            {
                _trigger1Mode = value;
                RaisePropertyChanged(() => Trigger1Mode);
                MarkAsModified();
            }
        }

        private LaserSourceTriggerIO.TriggerPolarities _trigger1Polarity;
        public LaserSourceTriggerIO.TriggerPolarities Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set
            {
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        private LaserSourceTriggerIO.TriggerIOModes _trigger2Mode;
        public LaserSourceTriggerIO.TriggerIOModes Trigger2Mode
        {
            get { return _trigger2Mode; }
            set
            {
                _trigger2Mode = value;
                RaisePropertyChanged(() => Trigger2Mode);
                MarkAsModified();
            }
        }

        private LaserSourceTriggerIO.TriggerPolarities _trigger2Polarity;
        public LaserSourceTriggerIO.TriggerPolarities Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set
            {
                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }
    }
    #endregion



    #region InputSourceSettingsViewModel
    /// <summary>
    /// This class wraps <see cref="ILaserSourceDeviceSettings"/>.InputSource
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.LaserSettingsViewModel" />
    public class InputSourceSettingsViewModel : LaserSettingsViewModel
    {
        public InputSourceSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // Fills the choices from the input-source flags enum, replacing the empty dictionary
            // the field starts with.
            InputSources = EnumAttribute.EnumDescriptions<InputSourceSettings.LaserSourceInputSourceFlags>();
        }

        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            InputSourceSettings settingsSection = deviceSettings.InputSource;
            if (settingsSection != null)
            {
                _updateOwner = false; //don't update owners as we only want to reset from config

                // The stored flag goes through ValidateValue with InputSourceNone supplied before
                // it reaches the bound property.
                InputSource = settingsSection.InputSource.ValidateValue(InputSourceSettings.LaserSourceInputSourceFlags.InputSourceNone);

                _updateOwner = true;
                ActiveSettings = settingsSection.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            InputSourceSettings settingsSection = deviceSettings.InputSource;
            if (settingsSection != null)
            {
                settingsSection.InputSource = InputSource;
            }
        }

        /// <summary>
        /// Starts empty so bindings see a non-null dictionary before the constructor replaces it.
        /// </summary>
        private Dictionary<InputSourceSettings.LaserSourceInputSourceFlags, string> _inputSources = new Dictionary<InputSourceSettings.LaserSourceInputSourceFlags, string>() ;
        public Dictionary<InputSourceSettings.LaserSourceInputSourceFlags, string> InputSources
        {
            get { return _inputSources; }
            set
            {
                _inputSources = value;
                RaisePropertyChanged(() => InputSources);
            }
        }

        private InputSourceSettings.LaserSourceInputSourceFlags _inputSource;
        public InputSourceSettings.LaserSourceInputSourceFlags InputSource
        {
            get { return _inputSource; }
            set
            {
                _inputSource = value;
                RaisePropertyChanged(() => InputSource);
                MarkAsModified();
            }
        }
    }
    #endregion

    #region ExtJogParamsViewModel
    /// <summary>
    /// Edits the jog step size of a connected laser source in mW. It keeps the value last read from
    /// or applied to the device apart from the value being edited, and their difference drives the
    /// Modified and CanApply flags.
    /// </summary>
    public class ExtJogParamsViewModel : ObservableObject
    {
        /// <summary>
        /// Step size last read from or applied to the device; StepSize compares against it.
        /// </summary>
        private decimal _currentStepSize;
        /// <summary>
        /// Step size currently being edited.
        /// </summary>
        private decimal _stepSize;
        private decimal _minStepSize;
        private decimal _maxStepSize;
        private string _jogStepStr;
        private bool _isStepSizeInvalid;

        private LaserSourceConfiguration _deviceConfiguration;
        private KCubeLaserSourceModel _laserSource;
        private DeviceSettingsFactory _createSettingsFactory;

        private ICommand _getSetCommand;
        /// <summary>
        /// The command is created on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand ClickSetCommand => _getSetCommand ?? (_getSetCommand = new RelayCommand<string>(Set));

        private ICommand _getResetCommand;
        public ICommand ClickResetCommand => _getResetCommand ?? (_getResetCommand = new RelayCommand<string>(Reset));

        /// <summary>
        /// Stores the collaborators used later. The device's step is only read when a laser source
        /// is present and its controller is connected, so otherwise the current step stays at its
        /// default of 0.
        /// </summary>
        public void Initialize(KCubeLaserSourceModel laserSource, LaserSourceConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _laserSource = laserSource;
            _deviceConfiguration = deviceConfiguration;
            _createSettingsFactory = createSettingsFactory;
            if (_laserSource != null)
                if (_laserSource.Controller.IsConnected)
                {
                    SetJogStepSize(_laserSource.Device.GetJogStepSize());
                }
        }

        /// <summary>
        /// Rereads the step from the device when connected; this discards any unapplied edit,
        /// because SetJogStepSize resets StepSize.
        /// </summary>
        public void RefreshParameters()
        {
            if (_laserSource.Controller.IsConnected)
            {
                SetJogStepSize(_laserSource.Device.GetJogStepSize());
            }
        }

        /// <summary>
        /// Applies the edited step. It sends the step to the device and copies it into the settings
        /// object for the stored configuration, but only while the controller is connected. It then
        /// adopts the edited step as current, so StepSizeModified becomes false. For example,
        /// editing 1.0 to 2.5 and applying leaves current and edited both at 2.5, shown as "2.5
        /// mW".
        /// </summary>
        private void Set(string pars)
        {
            if (_laserSource.Controller.IsConnected)
            {
                _laserSource.Device.SetJogStepSize(StepSize);
            }

            ThorlabsLaserSourceSettings settings = _createSettingsFactory.GetSettings(_deviceConfiguration) as ThorlabsLaserSourceSettings;
            if (settings != null && _laserSource.Controller.IsConnected)
            { settings.Control.JogStepSize = StepSize; }
            
            SetJogStepSize(StepSize);

            // A parameter of "1" keeps the popup open; null, empty or any other value closes it.
            if (string.IsNullOrEmpty(pars) || pars != "1")
                IsOpen1 = false;
        }

        /// <summary>
        /// Drops the edit by copying the current step back into StepSize, then closes the popup
        /// unless the parameter is "1".
        /// </summary>
        private void Reset(string pars)
        {
            ResetJogParameters();

            if (string.IsNullOrEmpty(pars) || pars != "1")
                IsOpen1 = false;
        }

        private bool _isOpen1;
        public bool IsOpen1
        {
            get { return _isOpen1; }
            set
            {
                _isOpen1 = value;
                RaisePropertyChanged(() => IsOpen1);
            }
        }

        /// <summary>
        /// Records a new current step, then resets the edited value to it so the view shows no
        /// pending change.
        /// </summary>
        protected void SetJogStepSize(decimal stepSize)
        {
            _currentStepSize = stepSize;
            ResetJogParameters();
        }

        public void ResetJogParameters()
        {
            StepSize = _currentStepSize;
            RefreshDisplay();
        }

        /// <summary>
        /// Bounds are fixed at 0.01 to 10.0 regardless of device. The label uses the current step,
        /// not the edited one, so 2.5 gives "2.5 mW". The derived flags are raised again because
        /// the current step may have changed.
        /// </summary>
        public void RefreshDisplay()
        {
            MaxStepSize = 10.0m;
            MinStepSize = 0.01m;
            JogStepStr = string.Format("{0} mW", _currentStepSize);
            RaisePropertyChanged(() => StepSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }

        /// <summary>
        /// Each change re-raises the derived flags, since they compare this value with the current
        /// step.
        /// </summary>
        public decimal StepSize
        {
            get { return _stepSize; }
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
                RaisePropertyChanged(() => StepSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public decimal MinStepSize
        {
            get { return _minStepSize; }
            set
            {
                _minStepSize = value;
                RaisePropertyChanged(() => MinStepSize);
            }
        }

        public decimal MaxStepSize
        {
            get { return _maxStepSize; }
            set
            {
                _maxStepSize = value;
                RaisePropertyChanged(() => MaxStepSize);
            }
        }

        public string JogStepStr
        {
            get { return _jogStepStr; }
            set
            {
                _jogStepStr = value;
                RaisePropertyChanged(() => JogStepStr);
            }
        }

        /// <summary>
        /// Decimal equality compares numeric value, so 1.0 and 1.00 count as unchanged.
        /// </summary>
        public bool StepSizeModified
        {
            get { return !_stepSize.Equals(_currentStepSize); }
        }

        public bool Modified
        {
            get
            {
                return StepSizeModified;
            }
        }

        /// <summary>
        /// Only set from outside this class; true blocks CanApply whatever the step values.
        /// </summary>
        public bool IsStepSizeInvalid
        {
            get { return _isStepSizeInvalid; }
            set
            {
                _isStepSizeInvalid = value;
                RaisePropertyChanged(() => IsStepSizeInvalid);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public bool IsChangeValid
        {
            get { return !IsStepSizeInvalid; }
        }

        /// <summary>
        /// True only for a real, valid edit. For example, with current 1.0, edited 1.5 and no
        /// invalid flag it is true, while edited 1.0 or an invalid step gives false.
        /// </summary>
        public bool CanApply
        {
            get { return Modified && IsChangeValid; }
        }
    }
    #endregion
}
