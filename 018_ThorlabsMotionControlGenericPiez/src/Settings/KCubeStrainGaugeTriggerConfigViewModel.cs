/*
 * Edits the two trigger ports of a K-Cube strain-gauge device. Each port has a mode and a
 * polarity, and the ports share a smoothing sample count and lower and upper limits. The
 * constructor fills the description maps the selectors bind to. GetSettings copies the device's
 * trigger section into these properties and into new up-down editors, and PutSettings writes all
 * seven values back. Limits are shown only when either port uses a mode from the matching static
 * list, and settings without the trigger interface bring an error box on load and are skipped on
 * save.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Class KCubeStrainGaugeTriggerConfigViewModel.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings.PiezoSettingsBaseViewModel&lt;Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge.ICommonStrainGaugeDeviceSettings&gt;" />
    public class KCubeStrainGaugeTriggerConfigViewModel : PiezoSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        #region Fields

        /// <summary>
        /// Mode descriptions for the selectors of both ports, built once in the constructor.
        /// </summary>
        private Dictionary<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode, string> _triggerPortModes;
        /// <summary>
        /// Polarity descriptions, likewise shared by both ports and built once.
        /// </summary>
        private Dictionary<KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity, string> _triggerPolarities;
        /// <summary>
        /// Per-port mode; together with port 2's mode it drives ShowLowerLimit and ShowUpperLimit.
        /// </summary>
        private KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode _trigger1PortMode;
        private KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity _trigger1Polarity;
        private KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode _trigger2PortMode;
        private KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity _trigger2Polarity;
        /// <summary>
        /// Editors are created anew on each GetSettings and read directly by PutSettings.
        /// </summary>
        private IntegerUpDownViewModel _smoothingSamplesViewModel;
        private DecimalUpDownViewModel _upperLimitViewModel;
        private DecimalUpDownViewModel _lowerLimitViewModel;

        /// <summary>
        /// Modes whose use on either port makes the lower limit visible. Two of them also appear in
        /// the upper list, so either of those shows both limits.
        /// </summary>
        private static List<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode> _lowerLimitModes = new List<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode>()
        {
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanIntervalProtection_ChanElement_Laser_HiZTol,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanSoftwareIntervalRange,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanIntervalAutoResetRange,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanIntervalToleranceRange
        };

        /// <summary>
        /// Modes that make the upper limit visible. For example, SGChanSoftwareMaximumLimit on port
        /// 2 alone shows the upper limit but not the lower one.
        /// </summary>
        private static List<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode> _upperLimitModes = new List<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode>()
        {
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanIntervalProtection_ChanElement_Laser_HiZTol,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanSoftwareMaximumLimit,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanMaximumLimitAutoResetting,
            KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode.SGChanIntervalToleranceRange
        };
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeStrainGaugeTriggerConfigViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="column">The column.</param>
        public KCubeStrainGaugeTriggerConfigViewModel(IEditableSource owner, int column = 1) : base(owner, false)
        {
            // Filled once per instance; GetSettings does not rebuild them.
            TriggerPolarities = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity>();
            TriggerPortModes = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode>();
        }

        #endregion Constructor

        #region Methods

        /// <inheritdoc />
        public override void GetSettings(ICommonStrainGaugeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false if the cast below fails, since the method then returns early.
            IsValid = false;
            IKCubeStrainGaugeTriggerConfigSettings settings = deviceSettings as IKCubeStrainGaugeTriggerConfigSettings;

            if (settings == null)
            {
                System.Windows.MessageBox.Show("Settings not available", "Error");
                return;
            }
            var setting = settings.TriggerConfigSettings;

            // Cleared while the loaded values pass through setters that call MarkAsModified, and
            // set again before ActiveSettings and IsValid are updated.
            _updateOwner = false;

            // ActiveHigh is the fallback passed to ValidateValue for both polarities. The modes
            // pass default(TriggerPortMode), the enum's zero value.
            Trigger1Polarity = EnumAttribute.ValidateValue<KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity>(setting.Trigger1Polarity, KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity.ActiveHigh);

            // Setting a port mode also raises change notices for the three Show properties, so
            // visibility follows the loaded modes.
            Trigger1PortMode = EnumAttribute.ValidateValue<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode>(setting.Trigger1Mode, default(KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode));

            Trigger2Polarity = EnumAttribute.ValidateValue<KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity>(setting.Trigger2Polarity, KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity.ActiveHigh);

            Trigger2PortMode = EnumAttribute.ValidateValue<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode>(setting.Trigger2Mode, default(KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode));

            // Smoothing sample count accepts 0 to 1000 in steps of 1.
            SmoothingSamplesViewModel = new IntegerUpDownViewModel(_owner, setting.SmoothingSamples, 0, 1000, 1, "");

            // Each limit has its own range of -100 to 100 in steps of 1.0; nothing here relates
            // the lower limit to the upper one.
            LowerLimitViewModel = new DecimalUpDownViewModel(_owner, setting.LowerLimit, -100, 100, 1.0M, "");

            UpperLimitViewModel = new DecimalUpDownViewModel(_owner, setting.UpperLimit, -100, 100, 1.0M, "");
            _updateOwner = true;

            // Whether the section counts as active is decided by the section for the given load
            // option.
            ActiveSettings = setting.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <inheritdoc />
        public override void PutSettings(ICommonStrainGaugeDeviceSettings deviceSettings)
        {
            IKCubeStrainGaugeTriggerConfigSettings settings = deviceSettings as IKCubeStrainGaugeTriggerConfigSettings;

            if (settings == null)
            {
                return;
            }
            var setting = settings.TriggerConfigSettings;

            // All values are written whether or not the limits are shown, so hidden limits keep
            // whatever their editors hold.
            setting.Trigger1Polarity = Trigger1Polarity;
            setting.Trigger1Mode = Trigger1PortMode;
            setting.Trigger2Polarity = Trigger2Polarity;
            setting.Trigger2Mode = Trigger2PortMode;
            setting.SmoothingSamples = SmoothingSamplesViewModel.Value;
            setting.UpperLimit = UpperLimitViewModel.Value;
            setting.LowerLimit = LowerLimitViewModel.Value;
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a value indicating whether [show lower limit].
        /// </summary>
        /// <value><c>true</c> if [show lower limit]; otherwise, <c>false</c>.</value>
        public bool ShowLowerLimit
        {
            // Computed on each read from the two port modes. It has no backing field, so the port
            // mode setters must raise its change notice.
            get { return _lowerLimitModes.Contains(Trigger1PortMode) || _lowerLimitModes.Contains(Trigger2PortMode); }
        }

        /// <summary>
        /// Gets a value indicating whether [show upper limit].
        /// </summary>
        /// <value><c>true</c> if [show upper limit]; otherwise, <c>false</c>.</value>
        public bool ShowUpperLimit
        {
            // Example: port 1 on SGChanSoftwareIntervalRange and port 2 on
            // SGChanSoftwareMaximumLimit make this true, and ShowLowerLimit true as well.
            get { return _upperLimitModes.Contains(Trigger1PortMode) || _upperLimitModes.Contains(Trigger2PortMode); }
        }

        /// <summary>
        /// Gets a value indicating whether [show parameters].
        /// </summary>
        /// <value><c>true</c> if [show parameters]; otherwise, <c>false</c>.</value>
        public bool ShowParameters
        {
            // True when at least one limit is shown, giving the view one flag for the whole
            // parameter block.
            get { return ShowLowerLimit || ShowUpperLimit; }
        }

        /// <summary>
        /// Gets or sets the lower limit view model.
        /// </summary>
        /// <value>The lower limit view model.</value>
        public DecimalUpDownViewModel LowerLimitViewModel
        {
            get { return _lowerLimitViewModel; }
            set
            {
                _lowerLimitViewModel = value;
                RaisePropertyChanged(() => LowerLimitViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the upper limit view model.
        /// </summary>
        /// <value>The upper limit view model.</value>
        public DecimalUpDownViewModel UpperLimitViewModel
        {
            get { return _upperLimitViewModel; }
            set
            {
                _upperLimitViewModel = value;
                RaisePropertyChanged(() => UpperLimitViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the samples view model.
        /// </summary>
        /// <value>The samples view model.</value>
        public IntegerUpDownViewModel SmoothingSamplesViewModel
        {
            get { return _smoothingSamplesViewModel; }
            set
            {
                _smoothingSamplesViewModel = value;
                RaisePropertyChanged(() => SmoothingSamplesViewModel);
                // Replacing the editor counts as a modification. That replacement happens inside
                // GetSettings while the owner flag is off.
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the trigger polarities.
        /// </summary>
        /// <value>The trigger polarities.</value>
        public Dictionary<KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity, string> TriggerPolarities
        {
            get { return _triggerPolarities; }
            set
            {
                _triggerPolarities = value;
                RaisePropertyChanged(() => TriggerPolarities);
            }
        }

        /// <summary>
        /// Gets or sets the trigger port modes.
        /// </summary>
        /// <value>The trigger port modes.</value>
        public Dictionary<KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode, string> TriggerPortModes
        {
            get { return _triggerPortModes; }
            set
            {
                _triggerPortModes = value;
                RaisePropertyChanged(() => TriggerPortModes);
            }
        }

        /// <summary>
        /// Gets or sets the trigger1 polarity.
        /// </summary>
        /// <value>The trigger1 polarity.</value>
        public KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set
            {
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the trigger1 port mode.
        /// </summary>
        /// <value>The trigger1 port mode.</value>
        public KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode Trigger1PortMode
        {
            get { return _trigger1PortMode; }
            set
            {
                _trigger1PortMode = value;
                RaisePropertyChanged(() => Trigger1PortMode);
                // These three are derived from the port modes, so each mode change must announce
                // them for bound views to re-read them.
                RaisePropertyChanged(() => ShowLowerLimit);
                RaisePropertyChanged(() => ShowUpperLimit);
                RaisePropertyChanged(() => ShowParameters);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the trigger2 polarity.
        /// </summary>
        /// <value>The trigger2 polarity.</value>
        public KCubeTriggerConfigSettingsStrainGauge.TriggerPolarity Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set
            {
                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the trigger2 port mode.
        /// </summary>
        /// <value>The trigger2 port mode.</value>
        public KCubeTriggerConfigSettingsStrainGauge.TriggerPortMode Trigger2PortMode
        {
            get { return _trigger2PortMode; }
            set
            {
                _trigger2PortMode = value;
                RaisePropertyChanged(() => Trigger2PortMode);
                // Same notices as for port 1, since either port can switch a limit on.
                RaisePropertyChanged(() => ShowLowerLimit);
                RaisePropertyChanged(() => ShowUpperLimit);
                RaisePropertyChanged(() => ShowParameters);
                MarkAsModified();
            }
        }
        #endregion Properties
    }
}
