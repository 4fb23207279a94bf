namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    using System;
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    #region --- Interfaces ----
    /// <summary>
    /// Contract for a strain gauge device built on the generic device interface. It has events for
    /// errors, status, display mode and max travel changes. It also has set, get and request
    /// members for display mode, IO, LED and max travel values, plus zeroing, readings and
    /// configuration lookup. IKCubeStrainGauge adds MMI, trigger configuration and digital output
    /// members. The delegates at the end give the event handler signatures.
    /// </summary>
    public interface IGenericStrainGauge : IGenericDeviceCLI
    {
        event DeviceErrorUpdateDelegate DeviceErrorUpdate;

        event StrainGaugeStatusChangedDelegate StatusChanged;
        
        event DisplayModeChangedDelegate DisplayModeUpdate;
                
        /// <summary>
        /// Resolves to the MaxTravelChangedDelegate declared in this namespace. That type is
        /// distinct from the Piezo one of the same name and signature, so handlers of one type
        /// cannot be assigned to the other.
        /// </summary>
        event MaxTravelChangedDelegate MaxTravelChanged;

        /// <summary>
        /// Returns the same 32-bit width as IStrainGaugeStatus.Status.
        /// </summary>
        UInt32 GetStatusBits();

        IStrainGaugeStatus Status { get; }
                
        void SetDisplayMode(DisplayModeSettings.TSGDisplayModes displayMode);

        /// <summary>
        /// Gets the DisplayMode setting
        /// </summary>
        /// <returns> DisplayMode Settings;</returns>
        DisplayModeSettings.TSGDisplayModes GetDisplayMode();

        /// <summary>
        /// Request the DisplayModeSettings
        /// </summary>
        void RequestDisplayMode();
        

        /// <summary>
        /// Gets the IO settings.
        /// </summary>
        /// <returns> IO Actuator settings;</returns>
        IOSettings GetIOsettings();

        /// <summary>
        /// Sets the IO settings.
        /// </summary>
        /// <param name="IOsettings">The settings.</param>
        void SetIOsettings(IOSettings IOsettings);

        /// <summary>
        /// Requests the IO settings.
        /// </summary>
        void RequestIOsetting();


        /// <summary>
        /// Returns ushort, the same type that SetLEDs takes as its setting.
        /// </summary>
        ushort GetLEDsetting();

        /// <summary>
        /// Sets the LEDs.
        /// </summary>
        /// <param name="wSetting">The w setting.</param>
        void SetLEDs(UInt16 wSetting);

        /// <summary>
        /// Requests the LED setting.
        /// </summary>
        void RequestLEDsetting();

        void SetZero();

        Decimal GetMaxTravel();

        /// <summary>
        /// Request the Max Travel
        /// </summary>
        void RequestMaxTravel();

        Decimal GetReading();

        void RequestReading();

        /// <summary>
        /// The overloads differ only in the second one's extra startup settings mode option.
        /// </summary>
        StrainGaugeConfiguration GetStrainGaugeConfiguration(string serialNo);
        StrainGaugeConfiguration GetStrainGaugeConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        StrainGaugeConfiguration StrainGaugeConfiguration { get; }

        StrainGaugeDeviceSettings StrainGaugeDeviceSettings { get; }

        /// <summary>
        /// MarshalAs U1 returns the bool as a single byte.
        /// </summary>
        bool IsStrainGaugeSettingsValid { [return: MarshalAs(UnmanagedType.U1)] get; }
    }

    public interface IKCubeStrainGauge : IGenericStrainGauge
    {
        KCubeMMIParamsStrainGauge GetMMIParams();

        void SetMMIParams(KCubeMMIParamsStrainGauge mmiParameters);

        void RequestMMIParams();

        KCubeTriggerConfigParamsStrainGauge GetTriggerConfigParams();

        void SetTriggerConfigParams(KCubeTriggerConfigParamsStrainGauge triggerConfigParameters);

        void RequestTriggerConfigParams();

        /// <summary>
        /// Each bit of the byte is one output.
        /// </summary>
        void SetDigitalOutputs(byte bOutputsBits);

        byte GetDigitalOutputs();

        void RequestDigitalOutputs();
    }
    #endregion

    #region -Delegates --
    /// <summary>
    /// These handler signatures back the StatusChanged and DisplayModeUpdate events above.
    /// </summary>
    public delegate void StrainGaugeStatusChangedDelegate(Object sender, StrainGaugeStatusEventArgs e);
    public delegate void DisplayModeChangedDelegate(Object sender, DisplayModeEventArgs e);

    public delegate void MaxTravelChangedDelegate(object sender, MaxTravelEventArgs e);

    #endregion
}
