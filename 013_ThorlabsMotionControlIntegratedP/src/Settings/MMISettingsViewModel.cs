/*
 * Edits the KCubeMMISettings of a piezo device: voltage step, two preset voltages, display
 * intensity, dim intensity and timeout, and the wheel's direction, rate and mode. GetSettings
 * copies each value from the device's MMISettings into a bindable property, and PutSettings writes
 * each one back. The constructor fills the description dictionaries that list the enum choices.
 * Every scalar setter raises its own change notification and calls MarkAsModified. GetSettings
 * must run before PutSettings, because it creates the DisplayTimeout up-down view model that
 * PutSettings reads.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using static Thorlabs.MotionControl.GenericPiezoCLI.Settings.KCubeMMISettings;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerCLI;
using System.Windows;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class MMISettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        /// <summary>
        /// Plain integers copied to and from the matching KCubeMMISettings fields; they hold 0
        /// until GetSettings runs.
        /// </summary>
        int _voltageStep = 0;
        int _presetVoltage1 = 0;
        int _presetVoltage2 = 0;
        int _displayIntensity = 0;
        /// <summary>
        /// Only the timeout uses an up-down view model, and a new one is created on each load.
        /// </summary>
        IntegerUpDownViewModel _displayTimeout;
        int _displayDimIntensity = 0;
        VoltageChangeRates _voltageChangeRate;
        /// <summary>
        /// Enum-to-description maps built once in the constructor as choice lists for binding.
        /// </summary>
        Dictionary<VoltageChangeRates, String> _voltageChangeRates;
        DirectionTypes _directionSense;
        Dictionary<DirectionTypes, String> _wheelDirections;
        KCubeWheelMode _wheelMode;
        Dictionary<KCubeWheelMode, String> _wheelModes;

        string _voltageRateText;


        /// <summary>
        /// The feedback control mode and maxVoltage arguments are not used here.
        /// </summary>
        public MMISettingsViewModel(IEditableSource owner, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlModeSource, int maxVoltage)
            : base(owner, false)
        {
            // Built before any settings load, so the choice lists are ready for binding.
            VoltageChangeRates = EnumAttribute.EnumDescriptions<VoltageChangeRates>();
            WheelModes = EnumAttribute.EnumDescriptions<KCubeWheelMode>();
            WheelDirections = EnumAttribute.EnumDescriptions<DirectionTypes>();

            VoltageRateText = "Knob Sensitivity";

        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first; only a completed load sets it back to true.
            IsValid = false;

            IKCubeMMISettings _piezoDeviceSettings = deviceSettings as IKCubeMMISettings;
            // A settings object that is not IKCubeMMISettings shows an error and returns, with
            // IsValid false and no field changed.
            if (_piezoDeviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            KCubeMMISettings _mmiSettings = _piezoDeviceSettings.MMISettings;
            // _updateOwner stays false across every assignment below, including each setter's
            // MarkAsModified call, and is restored before ActiveSettings is set.
            _updateOwner = false;

            VoltageStep = _mmiSettings.VoltageStep;
            PresetVoltage1 = _mmiSettings.PresetVoltage1;
            PresetVoltage2 = _mmiSettings.PresetVoltage2;
            DisplayIntensity = _mmiSettings.DisplayIntensity;
            // The timeout is bounded from 1 to 480 with a step of 1 and is labelled in seconds.
            DisplayTimeout = new IntegerUpDownViewModel(_owner, _mmiSettings.DisplayTimeout, 1, 480, 1, "seconds");
            DisplayDimIntensity = _mmiSettings.DisplayDimIntensity;

            // Unknown stored enum values fall back to Forward direction, Medium rate and Step mode.
            DirectionSense = EnumAttribute.ValidateValue<DirectionTypes>(_mmiSettings.DirectionSense, DirectionTypes.Forward);
            // The enum is written as KCubeMMISettings.VoltageChangeRates here because, in an
            // expression, the bare name VoltageChangeRates binds to this class's dictionary
            // property of the same name.
            VoltageChangeRate = EnumAttribute.ValidateValue<VoltageChangeRates>(_mmiSettings.WheelAdjustRate, KCubeMMISettings.VoltageChangeRates.Medium);
            WheelMode = EnumAttribute.ValidateValue<KCubeWheelMode>(_mmiSettings.WheelMode, KCubeWheelMode.Step);



            _updateOwner = true;

            // ActiveSettings is taken from the MMI settings for the requested load option.
            ActiveSettings = _mmiSettings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// Copies every field back to the device settings. If the settings are not panel settings,
        /// it does nothing and shows no message.
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            IKCubeMMISettings _piezoDeviceSettings = deviceSettings as IKCubeMMISettings;
            if (_piezoDeviceSettings != null)
            {
                KCubeMMISettings _mmiSettings = _piezoDeviceSettings.MMISettings;
            
                // The view's VoltageChangeRate is stored in the device's WheelAdjustRate field.
                // DisplayTimeout is read through the up-down view model's Value, which needs a
                // prior GetSettings.
                _mmiSettings.WheelAdjustRate = VoltageChangeRate;
                _mmiSettings.DisplayTimeout = DisplayTimeout.Value;

                _mmiSettings.VoltageStep = VoltageStep;
                _mmiSettings.PresetVoltage1 = PresetVoltage1;
                _mmiSettings.PresetVoltage2 = PresetVoltage2;
                _mmiSettings.DisplayDimIntensity = DisplayDimIntensity;
                _mmiSettings.DisplayIntensity = DisplayIntensity;
                _mmiSettings.DirectionSense = DirectionSense;
                _mmiSettings.WheelMode = WheelMode;
            }

        }

        public int DisplayIntensity
        {
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
                MarkAsModified();
            }
            get
            {
                return _displayIntensity;
            }
        }
        /// <summary>
        /// Replacing the timeout view model raises a change notification but, unlike the integer
        /// properties, does not call MarkAsModified.
        /// </summary>
        public IntegerUpDownViewModel DisplayTimeout
        {
            set
            {
                _displayTimeout = value;
                RaisePropertyChanged(() => DisplayTimeout);
            }
            get
            {
                return _displayTimeout;
            }
        }
        public int DisplayDimIntensity
        {
            set
            {
                _displayDimIntensity = value;
                RaisePropertyChanged(() => DisplayDimIntensity);
                MarkAsModified();
            }
            get
            {
                return _displayDimIntensity;
            }
        }
        /// <summary>
        /// Copied unchanged in both directions; no range is enforced in this class.
        /// </summary>
        public int VoltageStep
        {
            set { _voltageStep = value; RaisePropertyChanged(() => VoltageStep); MarkAsModified(); }
            get { return _voltageStep; }
        }

        public int PresetVoltage1
        {
            set { _presetVoltage1 = value; RaisePropertyChanged(() => PresetVoltage1); MarkAsModified(); }
            get { return _presetVoltage1; }
        }

        public int PresetVoltage2
        {
            set { _presetVoltage2 = value; RaisePropertyChanged(() => PresetVoltage2); MarkAsModified(); }
            get { return _presetVoltage2; }
        }

        public DirectionTypes DirectionSense
        {
            set { _directionSense = value; RaisePropertyChanged(() => DirectionSense); MarkAsModified(); }
            get { return _directionSense; }
        }

        /// <summary>
        /// Choice list for VoltageChangeRate. Because it shares the enum's name, expressions in
        /// this class must qualify the enum, as GetSettings does.
        /// </summary>
        public Dictionary<VoltageChangeRates, String> VoltageChangeRates
        {
            set
            {
                _voltageChangeRates = value;
                RaisePropertyChanged(() => VoltageChangeRates);
            }
            get
            {
                return _voltageChangeRates;
            }

        }
        /// <summary>
        /// The selected rate, which PutSettings stores in the device's WheelAdjustRate.
        /// </summary>
        public VoltageChangeRates VoltageChangeRate
        {
            set
            {
                _voltageChangeRate = value;
                RaisePropertyChanged(() => VoltageChangeRate);
                MarkAsModified();
            }
            get
            {
                return _voltageChangeRate;
            }
        }


        public Dictionary<KCubeWheelMode, String> WheelModes
        {
            set
            {
                _wheelModes = value;
                RaisePropertyChanged(() => WheelModes);
            }
            get
            {
                return _wheelModes;
            }

        }

        /// <summary>
        /// Choice list for DirectionSense, keyed by DirectionTypes.
        /// </summary>
        public Dictionary<DirectionTypes, String> WheelDirections
        {
            set
            {
                _wheelDirections = value;
                RaisePropertyChanged(() => WheelDirections);
            }
            get
            {
                return _wheelDirections;
            }

        }

        /// <summary>
        /// Bound label text, set once to Knob Sensitivity in the constructor; setting it does not
        /// mark the settings as modified.
        /// </summary>
        public string VoltageRateText
        {
            set
            {
                _voltageRateText = value;
                RaisePropertyChanged(() => VoltageRateText);
            }
            get
            {
                return _voltageRateText;
            }
        }


        public KCubeWheelMode WheelMode
        {
            // GetSettings restores this with Step as the fallback value.
            set { _wheelMode = value; RaisePropertyChanged(() => WheelMode); MarkAsModified(); }
            get { return _wheelMode; }
        }


    }
}
