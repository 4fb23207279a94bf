/*
 * Controls a K-Cube laser diode through a native controller reached by a handle, with each setting
 * read and written by name on channel 1. Connect opens the controller, and most public calls first
 * run VerifyDevice, which throws unless the controller pointer is set and the device is connected.
 * Switching on or off, changing the mode or the set point, and starting or stopping the TIA gain
 * search end with RequestStatus, which builds a LaserDiodeStatus from several live reads and
 * raises StatusUpdate when status listening is on. Loading a configuration either reads the device
 * into the stored settings or sends the stored settings to the device. The set point's unit and
 * range follow the constant power or constant current mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.KCube.LaserDiodeCLI
{
    public static class KCubeLaserDiodeCLI
    {
        /// <summary>
        /// The prefix that SupportedDevices hands DeviceFactory for this controller.
        /// </summary>
        public const int Cube_DevicePrefix = 98;
    }

    /// <summary>
    /// What a laser diode controller offers its panel.
    /// </summary>
    public interface ILaserDiode : IGenericDeviceCLI
    {
        /// <summary>
        /// Raised by RequestStatus with a status read at that moment.
        /// </summary>
        event LaserDiodeStatusUpdateDelegate StatusUpdate;

        /// <summary>
        /// Raised by SetMaxCurrent after the new limit has been written.
        /// </summary>
        event EventHandler<MaxCurrentEventArgs> MaxCurrentUpdate;

        LaserDiodeStatus Status { get; }

        ThorlabsLaserDiodeSettings LaserDiodeDeviceSettings { get; }

        LaserDiodeConfiguration GetLaserDiodeConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        void UpdateActors(DeviceSettings deviceSettings);

        void SetOn();

        void SetOff();

        void SetConstP();

        void SetConstI();

        void EnableMaxCurrentAdjust(bool enableAdjust, bool enableDiode);

        void SetMaxCurrent(short maxCurrent);

        short GetMaxCurrent();

        decimal GetJogStepSize();

        void SetJogStepSize(decimal stepSize);

        void Jog(decimal stepSize, LaserDiodeJogBySettings.LaserDiodeJogDirection direction);

        void SetLaserSetPoint(decimal setPoint);

        decimal GetLaserSetPoint();

        decimal GetMaxSetPoint();

        decimal GetMaxPower(decimal factor);

        decimal GetLaserDiodeCurrent();

        decimal GetWACalibFactor();

        LaserDiodeStatus.PolarityModes GetLaserPolarity();

        void EnableTIAGainAdjust(bool enable);

        void FindTIAGain(bool startStop);
    }

    /// <summary>
    /// The K-Cube laser diode controller. The set point is a current in mA in constant current
    /// and a power in mW in constant power; the laser reads the set point back while it is on.
    /// </summary>
    public unsafe class KCubeLaserDiode : GenericDeviceCLI, ILaserDiode, ILockableDeviceCLI
    {
        /// <summary>The controller's highest current limit in mA.</summary>
        public const short MaxLaserDiodeCurrent = 230;

        /// <summary>
        /// Every native call addresses channel 1.
        /// </summary>
        private const short Channel = 1;

        /// <summary>
        /// Set by GetLaserDiodeConfiguration; it is null until then, which keeps IsSettingsKnown
        /// false.
        /// </summary>
        private LaserDiodeConfiguration _configuration;
        /// <summary>
        /// The settings last taken by GetLaserDiodeConfiguration or SetSettings; null before either
        /// runs.
        /// </summary>
        private ThorlabsLaserDiodeSettings _laserDiodeDeviceSettings;

        public event LaserDiodeStatusUpdateDelegate StatusUpdate;

        public event EventHandler<MaxCurrentEventArgs> MaxCurrentUpdate;

        protected KCubeLaserDiode(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { KCubeLaserDiodeCLI.Cube_DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            // One prefix gives one registration; the list returned is the list registered.
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        public static List<int> UnregisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateKCubeLaserDiode(serialNo);
        }

        public static KCubeLaserDiode CreateKCubeLaserDiode(string serialNo)
        {
            return new KCubeLaserDiode(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public LaserDiodeConfiguration GetLaserDiodeConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // A new configuration replaces any earlier one before its settings are looked up.
            _configuration = new LaserDiodeConfiguration(serialNo);
            ThorlabsLaserDiodeSettings settings = ThorlabsLaserDiodeSettings.GetSettings(_configuration);
            // When the settings are missing or invalid, nothing is read or sent, and the
            // configuration is still returned.
            if (settings != null && settings.IsSettingsValid)
            {
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    // Stored before GetSettings fills it from the device, so
                    // LaserDiodeDeviceSettings ends up holding the device's values.
                    _laserDiodeDeviceSettings = settings;
                    GetSettings(settings);
                }
                else
                {
                    // Sends the settings to the device without persisting them; SetSettings also
                    // stores them.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsLaserDiodeSettings LaserDiodeDeviceSettings
        {
            get { return _laserDiodeDeviceSettings; }
        }

        /// <summary>
        /// False until a configuration is loaded; after that, the settings manager decides for that
        /// configuration's settings name.
        /// </summary>
        public override bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes laser diode settings; polarity, calibration, ramp up, input source, display and
        /// trigger ports go to the device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsLaserDiodeSettings settings = deviceSettings as ThorlabsLaserDiodeSettings;
            // Other settings types and invalid settings are ignored without error, leaving the
            // stored settings unchanged.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            // Stored even when updateDevice is false, so the object can hold settings the device
            // does not have.
            _laserDiodeDeviceSettings = settings;
            if (updateDevice)
            {
                // The device is checked only when it is to be written; storing the settings alone
                // needs no connection.
                VerifyDevice(1);
                NativeController.Set(Handle, "Polarity", Channel, (int)settings.Polarity.LaserPolarity);
                NativeController.Set(Handle, "WACalibFactor", Channel, settings.PowerCalib.WACalibFactor);
                NativeController.Set(Handle, "RampUp", Channel, (int)settings.RampUp.LaserRampUp);
                NativeController.Set(Handle, "InputSource", Channel, (int)settings.InputSource.InputSource);
                NativeController.Set(Handle, "DisplayIntensity", Channel, settings.MMI.DisplayIntensity);
                TriggerIOSettings trigger = settings.TriggerIO;
                // The four trigger values go as one array in the order mode 1, polarity 1, mode 2,
                // polarity 2. GetSettings unpacks them by the same indexes, so both sides must
                // keep that order.
                NativeController.Set(Handle, "TriggerIO", Channel, new[] { (int)trigger.TriggerMode1, (int)trigger.TriggerPolarity1, (int)trigger.TriggerMode2, (int)trigger.TriggerPolarity2 });
            }
            if (persist)
            {
                // Persisting does not depend on updateDevice.
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the laser diode settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsLaserDiodeSettings settings = deviceSettings as ThorlabsLaserDiodeSettings;
            // Also skipped until the settings are initialized, so an early call leaves the object
            // untouched.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            // Polarity and calibration go through the public getters, each of which runs
            // VerifyDevice.
            settings.Polarity.LaserPolarity = GetLaserPolarity();
            settings.PowerCalib.WACalibFactor = GetWACalibFactor();
            // Each read passes the settings' present value as the last argument of Get.
            settings.RampUp.LaserRampUp = (LaserRampUpSettings.LaserRampUpModes)NativeController.Get(Handle, "RampUp", Channel, (int)settings.RampUp.LaserRampUp);
            settings.InputSource.InputSource = (InputSourceSettings.LaserDiodeInputSourceFlags)NativeController.Get(Handle, "InputSource", Channel, (int)settings.InputSource.InputSource);
            settings.MMI.DisplayIntensity = NativeController.Get(Handle, "DisplayIntensity", Channel, settings.MMI.DisplayIntensity);
            int[] trigger = NativeController.Get<int[]>(Handle, "TriggerIO", Channel, null);
            // When no array comes back, the trigger settings keep their values; a returned array
            // needs at least four entries.
            if (trigger != null)
            {
                settings.TriggerIO.TriggerMode1 = (LaserDiodeTriggerIO.TriggerIOModes)trigger[0];
                settings.TriggerIO.TriggerPolarity1 = (LaserDiodeTriggerIO.TriggerPolarities)trigger[1];
                settings.TriggerIO.TriggerMode2 = (LaserDiodeTriggerIO.TriggerIOModes)trigger[2];
                settings.TriggerIO.TriggerPolarity2 = (LaserDiodeTriggerIO.TriggerPolarities)trigger[3];
            }
        }

        public void UpdateActors(DeviceSettings deviceSettings)
        {
            UpdateActors(deviceSettings, null);
        }

        #endregion

        #region Laser

        public void SetOn()
        {
            VerifyDevice(1);
            // Enable switches the laser output, and RequestStatus then publishes the new state.
            NativeController.Enable(Handle, Channel, true);
            RequestStatus();
        }

        public void SetOff()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, Channel, false);
            RequestStatus();
        }

        public override void EnableDevice()
        {
            // Enabling the device turns the laser on; DisableDevice turns it off.
            SetOn();
        }

        public override void DisableDevice()
        {
            SetOff();
        }

        private bool IsConstP
        {
            // No VerifyDevice here; every caller runs it first, so Handle is read only after the
            // pointer check.
            get { return NativeController.Get(Handle, "ConstP", Channel, false); }
        }

        /// <summary>
        /// Constant power: the set point becomes a power in mW.
        /// </summary>
        public void SetConstP()
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "ConstP", Channel, true);
            // The set point is zeroed on each mode change, because the same number would be read
            // in the other unit.
            NativeController.Set(Handle, "SetPoint", Channel, 0M);
            RequestStatus();
        }

        /// <summary>
        /// Constant current: the set point becomes a current in mA.
        /// </summary>
        public void SetConstI()
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "ConstP", Channel, false);
            // Zeroed here too, for the same change of unit from mW back to mA.
            NativeController.Set(Handle, "SetPoint", Channel, 0M);
            RequestStatus();
        }

        /// <summary>
        /// While adjusting, the current limit is taken from the front panel with the diode on or off.
        /// </summary>
        public void EnableMaxCurrentAdjust(bool enableAdjust, bool enableDiode)
        {
            VerifyDevice(1);
            // The adjust flag is set before the diode is switched, and no status request follows.
            NativeController.Set(Handle, "MaxCurrentAdjust", Channel, enableAdjust);
            NativeController.Enable(Handle, Channel, enableDiode);
        }

        /// <summary>
        /// A limit outside 0 to the controller's highest current is refused.
        /// </summary>
        public void SetMaxCurrent(short maxCurrent)
        {
            VerifyDevice(1);
            // The bounds are inclusive: 0 and 230 are accepted, while -1 and 231 throw before
            // anything reaches the device.
            if (maxCurrent < 0 || maxCurrent > MaxLaserDiodeCurrent)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetMaxCurrent", "maxCurrent", maxCurrent);
            }
            NativeController.Set(Handle, "MaxCurrent", Channel, maxCurrent);
            // Raised only after a successful write, carrying the value passed in.
            MaxCurrentUpdate?.Invoke(this, new MaxCurrentEventArgs(maxCurrent));
        }

        public short GetMaxCurrent()
        {
            VerifyDevice(1);
            // The highest limit, 230, is passed as the last argument of Get.
            return NativeController.Get(Handle, "MaxCurrent", Channel, MaxLaserDiodeCurrent);
        }

        public decimal GetJogStepSize()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "JogStep", Channel, 0.1M);
        }

        public void SetJogStepSize(decimal stepSize)
        {
            VerifyDevice(1);
            // Zero is refused as well as negative values, because a zero step would not move the
            // set point.
            if (stepSize <= 0M)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetJogStepSize", "stepSize", (double)stepSize);
            }
            NativeController.Set(Handle, "JogStep", Channel, stepSize);
        }

        /// <summary>
        /// Moves the set point by the jog step, within 0 and the highest set point.
        /// </summary>
        public void Jog(LaserDiodeJogBySettings.LaserDiodeJogDirection direction)
        {
            // Uses the jog step currently held by the device.
            Jog(GetJogStepSize(), direction);
        }

        public void Jog(decimal stepSize, LaserDiodeJogBySettings.LaserDiodeJogDirection direction)
        {
            // Clamping before SetLaserSetPoint keeps its range check from throwing. For example,
            // with a set point of 99.95, a step of 0.1 and a limit of 100, a forward jog gives
            // 100; a backward jog from 0.05 gives -0.05, which is clamped to 0.
            decimal step = direction == LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward ? stepSize : -stepSize;
            SetLaserSetPoint(Math.Max(0M, Math.Min(GetMaxSetPoint(), GetLaserSetPoint() + step)));
        }

        /// <summary>
        /// A set point outside 0 to the highest set point of the mode is refused.
        /// </summary>
        public void SetLaserSetPoint(decimal setPoint)
        {
            VerifyDevice(1);
            // The upper bound is read live. In constant current with a 100 mA limit, 100 is
            // accepted and 100.5 throws.
            if (setPoint < 0M || setPoint > GetMaxSetPoint())
            {
                throw new DeviceParameterRangeException(SerialNo, "SetLaserSetPoint", "setPoint", (double)setPoint);
            }
            NativeController.Set(Handle, "SetPoint", Channel, setPoint);
            RequestStatus();
        }

        public decimal GetLaserSetPoint()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "SetPoint", Channel, 0M);
        }

        /// <summary>
        /// The highest power in constant power, the current limit in constant current.
        /// </summary>
        public decimal GetMaxSetPoint()
        {
            VerifyDevice(1);
            // The short current limit widens to decimal.
            return IsConstP ? GetMaxPower(GetWACalibFactor()) : GetMaxCurrent();
        }

        /// <summary>
        /// The power in mW at the top of the photo diode range for a calibration factor.
        /// </summary>
        public decimal GetMaxPower(decimal factor)
        {
            VerifyDevice(1);
            // For example, if TIAMax gave 5000 and the factor were 2, the result would be 5000 × 2
            // / 1000 = 10 mW.
            return LaserDiodeFactors.TIAMax(TIARange) * factor / 1000M;
        }

        public decimal GetLaserDiodeCurrent()
        {
            // Reads the whole status, so it makes every device read that Status makes.
            return Status.ActualCurrent;
        }

        public decimal GetWACalibFactor()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "WACalibFactor", Channel, 1M);
        }

        public LaserDiodeStatus.PolarityModes GetLaserPolarity()
        {
            VerifyDevice(1);
            // The forward polarity value is passed as the last argument of Get.
            return (LaserDiodeStatus.PolarityModes)NativeController.Get(Handle, "Polarity", Channel, (int)LaserDiodeStatus.PolarityModes.Fwd);
        }

        private LaserDiodeStatus.TIA_Ranges TIARange
        {
            // No VerifyDevice here; GetMaxPower and GetStatusBits run it before reading this
            // property.
            get { return (LaserDiodeStatus.TIA_Ranges)NativeController.Get(Handle, "TIARange", Channel, (int)LaserDiodeStatus.TIA_Ranges.TIA_10uA); }
        }

        public void EnableTIAGainAdjust(bool enable)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "TIAGainAdjust", Channel, enable);
        }

        public void FindTIAGain(bool startStop)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "FindingTIAGain", Channel, startStop);
            // The request is followed by a status update; the search flag also appears in the
            // status bits.
            RequestStatus();
        }

        #endregion

        #region Status

        /// <summary>
        /// The status read from the device. While the laser is on it reads its set point: as the
        /// current in constant current, as the power in constant power, the photo current following
        /// the power by the calibration factor.
        /// </summary>
        public LaserDiodeStatus Status
        {
            get
            {
                VerifyDevice(1);
                // Each value is a separate device read, so the values are taken one after another
                // rather than at a single instant.
                bool on = NativeController.IsEnabled(Handle, Channel);
                bool constP = IsConstP;
                decimal setPoint = GetLaserSetPoint();
                // For example, with the laser on in constant power at 20 mW and a factor of 0.5,
                // the current is 0, the photo current 10 and the power 20. With the laser off, the
                // current and power are both 0, while the set point 20 is still passed.
                decimal power = on && constP ? setPoint : 0M;
                return new LaserDiodeStatus(GetStatusBits(), on && !constP ? setPoint : 0M, power * GetWACalibFactor(), power, setPoint);
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            // The key enabled and safety interlock bits are set on every call. The TIA range value
            // is shifted left four places into the word, so a range value of 2 adds 0x20.
            uint bits = LaserDiodeStatus.KeyEnabledBit | LaserDiodeStatus.SafetyInterlockBit | ((uint)TIARange << 4);
            bits |= NativeController.IsEnabled(Handle, Channel) ? LaserDiodeStatus.LaserEnabledBit : 0u;
            bits |= IsConstP ? LaserDiodeStatus.ConstPBit : 0u;
            // The polarity bit is set for forward polarity and clear otherwise.
            bits |= GetLaserPolarity() == LaserDiodeStatus.PolarityModes.Fwd ? LaserDiodeStatus.PolarityBit : 0u;
            bits |= NativeController.Get(Handle, "FindingTIAGain", Channel, false) ? LaserDiodeStatus.FindingTIAGainBit : 0u;
            return bits;
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // VerifyDevice runs even when listening is off, so a disconnected device throws either
            // way; the status is built only when it will be raised.
            if (_listenToStatus)
            {
                StatusUpdate?.Invoke(this, new LaserDiodeStatusEventArgs(Status));
            }
        }

        #endregion

        #region Front panel lock

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            // Front panel locking is always reported as available.
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "FrontPanelLocked", Channel, false);
        }

        public void RequestFrontPanelLocked()
        {
            VerifyDevice(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "FrontPanelLocked", Channel, locked);
        }

        #endregion

        #region Device

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Reported as OK without asking the device.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        /// <summary>
        /// Connects the device and opens its controller.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Any controller held from an earlier connection is released before a new one is
            // opened.
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            // Reads the first eight bytes at the controller pointer. This is valid only while
            // _pController is set, which VerifyDevice checks.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base check runs first, with depth plus one because it sits one frame deeper, so
            // both checks name the same caller.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                // The StackFrame at functionDepth names the method that called VerifyDevice; with
                // 1, a failed SetOn reports SetOn.
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Polling stops before the controller is released. The pointer is then zeroed, so
            // later VerifyDevice calls throw DeviceNotReadyException.
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tidy-up runs only when disposing, and the base then disposes in both cases.
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
