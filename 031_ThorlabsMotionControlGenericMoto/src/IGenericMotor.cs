/*
 * Motor contract built on the generic device and monitor-block interfaces, adding state flags,
 * MotorStates, position limits, four change events, homing, position requests, LED switch control,
 * waiting and device-exception handling.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public interface IGenericMotor : IGenericDeviceCLI, IMonitorBlocksAvailable
    {

        bool Initializing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool Terminated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        MotorStates State { get; }

        LimitsData MotorPositionLimits
        {
            get;
        }

        event MotorStateUpdateDelegate MotorStateUpdate;

        event MotorPositionLimitChangedDelegate MotorPositionLimitChanged;

        event StatusChangedDelegate StatusChanged;

        event SettingsUpdateDelegate MotorSettingsUpdate;

        /// <summary>
        /// The blocking form takes a timeout; the overload below takes a callback and returns a
        /// ulong.
        /// </summary>
        void Home(int waitTimeout);

        ulong Home(Action<ulong> callback);

        void RequestPosition();

        LEDSwitches GetLEDSwitches();

        void SetLEDSwitches(LEDSwitches LEDstate);

        /// <summary>
        /// Its Action&lt;ulong&gt; result has the same type as the Home callback, so it can be
        /// passed straight to Home(Action&lt;ulong&gt;).
        /// </summary>
        Action<ulong> InitializeWaitHandler();

        void ClearDeviceExceptions();

        void Wait(int waitTimeout);

        void ThrowLastDeviceException();

    }
}
