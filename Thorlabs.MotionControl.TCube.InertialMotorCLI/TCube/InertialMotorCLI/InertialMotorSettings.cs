/*
 * Wraps the sections of the internal T-Cube inertia motor settings in public classes: button,
 * display, drive, jog and potentiometer parameters, most of them held per channel. Each section
 * keeps a reference to its internal section. Its Channel method casts the public channel number to
 * the internal one to fetch that channel's data, which a SettingsChannel then reads and writes
 * field by field. ThorlabsInertialMotorSettings builds a new section wrapper on every property
 * read. The factory and configuration classes connect these settings to the device settings
 * manager under prefix 65.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using IM = Thorlabs.MotionControl.PrivateInternal.InertiaMotor;

namespace Thorlabs.MotionControl.TCube.InertialMotorCLI
{
    /// <summary>
    /// The front panel buttons of each channel.
    /// </summary>
    public class ButtonSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// View on one channel's button data; each property reads or writes one field of _data.
        /// </summary>
        public class SettingsChannel
        {
            private readonly IM.ButtonParameterSettings.TIM_ButtonParameters _data;

            internal SettingsChannel(IM.ButtonParameterSettings.TIM_ButtonParameters data)
            {
                _data = data;
            }

            /// <summary>
            /// Both enums are cast by number, so Jog 1 and Position 2 must keep the same values as
            /// the internal button modes.
            /// </summary>
            public ButtonParams.InertialMotorButtonModes ButtonMode
            {
                get { return (ButtonParams.InertialMotorButtonModes)_data.ButtonMode; }
                set { _data.ButtonMode = (IM.ButtonParameterSettings.TIM_ButtonsMode)value; }
            }

            public int Position1
            {
                get { return _data.Position1; }
                set { _data.Position1 = value; }
            }

            public int Position2
            {
                get { return _data.Position2; }
                set { _data.Position2 = value; }
            }
        }

        private readonly IM.ButtonParameterSettings _internal;

        /// <summary>
        /// The base takes the internal UseType cast to SettingsUseType, so the two enums must share
        /// their numbering.
        /// </summary>
        internal ButtonSettings(IM.ButtonParameterSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// MotorChannels values 1 to 4 are cast straight to the internal channel enum; for example,
        /// Channel3 asks GetData for internal value 3.
        /// </summary>
        public SettingsChannel Channel(InertialMotorStatus.MotorChannels channel)
        {
            return new SettingsChannel(_internal.GetData((IM.InertiaMotor.Channels)channel));
        }

        /// <summary>
        /// The internal section fills the dictionary itself through LogSettings, and the false flag
        /// is passed on unchanged.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            _internal.LogSettings(list, false);
            return list;
        }
    }

    /// <summary>
    /// Which channels the display shows, one bit a channel.
    /// </summary>
    public class DisplaySettings : DeviceSettingsSectionBase
    {
        private readonly IM.DisplayIntensitySettings _internal;

        internal DisplaySettings(IM.DisplayIntensitySettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Reads and writes go straight to the internal section, with no range check here.
        /// </summary>
        public int DisplayMask
        {
            get { return _internal.DisplayMask; }
            set { _internal.DisplayMask = value; }
        }

        /// <summary>
        /// Unlike the other sections, this list is built here, with a single entry named "Display
        /// Mask".
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Mask", DisplayMask } };
        }
    }

    /// <summary>
    /// Per-channel drive settings: maximum voltage, step rate and step acceleration.
    /// </summary>
    public class DriveSettings : DeviceSettingsSectionBase
    {
        public class SettingsChannel
        {
            private readonly IM.DriveParameterSettings.KIM_DriveOPParameters _data;

            internal SettingsChannel(IM.DriveParameterSettings.KIM_DriveOPParameters data)
            {
                _data = data;
            }

            public int MaxVoltage
            {
                get { return _data.MaxVoltage; }
                // The voltage is stored as a short, so a value beyond its range wraps: 70000
                // becomes 4464. No check against the DriveParams limits is made here.
                set { _data.MaxVoltage = (short)value; }
            }

            public int StepRate
            {
                get { return _data.StepRate; }
                set { _data.StepRate = value; }
            }

            public int StepAcceleration
            {
                get { return _data.StepAcceleration; }
                set { _data.StepAcceleration = value; }
            }
        }

        private readonly IM.DriveParameterSettings _internal;

        internal DriveSettings(IM.DriveParameterSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public SettingsChannel Channel(InertialMotorStatus.MotorChannels channel)
        {
            return new SettingsChannel(_internal.GetData((IM.InertiaMotor.Channels)channel));
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            _internal.LogSettings(list, false);
            return list;
        }
    }

    /// <summary>
    /// Per-channel jog settings: mode, step, rate and acceleration.
    /// </summary>
    public class JogSettings : DeviceSettingsSectionBase
    {
        public class SettingsChannel
        {
            private readonly IM.JogParameterSettings.KIM_JogParameters _data;

            internal SettingsChannel(IM.JogParameterSettings.KIM_JogParameters data)
            {
                _data = data;
            }

            public InertialMotorJogMode JogMode
            {
                get { return (InertialMotorJogMode)_data.JogMode; }
                // The jog mode enums are cast by number: Continuous is 1 and Stepped is 2.
                set { _data.JogMode = (IM.JogParameterSettings.KIM_JogMode)value; }
            }

            /// <summary>The step both ways.</summary>
            public int JogStep
            {
                // Only the forward step is read. The setter writes the same value to the reverse
                // step, so the two match after any write through this property.
                get { return _data.JogStepSizeFwd; }
                set
                {
                    _data.JogStepSizeFwd = value;
                    _data.JogStepSizeRev = value;
                }
            }

            public int JogRate
            {
                get { return _data.JogStepRate; }
                set { _data.JogStepRate = value; }
            }

            public int JogAcceleration
            {
                get { return _data.JogStepAcceleration; }
                set { _data.JogStepAcceleration = value; }
            }
        }

        private readonly IM.JogParameterSettings _internal;

        internal JogSettings(IM.JogParameterSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public SettingsChannel Channel(InertialMotorStatus.MotorChannels channel)
        {
            return new SettingsChannel(_internal.GetData((IM.InertiaMotor.Channels)channel));
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            _internal.LogSettings(list, false);
            return list;
        }
    }

    /// <summary>
    /// Per-channel potentiometer settings, holding only the maximum step rate.
    /// </summary>
    public class PotSettings : DeviceSettingsSectionBase
    {
        public class SettingsChannel
        {
            private readonly IM.PotParameterSettings.TIM_PotParameters _data;

            internal SettingsChannel(IM.PotParameterSettings.TIM_PotParameters data)
            {
                _data = data;
            }

            public int MaxPotStepRate
            {
                get { return _data.MaxStepRate; }
                set { _data.MaxStepRate = value; }
            }
        }

        private readonly IM.PotParameterSettings _internal;

        internal PotSettings(IM.PotParameterSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public SettingsChannel Channel(InertialMotorStatus.MotorChannels channel)
        {
            return new SettingsChannel(_internal.GetData((IM.InertiaMotor.Channels)channel));
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            _internal.LogSettings(list, false);
            return list;
        }
    }

    /// <summary>
    /// The five sections a settings object offers. ThorlabsInertialMotorSettings implements them,
    /// and TCubeInertialMotor uses all five when it sends or loads settings.
    /// </summary>
    public interface IInertialMotorDeviceSettings : IDeviceSettingsBase
    {
        ButtonSettings Button { get; }

        DisplaySettings Display { get; }

        DriveSettings Drive { get; }

        JogSettings Jog { get; }

        PotSettings Pot { get; }
    }

    /// <summary>
    /// The settings a T-Cube inertial motor keeps, over the T-Cube inertia motor settings
    /// collection.
    /// </summary>
    public class ThorlabsInertialMotorSettings : DeviceSettings, IInertialMotorDeviceSettings
    {
        protected ThorlabsInertialMotorSettings()
        {
        }

        private IM.TCubeInertiaMotorSettings InternalRef
        {
            // The as cast yields null when _internal is absent or of another type, and every
            // section property then returns null.
            get { return _internal as IM.TCubeInertiaMotorSettings; }
        }

        /// <summary>
        /// Fetches the current settings of a loaded configuration; both the factory and
        /// TCubeInertialMotor use this path.
        /// </summary>
        public static ThorlabsInertialMotorSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsInertialMotorSettings>();
        }

        /// <summary>
        /// Looks the settings up in the shared DeviceSettingsManager by device name, serial number
        /// and type id.
        /// </summary>
        public static ThorlabsInertialMotorSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsInertialMotorSettings>(deviceName, serialNo, deviceTypeID);
        }

        public ButtonSettings Button
        {
            // The internal accessor is called twice, once for the null test and once for the
            // wrapper, and each read yields a new ButtonSettings. Callers should therefore not
            // compare wrappers by reference. The four properties below follow the same pattern.
            get { return InternalRef?.ButtonSettings() == null ? null : new ButtonSettings(InternalRef.ButtonSettings()); }
        }

        public DisplaySettings Display
        {
            get { return InternalRef?.DisplaySettings() == null ? null : new DisplaySettings(InternalRef.DisplaySettings()); }
        }

        public DriveSettings Drive
        {
            get { return InternalRef?.DriveOPSettings() == null ? null : new DriveSettings(InternalRef.DriveOPSettings()); }
        }

        public JogSettings Jog
        {
            get { return InternalRef?.JogSettings() == null ? null : new JogSettings(InternalRef.JogSettings()); }
        }

        public PotSettings Pot
        {
            get { return InternalRef?.PotSettings() == null ? null : new PotSettings(InternalRef.PotSettings()); }
        }
    }

    /// <summary>
    /// Lets the device settings manager obtain these settings without naming the class; both
    /// overloads defer to the static GetSettings methods.
    /// </summary>
    public class ThorlabsInertialMotorSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsInertialMotorSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsInertialMotorSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class InertialMotorConfiguration : DeviceConfiguration
    {
        public InertialMotorConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registers the internal settings factory under TCubeInertialMotor.DevicePrefix, 65,
            // each time a configuration is built, before GetSettings reads from it.
            IM.TCubeInertiaMotorSettings.RegisterDeviceSettingsFactory(TCubeInertialMotor.DevicePrefix);
        }
    }
}
