/*
 * Manages the motherboard-level configuration of a benchtop brushless controller. Construction
 * reads the rack info and treats a three-channel unit as the BBD303 variant. `Initialize` runs
 * once: it loads the configuration, writes defaults to the device when it reports no known
 * motherboard settings, then subscribes to settings updates. `Uninitialize` unsubscribes and drops
 * the motor reference. Writes through `SetSettings` and `ImplementSettings` log a
 * `DeviceException` instead of throwing it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using IOConfig = Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using Thorlabs.MotionControl.DeviceManagerUI.Models.Port;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model
{
    public class MotherboardModel
    {
        #region Fields

        private BenchtopBrushlessMotor _motor;
        private bool _initialized;
        private DeviceConfiguration.DeviceSettingsUseOptionType _startupSettingsMode;
        private bool _isBBD303Variant;

        #endregion Fields

        #region Constructors

        public MotherboardModel(BenchtopBrushlessMotor motor)
        {
            _motor = motor;
            var deviceInfo = _motor.GetDeviceInfo() as RackDeviceInfo;
            // Only a count of exactly 3 marks the variant, so a two-channel unit gives false. The
            // `as` cast gives null if the info is not `RackDeviceInfo`.
            _isBBD303Variant = deviceInfo.NumChannels == 3;
        }

        #endregion Constructors

        #region Properties

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public DeviceConfiguration Configuration { get; internal set; }

        /// <summary>
        /// Fixed text describing which three outputs each of the three channels is routed to.
        /// </summary>
        public static string AuxInfo
        {
            get { return "Channel 1 will be routed to O/P 6, O/P 5 and O/P 4, Channel 2 is routed to O/P 9, O/P 8 and O/P 7, and Channel 3 is routed to O/P 12, O/P 11 and O/P 10."; }
        }

        #endregion Properties

        #region Methods

        public virtual void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // A repeat call returns here, so settings are not reloaded and the handler is not
            // attached twice.
            if (_initialized)
            {
                return;
            }

            // `Configuration` is set by `LoadSettings` before the handler is attached, so updates
            // arriving after subscription find it available.
            LoadSettings(startupSettingsMode);
            _initialized = true;

            _motor.SettingsUpdate += OnSettingsUpdate;
            _startupSettingsMode = startupSettingsMode;
        }

        public bool IsBBD303Variant
        {
            get { return _isBBD303Variant; }
        }
        /// <summary>
        /// `_initialized` stays set, so calling `Initialize` on this instance afterwards returns at
        /// once.
        /// </summary>
        public void Uninitialize()
        {
            _motor.SettingsUpdate -= OnSettingsUpdate;
            Disconnect();
        }

        /// <summary>
        /// Clearing the reference is the last step of `Uninitialize`. Later members that use
        /// `_motor` have no motor to work with.
        /// </summary>
        protected virtual void Disconnect()
        {
            _motor = null;
        }

        private void LoadSettings(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The configuration is looked up by the motor's serial number and the chosen startup
            // mode. It is published through `Configuration` only after the device has been given
            // defaults when needed.
            DeviceConfiguration config = _motor.GetMotherboardConfiguration(_motor.SerialNo, startupSettingsMode);
            // Given there is no user editable settings we can do this here and keep the view model dialog simple
            var settings = BBD30XMotherboardSettings.GetSettings(config);
            ProvideDefaultConfigurationFileSettings(config, "BBD30XMotherboard");
            Configuration = config;
        }

        void OnSettingsUpdate(object sender, SettingsUpdateEventArgs e)
        {
            // Every update is logged under the motor's serial number, tagged as the motherboard
            // channel.
            EventLogManager.DefaultLogger.RecordInfo(_motor.SerialNo, "Settings Updated", new Dictionary<string, object>
            {
                { "ID", e.SettingsID.GetStringValue() },
                { "Channel", "Motherboard" }
            });

            // Updates that arrive while no configuration is loaded are only logged.
            if (Configuration != null)
            {
                var settings = BBD30XMotherboardSettings.GetSettings(Configuration);
                _motor.GetMotherboardSettings(settings);
            }
        }

        private void ProvideDefaultConfigurationFileSettings(DeviceConfiguration config, string settingsName)
        {
            // When the device does not report known motherboard settings, the configuration is
            // named, saved and made current. Its settings are then written to the device with
            // persist set to true.
            if (!_motor.IsMotherboardSettingsKnown)
            {
                // Prompt device to store settings in memory
                config.DeviceSettingsName = settingsName;
                // Store as current settings
                config.SaveConfiguration(true);
                config.UpdateCurrentConfiguration();
                _motor.SetMotherboardSettings(BBD30XMotherboardSettings.GetSettings(config), true);
            }
        }

        /// <summary>
        /// BNC1 and BNC2 each allow disabled, trigger input and trigger output. The BBD303 variant
        /// adds BNC3 with only disabled and trigger input. For example, false yields 2 entries and
        /// true yields 3.
        /// </summary>
        internal static IList<PortInformation> GetPortInfo(bool isBBD303Variant)
        {
            List<PortInformation> items = new List<PortInformation>();
            items.Add(new PortInformation(1, "BNC1", new List<IOConfig.PortModeTypes>() { IOConfig.PortModeTypes.Disabled, IOConfig.PortModeTypes.TriggerInput, IOConfig.PortModeTypes.TriggerOutput }));
            items.Add(new PortInformation(2, "BNC2", new List<IOConfig.PortModeTypes>() { IOConfig.PortModeTypes.Disabled, IOConfig.PortModeTypes.TriggerInput, IOConfig.PortModeTypes.TriggerOutput }));
            if (isBBD303Variant)
            {
                items.Add(new PortInformation(3, "BNC3", new List<IOConfig.PortModeTypes>() { IOConfig.PortModeTypes.Disabled, IOConfig.PortModeTypes.TriggerInput }));
            }
            return items;
        }

        public void SetSettings(DeviceSettings motherboardSettings, bool persist)
        {
            try
            {
                // The connection is checked before writing, so a disconnected device is reported
                // through an exception rather than by the write itself.
                if (!_motor.IsConnected)
                {
                    throw new DeviceNotReadyException(_motor.DeviceID, "SetSettings", "Device not connected");
                }
                _motor.SetMotherboardSettings(motherboardSettings, persist);
            }
            catch (DeviceException ex)
            {
                // The error is logged against the device id and not rethrown, so the caller
                // receives no failure signal.
                EventLogManager.DefaultLogger.RecordError(_motor.DeviceID, "SetSettings", ex);
            }
        }

        public void ImplementSettings(bool persist)
        {
            // This needs `Configuration`, which is set by `Initialize`.
            var motherboardSettings = BBD30XMotherboardSettings.GetSettings(Configuration);
            SetSettings (motherboardSettings, persist);
        }

        internal void UpdateFunctionActorsWithChannelSettings(MotorConfiguration channelConfiguration, int channel)
        {
            // The channel configuration is turned into tuned motor settings and handed to the
            // device together with the channel number.
            var settings = BrushlessTunedMotorSettings.GetSettings(channelConfiguration);
            _motor.UpdateFunctionActorsWithChannelSettings(settings, channel);
        }

        #endregion Methods
    }
}
