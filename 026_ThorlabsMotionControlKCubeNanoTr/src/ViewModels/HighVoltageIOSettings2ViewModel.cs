/*
 * Exposes a KCube NanoTrak device's I/O settings as bindable properties: the low voltage output
 * range and routing, the two high voltage channel ranges, the signal input and output routings,
 * and the input AC boost. GetSettings copies each value from the device settings into the
 * properties, checking it against its enum and falling back to a default. PutSettings writes the
 * properties back. Each value setter raises a change notification and calls MarkAsModified. The
 * description tables supply display text for each enum value, and a change to either signal
 * routing is broadcast through RoutingsChanged.
 */
using System.Collections.Generic;

using Thorlabs.MotionControl.Tools.Common;
using System.Windows;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KIOSettings;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    /// <summary>
    /// The two signal routing properties and the RoutingsChanged event are the routing pair that
    /// other code can observe.
    /// </summary>
    public class HighVoltageIOSettings2ViewModel : NanoTrakSettingsViewModel, IIORoutings
    {
        #region Fields

        /// <summary>
        /// Each table maps every value of its enum to the text produced by
        /// EnumAttribute.EnumDescriptions, so a selector can show text while binding to the enum
        /// value itself.
        /// </summary>
        private Dictionary<LowVoltageRanges, string> _lowVoltageRangeTable;
        private Dictionary<LowVoltageOutputRoutings, string> _lowOutputRoutingTable;
        private Dictionary<CH1HighVoltageRanges, string> _ch1HighVoltageRangeTable;
        private Dictionary<CH2HighVoltageRanges, string> _ch2HighVoltageRangeTable;
        private Dictionary<SignalInputRoutings, string> _signalInputRoutingTable;
        private Dictionary<SignalOutputRoutings, string> _signalOutputRoutingTable;
        private Dictionary<InputACBoost, string> _inputACBoostTable;

        /// <summary>
        /// Backing values for the settings, filled by GetSettings and read back by PutSettings.
        /// </summary>
        private LowVoltageRanges _lowVoltageRange;
        private LowVoltageOutputRoutings _lowOutputRouting;
        private CH1HighVoltageRanges _ch1HighVoltageRange;
        private CH2HighVoltageRanges _ch2HighVoltageRange;
        private SignalInputRoutings _signalInputRouting;
        private SignalOutputRoutings _signalOutputRouting;
        private InputACBoost _inputBoost;

        #endregion                // Fields

        #region Contructors

        /// <summary>
        /// The tables are built once here and are not rebuilt when settings are loaded, because the
        /// enum descriptions do not depend on the device.
        /// </summary>
        public HighVoltageIOSettings2ViewModel(IEditableSource owner)
            : base(owner, false)
        {
            LowVoltageRangeTable = EnumAttribute.EnumDescriptions<LowVoltageRanges>();
            LowOutputRoutingTable = EnumAttribute.EnumDescriptions<LowVoltageOutputRoutings>();
            CH1HighVoltageRangeTable = EnumAttribute.EnumDescriptions<CH1HighVoltageRanges>();
            CH2HighVoltageRangeTable = EnumAttribute.EnumDescriptions<CH2HighVoltageRanges>();
            SignalInputRoutingTable = EnumAttribute.EnumDescriptions<SignalInputRoutings>();
            SignalOutputRoutingTable = EnumAttribute.EnumDescriptions<SignalOutputRoutings>();
            InputACBoostTable = EnumAttribute.EnumDescriptions<InputACBoost>();
        }

        #endregion Contructors

        #region IDeviceSetting

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false unless the device settings carry an I/O settings object, so a
            // failed or partial load is never reported as valid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            ThorlabsNanoTrakSettings settings = deviceSettings as ThorlabsNanoTrakSettings;
            if (settings != null)
            {
                // The IOSettings section is read only from the KCube-specific settings type.
                HighVoltageIOSettingsSettings ioSettings = (settings as KCubeNanoTrakDeviceSettings).IOSettings;

                if (ioSettings != null)
                {
                    // _updateOwner is false while the seven values are assigned and is set back to
                    // true afterwards. The setters still call MarkAsModified during this span.
                    _updateOwner = false;

                    // ValidateValue keeps the stored value when it is a member of the enum and
                    // otherwise substitutes the given default. For example, a stored low voltage
                    // range that matches no LowVoltageRanges member loads as VOLTS100.
                    LowVoltageRange = EnumAttribute.ValidateValue<LowVoltageRanges>(ioSettings.LowVoltageOutputRange, LowVoltageRanges.VOLTS100);
                    LowOutputRouting = EnumAttribute.ValidateValue<LowVoltageOutputRoutings>(ioSettings.LowVoltageOutputRouting, LowVoltageOutputRoutings.VOLTS75);
                    CH1HighVoltageRange = EnumAttribute.ValidateValue<CH1HighVoltageRanges>(ioSettings.HighVoltageOutputRange1, CH1HighVoltageRanges.VOLTS150);
                    CH2HighVoltageRange = EnumAttribute.ValidateValue<CH2HighVoltageRanges>(ioSettings.HighVoltageOutputRange2, CH2HighVoltageRanges.VOLTS150);
                    // Assigning the routings through their properties raises RoutingsChanged
                    // whenever the loaded value differs from the current one, so listeners see
                    // device-driven changes as well as user edits.
                    SignalInputRouting = EnumAttribute.ValidateValue<SignalInputRoutings>(ioSettings.SignalInputRoute, SignalInputRoutings.X_CH1_Y_CH2);
                    SignalOutputRouting = EnumAttribute.ValidateValue<SignalOutputRoutings>(ioSettings.SignalOutputRoute, SignalOutputRoutings.X_CH1_Y_CH2_CH1);
                    InputAcBoost = EnumAttribute.ValidateValue<InputACBoost>(ioSettings.InputBoost, InputACBoost.INACTIVE);


                    _updateOwner = true;

                    // ActiveSettings is worked out from the load option only after all values are
                    // in place, and IsValid is set last of all.
                    ActiveSettings = ioSettings.IsActiveSettings(settingsLoadOption);

                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// This is the mirror of GetSettings and writes the same seven properties. Nothing is
        /// written when the settings are not NanoTrak settings or carry no I/O section, and no
        /// value is validated on the way out.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            ThorlabsNanoTrakSettings settings = deviceSettings as ThorlabsNanoTrakSettings;
            if (settings != null)
            {
                HighVoltageIOSettingsSettings ioSettings = (settings as KCubeNanoTrakDeviceSettings).IOSettings;
                if (ioSettings != null)
                {
                    ioSettings.LowVoltageOutputRange = LowVoltageRange;
                    ioSettings.LowVoltageOutputRouting = LowOutputRouting;
                    ioSettings.HighVoltageOutputRange1 = CH1HighVoltageRange;
                    ioSettings.HighVoltageOutputRange2 = CH2HighVoltageRange;
                    ioSettings.SignalInputRoute = SignalInputRouting;
                    ioSettings.SignalOutputRoute = SignalOutputRouting;
                    ioSettings.InputBoost = InputAcBoost;
                }
            }
        }
        #endregion             // IDeviceSetting

        #region Properties

        /// <summary>
        /// This setter assigns the value, notifies and marks the section modified on every set,
        /// even when the value is unchanged. The other non-routing value setters behave the same
        /// way.
        /// </summary>
        public LowVoltageRanges LowVoltageRange
        {
            get { return _lowVoltageRange; }

            set
            {
                _lowVoltageRange = value;
                RaisePropertyChanged(() => LowVoltageRange);
                MarkAsModified();
            }
        }

        /// <summary>
        /// The table setters only notify and do not mark the section modified, because the tables
        /// are display data rather than device settings.
        /// </summary>
        public Dictionary<LowVoltageRanges, string> LowVoltageRangeTable
        {
            get { return _lowVoltageRangeTable; }

            set
            {
                _lowVoltageRangeTable = value;
                RaisePropertyChanged(() => LowVoltageRangeTable);
            }
        }

        public LowVoltageOutputRoutings LowOutputRouting
        {
            get { return _lowOutputRouting; }

            set
            {
                _lowOutputRouting = value;
                RaisePropertyChanged(() => LowOutputRouting);
                MarkAsModified();
            }
        }

        public Dictionary<LowVoltageOutputRoutings, string> LowOutputRoutingTable
        {
            get { return _lowOutputRoutingTable; }

            set
            {
                _lowOutputRoutingTable = value;
                RaisePropertyChanged(() => LowOutputRoutingTable);
            }
        }

        public CH1HighVoltageRanges CH1HighVoltageRange
        {
            get { return _ch1HighVoltageRange; }

            set
            {
                _ch1HighVoltageRange = value;
                RaisePropertyChanged(() => CH1HighVoltageRange);
                MarkAsModified();
            }
        }

        public CH2HighVoltageRanges CH2HighVoltageRange
        {
            get { return _ch2HighVoltageRange; }

            set
            {
                _ch2HighVoltageRange = value;
                RaisePropertyChanged(() => CH2HighVoltageRange);
                MarkAsModified();
            }
        }

        public Dictionary<CH1HighVoltageRanges, string> CH1HighVoltageRangeTable
        {
            get { return _ch1HighVoltageRangeTable; }

            set
            {
                _ch1HighVoltageRangeTable = value;
                RaisePropertyChanged(() => CH1HighVoltageRangeTable);
            }
        }

        public Dictionary<CH2HighVoltageRanges, string> CH2HighVoltageRangeTable
        {
            get { return _ch2HighVoltageRangeTable; }

            set
            {
                _ch2HighVoltageRangeTable = value;
                RaisePropertyChanged(() => CH2HighVoltageRangeTable);
            }
        }

        /// <summary>
        /// Unlike the other value setters, both routing setters do nothing when the value is
        /// unchanged. This means no notification, no modification and no event.
        /// </summary>
        public SignalInputRoutings SignalInputRouting
        {
            get { return _signalInputRouting; }

            set
            {
                if (_signalInputRouting != value)
                {
                    _signalInputRouting = value;
                    RaisePropertyChanged(() => SignalInputRouting);
                    MarkAsModified();
                    // The event always carries both current routings, so a listener gets the full
                    // pair even when only the input routing changed.
                    RoutingsChanged?.Invoke(_signalInputRouting, _signalOutputRouting);
                }
            }
        }

        public SignalOutputRoutings SignalOutputRouting
        {
            get { return _signalOutputRouting; }

            set
            {
                if (_signalOutputRouting != value)
                {
                    _signalOutputRouting = value;
                    RaisePropertyChanged(() => SignalOutputRouting);
                    MarkAsModified();
                    // The input field is read after the output field has been updated, so the pair
                    // sent here is the new combination.
                    RoutingsChanged?.Invoke(_signalInputRouting, _signalOutputRouting);
                }
            }
        }

        /// <summary>
        /// The property is named InputAcBoost, while its table is InputACBoostTable and the enum is
        /// InputACBoost. Bindings must use these exact spellings.
        /// </summary>
        public InputACBoost InputAcBoost
        {
            get { return _inputBoost; }

            set
            {
                _inputBoost = value;
                RaisePropertyChanged(() => InputAcBoost);
                MarkAsModified();
            }
        }

        public Dictionary<SignalInputRoutings, string> SignalInputRoutingTable
        {
            get { return _signalInputRoutingTable; }

            set
            {
                _signalInputRoutingTable = value;
                RaisePropertyChanged(() => SignalInputRoutingTable);
            }
        }

        public Dictionary<SignalOutputRoutings, string> SignalOutputRoutingTable
        {
            get { return _signalOutputRoutingTable; }

            set
            {
                _signalOutputRoutingTable = value;
                RaisePropertyChanged(() => SignalOutputRoutingTable);
            }
        }

        public Dictionary<InputACBoost, string> InputACBoostTable
        {
            get { return _inputACBoostTable; }

            set
            {
                _inputACBoostTable = value;
                RaisePropertyChanged(() => InputACBoostTable);
            }
        }
        #endregion             // Properties

        /// <summary>
        /// Handlers receive the input routing and the output routing together, in that order.
        /// </summary>
        public delegate void RoutingsChangedDelegate(SignalInputRoutings input, SignalOutputRoutings output);

        /// <summary>
        /// This event is raised only from the two routing setters and only on an actual change.
        /// With no subscribers, the null-conditional invoke skips it.
        /// </summary>
        public event RoutingsChangedDelegate RoutingsChanged;
    }
}
