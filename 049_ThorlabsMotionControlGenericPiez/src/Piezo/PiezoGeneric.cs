namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    /// <summary>
    /// The delegate providing the interface for receiving notifications of a <see cref="ControlModeChangedDelegate"/>.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">A <see cref="ControlModeEventArgs"/> containing the event data.</param>
    public delegate void ControlModeChangedDelegate(object sender, ControlModeEventArgs e);
}
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;

    using Microsoft.Win32.SafeHandles;
    using ObjectWrapper = Thorlabs.MotionControl.GenericPiezoCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    /// <summary>
    /// IGenericPiezo <para/>
    /// Interface that exposes the Piezo functionality of a Kinesis Generic Piezo Device. 
    /// The interface is accessed through the  'PiezoStatus' property of a Generic Piezo device instance.<para/>
    /// Found in Namespace: Thorlabs.MotionControl.GenericPiezoCLI.Piezo<para/>
    /// </summary>
    ///
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.IGenericDeviceCLI" />
    public interface IGenericPiezo : IGenericDeviceCLI
    {
        /// <summary>
        /// Event identifying an error message has been received..
        /// </summary>
        event DeviceErrorUpdateDelegate DeviceErrorUpdate;
        /// <summary>
        /// Event identifying an status update has been received..
        /// </summary>
        event PiezoStatusChangedDelegate StatusChanged;
        /// <summary>
        /// Event sent when the control mode has been changed..
        /// </summary>
        event ControlModeChangedDelegate ControlModeUpdate;
        /// <summary>
        /// Event sent when the maximum travel has been changed.
        /// </summary>
        event MaxTravelChangedDelegate MaxTravelChanged;

        #region Methods

        /// <summary>
        /// Requests the output voltage.
        /// </summary>
        void RequestVoltage();

        /// <summary>
        /// Gets device status bits.
        /// </summary>
        /// <returns>The device status bits.</returns>
        UInt32 GetStatusBits();

        /// <summary>
        /// Gets the device status.
        /// </summary>
        /// <value>The device status.</value>
        IPiezoStatus Status { get; }

        #region IPiezoStatus

        /// <summary>
        /// Gets the maximum movement travel range of the device. Call RequestSettings to ensure the device is initialized with correct settings. 
        /// Call RequestSettings to ensure device settings are up to date.
        /// </summary>
        /// <returns>The travel in microns.</returns>
        Decimal GetMaxTravel();

        /// <summary>
        /// Gets the available display modes of the device/channel.
        /// </summary>
        /// <returns>The available display modes.</returns>
        /// 
        DeviceUnits.ControlDisplayModes GetAvailableModes();

        /// <summary>
        /// Sets the current position to be 'Zero'.
        /// </summary>
        void SetZero();

        /// <summary>
        /// Gets the jog parameters.
        /// </summary>
        ///
        ///
        /// <returns>The jog parameters</returns>
         CurrentMode GetJogParams(ref Decimal stepSize, ref Decimal currentPosition);

        /// <summary>
        /// Sets the jog step size and counts.
        /// </summary>
        /// <param name="jogSteps">The jog step counts.</param>
        void SetJogSteps(ControlSettings.JogStepStruct jogSteps);
        /// <summary>
        /// Gets the jog step size and counts.
        /// </summary>
        /// <returns>The jog step counts.</returns>
        ControlSettings.JogStepStruct GetJogSteps();

        /// <summary>
        /// Overload taking an explicit step size for this jog in the given direction.
        /// </summary>
        void Jog(Decimal stepSize, ControlSettings.PiezoJogDirection direction);
        /// <summary>
        /// Overload with no step size; the step comes from the device's jog settings, as
        /// GetJogSteps and SetJogSteps read and write them.
        /// </summary>
        void Jog(ControlSettings.PiezoJogDirection direction);
        /// <summary>
        /// Gets the minimum output voltage.
        /// </summary>
        /// <returns>The output voltage in volts.</returns>
        decimal GetMinOutputVoltage();

        /// <summary>
        /// Gets the maximum output voltage. 
        /// </summary>
        /// <returns>The output voltage in volts.</returns>
        /// Call RequestSettings to ensure device settings are up to date.
        /// Gets the requested maximum output voltage in volts.  Call RequestSettings to ensure device settings are up to date.
        /// Note that if the input voltage to the device is lower than the maximum output voltage, 
        /// then that input voltage will become the maximum output voltage until you re-establish the maximum output voltage.
        Decimal GetMaxOutputVoltage();

        /// <summary>
        /// Sets the maximum output voltage.
        /// </summary>
        /// <param name="maxVolts">Max OutputVoltage.</param>
        /// Note that the voltage set as the maximum voltage is the desired output voltage.  If the input voltage to the device is lower than the maximum output voltage, 
        /// then that input voltage will become the maximum output voltage until you re-establish the maximum output voltage.
        void SetMaxOutputVoltage(decimal maxVolts);

        /// <summary>
        /// Returns the current position control mode; SetPositionControlMode below changes it.
        /// </summary>
        PiezoControlModeTypes GetPositionControlMode();

        /// <summary>
        /// The U1 attribute makes the return value cross the native boundary as one byte; without
        /// it .NET marshals bool as a four-byte Win32 BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsSetPositionControlModeActive();

        /// <summary>
        /// Reports whether an output voltage request set through SetOutputVoltage is still active.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsSetOutputVoltageActive();

        /// <summary>
        /// Reports whether a position request set through SetPosition is still active.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsSetPositionActive();
        #endregion

        #region IPiezo

#pragma warning disable 1591
        /// <summary>
        /// Warning 1591 is suppressed from here on, so the members below may have no XML doc
        /// comments without build warnings.
        /// </summary>
        void SetPositionControlMode(PiezoControlModeTypes mode);

        /// <summary>
        /// Output voltage in volts, on the same scale as GetMinOutputVoltage and
        /// GetMaxOutputVoltage.
        /// </summary>
        decimal GetOutputVoltage();
        void SetZeroOutput();
        /// <summary>
        /// The requested volts are taken against the maximum from SetMaxOutputVoltage, which may be
        /// lowered by the input voltage.
        /// </summary>
        void SetOutputVoltage(decimal volts);

        /// <summary>
        /// Travel as a percentage, as an alternative to setting volts or position directly.
        /// </summary>
        decimal GetPercentageTravel();
        void SetPercentageTravel(decimal travel);

        /// <summary>
        /// Position is on the same scale as GetMaxTravel, which is in microns.
        /// </summary>
        decimal GetPosition();
        void SetPosition(decimal position);

        /// <summary>
        /// The voltage source is a flags value, so several input sources may be combined.
        /// </summary>
        InputSourceSettings.PiezoInputSourceFlags GetVoltageSource();
        void SetVoltageSource(InputSourceSettings.PiezoInputSourceFlags voltageSource);

        /// <summary>
        /// The proportional and integral constants for the feedback loop, read and written as one
        /// structure.
        /// </summary>
        FeedbackLoopConstants GetFeedbackLoopPIconsts();
        void SetFeedbackLoopPIconsts(FeedbackLoopConstants feedbackLoopConstants);

        /// <summary>
        /// Set the wave parameters and load the samples before calling StartLUTwave.
        /// </summary>
        void SetLUTwaveParams(LUTWaveParameters LUTwaveParams);
        /// <summary>
        /// Index is signed 16-bit and each sample value unsigned 16-bit.
        /// </summary>
        void SetLUTwaveSample(Int16 index, UInt16 wValue);
        void StartLUTwave();
        void StopLUTwave();

        /// <summary>
        /// Looks up the configuration for the given serial number; the property below returns the
        /// one for this device.
        /// </summary>
        PiezoConfiguration GetPiezoConfiguration(String serialNo);
        PiezoConfiguration GetPiezoConfiguration(String serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        PiezoConfiguration PiezoConfiguration { get; }

        /// <summary>
        /// Check IsPiezoSettingsValid before relying on these settings.
        /// </summary>
        PiezoDeviceSettings PiezoDeviceSettings { get; }

        /// <summary>
        /// The getter carries the same one-byte bool marshaling as the query methods above, so the
        /// property and methods agree on the native side.
        /// </summary>
        bool IsPiezoSettingsValid{ [return: MarshalAs(UnmanagedType.U1)] get; }

        #endregion

        #endregion
    }
}
