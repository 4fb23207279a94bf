namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    /// <summary>
    /// The per-channel device contract. Settings exchange, polling, status, comms listening,
    /// sequence state and function actors all meet here.
    /// </summary>
    public interface IGenericDeviceCLI : IDisposable
    {
        /// <summary>
        /// Raised when settings change; handlers may run on a thread other than the caller's.
        /// </summary>
        event SettingsUpdateDelegate SettingsUpdate;
        event CommsListenerDelegate CommsListener;

        bool IsDeviceBusy { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Gets The Connected State of this device.
        /// </summary>
        bool IsConnected { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Gets whether the settings of this device are known.
        /// </summary>
        bool IsSettingsKnown { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Gets whether this device is a simulation.
        /// </summary>
        bool IsSimulation { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Gets the device type no.
        /// </summary>
        /// <value>The device type no.</value>
        short DeviceTypeNo { get; }

        /// <summary>
        /// Gets the device ID.
        /// </summary>
        /// <value>The device ID.</value>
        string DeviceID { get; }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        ThorlabsConnectionManager.DeviceTypes DeviceType { get; }

        /// <summary>
        /// Sets the logging masks.
        /// </summary>
        /// <param name="loggingMask">The logging mask.</param>
        /// <param name="outputDebugStringMask">The output debug string mask.</param>
        void SetMasks(LoggingCatagoryCLI loggingMask, LoggingCatagoryCLI outputDebugStringMask);

        /// <summary>
        /// Gets the logging masks.
        /// </summary>
        /// <param name="loggingMask">The logging mask.</param>
        /// <param name="outputDebugStringMask">The output debug string mask.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetMasks(ref LoggingCatagoryCLI loggingMask, ref LoggingCatagoryCLI outputDebugStringMask);

        /// <summary>
        /// True once settings have been read. Use WaitForSettingsInitialized to block until that
        /// happens, up to the timeout.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsSettingsInitialized();
        /// <summary>
        /// Cleans up after a disconnect so the instance can be connected again.
        /// </summary>
        void DisconnectTidyUp();

        /// <summary>
        /// Waits the for settings initialized.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        void WaitForSettingsInitialized(int timeout);

        /// <summary>
        /// Updates the actors.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="settingsID">The settings ID.</param>
        void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID);

        /// <summary>
        /// Sets the device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        void SetSettings(DeviceSettings deviceSettings,
            [MarshalAs(UnmanagedType.U1)] bool updateDevice,
            [MarshalAs(UnmanagedType.U1)] bool persist);

        /// <summary>
        /// This overload has no updateDevice flag, so whether the hardware itself gets written is
        /// left to the implementation.
        /// </summary>
        void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist);

        /// <summary>
        /// Gets the device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        void GetSettings(DeviceSettings deviceSettings);

        /// <summary>
        /// Gets the device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="settingsID">The settings ID.</param>
        void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID);

        /// <summary>
        /// Writes the current settings to the stored configuration so they survive a restart.
        /// </summary>
        void PersistSettings();

        /// <summary>
        /// Determines whether [is device available].
        /// </summary>
        /// <returns><c>true</c> if [is device available]; otherwise, <c>false</c>.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsDeviceAvailable();

        /// <summary>
        /// Identifies the device.
        /// </summary>
        void IdentifyDevice();

        /// <summary>
        /// Requests the dev parameters.
        /// </summary>
        void RequestDevParams();

        /// <summary>
        /// Gets the dev parameters.
        /// </summary>
        DevParameters GetDevParams();

        /// <summary>
        /// Sets the dev parameters.
        /// </summary>
        /// <param name="devParams">The dev params.</param>
        void SetDevParams(DevParameters devParams);

        /// <summary>
        /// Enables the device.
        /// </summary>
        void EnableDevice();

        /// <summary>
        /// Disables the device.
        /// </summary>
        void DisableDevice();

        /// <summary>
        /// Shuts down device.
        /// </summary>
        void ShutDown();

        /// <summary>
        /// Starts polling
        /// </summary>
        /// <param name="ms">milliseconds between device queries</param>
        void StartPolling(int ms);

        /// <summary>
        /// Stops polling
        /// </summary>
        void StopPolling();

        /// <summary>
        /// returns the polling duration
        /// </summary>
        /// <returns>returns the polling rate set</returns>
        int PollingDuration();

        /// <summary>
        /// Requests a status update
        /// </summary>
        void RequestStatus();

        /// <summary>
        /// Requests a device status bits update
        /// </summary>
        void RequestStatusBits();

        /// <summary>
        /// Gets the status bits.
        /// </summary>
        UInt32 GetStatusBits();

        /// <summary>
        /// Gets the device info.
        /// </summary>
        DeviceInfo GetDeviceInfo();

        /// <summary>
        /// Enables the comms listener.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        void EnableCommsListener([MarshalAs(UnmanagedType.U1)] bool enable);

        /// <summary>
        /// Sets a value indicating whether [listen to status].
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        void SetListenToStatus([MarshalAs(UnmanagedType.U1)] bool enable);

        /// <summary>
        /// Determines whether [is status listening].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is status listening]; otherwise, <c>false</c>.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetListenToStatus();

        /// <summary>
        /// Writes the given buffer through the test client.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        void TestClientWrite(byte[] buffer);

        /// <summary>
        /// Determines whether this instance [can restore pre sequence state].
        /// </summary>
        PostSequenceRestoreTypes CanRestorePreSequenceState();

        /// <summary>
        /// Check whether it is suitable to restor the pre Sequence Settings.
        /// </summary>
        /// <returns>
        /// true if it is suitable to restore.
        /// </returns>
        PostSequenceRestoreTypes DefaultRestorePreSequenceState();

        /// <summary>
        /// Stores the state of the pre Sequence settings.
        /// </summary>
        void StorePreSequenceState();

        /// <summary>
        /// Restores the state of the before Sequence settings.
        /// </summary>
        /// <param name="full">Full will restore every setting whether there has been modifications by the Sequence or not</param>
        void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full);

        /// <summary>
        /// Gets the function collection.
        /// </summary>
        FunctionActorCollection GetFunctionCollection();

        /// <summary>
        /// Gets the function names.
        /// </summary>
        List<string> GetFunctionNames();

        /// <summary>
        /// Gets the function.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        FunctionActor GetFunctionActor(string functionName);

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        FunctionParameters GetFunctionParameters(string functionName);

        /// <summary>
        /// Gets the definition of the parameters.
        /// </summary>
        List<FunctionParameterDefinition> GetFunctionParametersDefinitions(string functionName);
    }
}
