/*
 * Holds the types that the polarizer driver and its settings share: paddle numbers with their bit
 * flags, parameter values in degrees, a per-paddle status, and settings sections.
 * ParameterSettings and PaddleSettings wrap internal MiscDevice objects, and each of their
 * properties reads or writes the wrapped object directly. ThorlabsPolarizerSettings builds those
 * sections from its internal settings collection on each access, and the factory forwards lookups
 * to it. PolarizerConfiguration registers the collection's factory under the polarizer prefix when
 * it is constructed.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using MiscDevice = Thorlabs.MotionControl.PrivateInternal.MiscDevice;

namespace Thorlabs.MotionControl.PolarizerCLI
{
    /// <summary>
    /// Numbering starts at 1, so 1 &lt;&lt; (n - 1) maps paddles 1, 2 and 3 to bits 1, 2 and 4,
    /// which are also their native channel numbers.
    /// </summary>
    public enum PolarizerPaddles : short
    {
        Paddle1 = 1,
        Paddle2 = 2,
        Paddle3 = 3
    }

    /// <summary>One bit per paddle: paddle n is bit 1 &lt;&lt; (n - 1).</summary>
    [Flags]
    public enum PolarizerPaddleFlags
    {
        PositionA = 1,
        PositionB = 2,
        PositionC = 4
    }

    /// <summary>
    /// The move velocity (percent) and the jog step of each paddle (degrees).
    /// </summary>
    public class PolarizerParams
    {
        public PolarizerParams()
        {
        }

        /// <summary>
        /// Copies each value; a null source throws NullReferenceException.
        /// </summary>
        public PolarizerParams(PolarizerParams source)
        {
            Velocity = source.Velocity;
            JogSize1 = source.JogSize1;
            JogSize2 = source.JogSize2;
            JogSize3 = source.JogSize3;
        }

        public ushort Velocity { get; set; }

        public decimal JogSize1 { get; set; }

        public decimal JogSize2 { get; set; }

        public decimal JogSize3 { get; set; }
    }

    /// <summary>
    /// The status of one paddle.
    /// </summary>
    public class PolarizerStatus : StatusBase
    {
        /// <summary>
        /// Which paddle this status belongs to; set by both constructors.
        /// </summary>
        public PolarizerPaddles paddle;

        public PolarizerStatus(PolarizerPaddles paddle)
        {
            this.paddle = paddle;
        }

        /// <summary>
        /// The status pointer refers to a struct on the caller's stack and is valid only for the
        /// duration of this call.
        /// </summary>
        internal unsafe PolarizerStatus(MotorStatusStruct* status, PolarizerPaddles paddle)
            : base(status)
        {
            this.paddle = paddle;
        }
    }

    public class ParameterSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// No values are kept here; every get and set goes straight to this object.
        /// </summary>
        private readonly MiscDevice.ParameterSettings _internal;

        internal ParameterSettings(MiscDevice.ParameterSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        public ushort Velocity
        {
            get { return _internal.Velocity; }
            set { _internal.Velocity = value; }
        }

        public decimal HomePosition
        {
            get { return _internal.HomePosition; }
            set { _internal.HomePosition = value; }
        }

        public decimal JogSize1
        {
            get { return _internal.JogSize1; }
            set { _internal.JogSize1 = value; }
        }

        public decimal JogSize2
        {
            get { return _internal.JogSize2; }
            set { _internal.JogSize2 = value; }
        }

        public decimal JogSize3
        {
            get { return _internal.JogSize3; }
            set { _internal.JogSize3 = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }

    public class PaddleSettings : DeviceSettingsSectionBase
    {
        private readonly MiscDevice.PaddleSettings _internal;

        internal PaddleSettings(MiscDevice.PaddleSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        public PolarizerPaddleFlags EnabledPaddles
        {
            // Converted by numeric value between this enum and the internal one, so the two must
            // keep the same bit values.
            get { return (PolarizerPaddleFlags)_internal.EnabledPaddles; }
            set { _internal.EnabledPaddles = (MiscDevice.PaddleSettings.PolarizerPaddleFlags)value; }
        }

        public void SetPaddleState(PolarizerPaddleFlags paddle, bool enabled)
        {
            // With A and C set (5), enabling PositionB gives 7 and disabling PositionA gives 4;
            // all other bits are kept.
            EnabledPaddles = enabled ? EnabledPaddles | paddle : EnabledPaddles & ~paddle;
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }

    public interface IPolarizerDeviceSettings : IDeviceSettingsBase
    {
        /// <summary>
        /// Either section may be null; the polarizer driver checks both before use.
        /// </summary>
        ParameterSettings Parameters { get; }

        PaddleSettings Paddles { get; }
    }

    /// <summary>
    /// The settings a polarization controller keeps, over the polarizer settings collection.
    /// </summary>
    public class ThorlabsPolarizerSettings : DeviceSettings, IPolarizerDeviceSettings
    {
        protected ThorlabsPolarizerSettings()
        {
        }

        public static ThorlabsPolarizerSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsPolarizerSettings>();
        }

        public static ThorlabsPolarizerSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsPolarizerSettings>(deviceName, serialNo, deviceTypeID);
        }

        public ParameterSettings Parameters
        {
            get
            {
                // Null when _internal is null, is not a polarizer collection, or yields no
                // section; otherwise a new wrapper on each read.
                MiscDevice.ParameterSettings settings = (_internal as MiscDevice.PolarizerSettingsCollection)?.Parameters();
                return settings == null ? null : new ParameterSettings(settings);
            }
        }

        public PaddleSettings Paddles
        {
            get
            {
                // Follows the same rules as Parameters, for the paddle section.
                MiscDevice.PaddleSettings settings = (_internal as MiscDevice.PolarizerSettingsCollection)?.Paddles();
                return settings == null ? null : new PaddleSettings(settings);
            }
        }
    }

    public class ThorlabsPolarizerSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsPolarizerSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsPolarizerSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class PolarizerConfiguration : DeviceConfiguration
    {
        /// <summary>The settings name every polarization controller's settings are stored under.</summary>
        public const string DefaultName = "Polarizer";

        public PolarizerConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registration runs on every construction, before any settings are looked up through
            // this configuration.
            MiscDevice.PolarizerSettingsCollection.RegisterDeviceSettingsFactory(Polarizer.DevicePrefix);
        }
    }
}
