/*
 * Provides two sequence steps that lock and unlock a device's front panel, plus an empty parameter
 * type they share. Each Invoke casts the device to ILockableDeviceCLI, logs the step entry and
 * checks that the device supports front-panel locking. It then sends the new lock state and polls
 * every 25 ms until the device reports that state, throwing CommandTimeoutException after about
 * one second. A device that cannot lock produces only a warning and counts as success. A wrong
 * device type returns false. A caught DeviceException is logged as a sequence error, forwarded
 * through the device, and also returns false.
 */
using System;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// A specific parameter to indicate ON or OFF
    /// </summary>
    public class SetLockingOnOffFunctionParameters : FunctionParameters, IFunctionParameters
    {
        /// <summary>
        /// Verifies the specified functionParameters.
        /// </summary>
        /// <param name="functionParameters">The function parameters.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            // Checks only the runtime type; the device argument is not used.
            return (functionParameters as SetLockingOnOffFunctionParameters != null);
        }

        public override FunctionParameters Clone()
        {
            // The type holds no state, so a new instance is an exact copy.
            return new SetLockingOnOffFunctionParameters();
        }
    }

    public class SetLockingOnActor : FunctionActor
    {
        public override string LongDescription
        {
            get
            {
                return "This function will lock the controller UI." + Environment.NewLine +
                    "It will disable all input via the controller wheel / joystick";
            }
        }

        /// <summary>
        /// Unlike the log, tag and repeat actors, this constructor sets no function definitions.
        /// </summary>
        public SetLockingOnActor(IGenericDeviceCLI device) : base(device, "Lock the controller UI.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            IGenericDeviceCLI gd = _device;
            const string sequenceName = "Set Locking ON";
            // A device without the lockable interface is rejected before anything reaches the
            // sequence log; only the default diagnostic logger records the warning.
            ILockableDeviceCLI ld = gd as ILockableDeviceCLI;
            if (ld == null)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device", null);
                return false;
            }
            sequenceLogger.LogDeviceEntry(gd.DeviceID, sequenceName);
            try
            {
                // An unsupported device logs a warning but returns true, so the sequence continues
                // rather than failing.
                if (!ld.CanDeviceLockFrontPanel())
                {
                    string strMessage = @"Feature not supported on this device";
                    sequenceLogger.LogWarning(_device.DeviceID, strMessage);
                    return true;
                }

                ld.SetFrontPanelLock(true);
                // check with the device that locking is enabled.	
                TimeSpan oneSecond = new TimeSpan(TimeSpan.TicksPerSecond);
                // The deadline is one second from now (TicksPerSecond ticks). With 25 ms sleeps,
                // that allows roughly 40 polls before timing out.
                DateTime finishTime = DateTime.Now + oneSecond;
                // Polls until the device confirms the lock; if it already reports locked right
                // after SetFrontPanelLock, the loop body never runs.
                while (! ld.GetFrontPanelLocked())
                {
                    System.Threading.Thread.Sleep(25);

                    if (DateTime.Now > finishTime)
                    {
                        // Frame 0 is this method, so the timeout exception carries the name Invoke
                        // as the command that timed out.
                        var diagnostic = new System.Diagnostics.StackFrame(0, true);
                        throw new CommandTimeoutException(_device.DeviceID, diagnostic.GetMethod().Name);
                    }
                }
            }
            catch (DeviceException ex)
            {
                sequenceLogger.LogError(_device.DeviceID, "Sequence Error", ex);
                // After logging, the exception is also passed to the device's ForwardException,
                // with this actor as sender and the exception's own device ID.
                ld.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                return false;
            }

            return true;
        }

        public override FunctionParameters CreateParameter()
        {
            return new SetLockingOnOffFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return @params is SetLockingOnOffFunctionParameters;
        }
    }

    /// <summary>
    /// Mirrors SetLockingOnActor with the requested lock state and the polled condition reversed.
    /// </summary>
    public class SetLockingOffActor : FunctionActor
    {
        public override string LongDescription
        {
            get
            {
                return "This function will unlock the controller UI." + Environment.NewLine +
                    "It will enable all input via the controller wheel / joystick.";
            }
        }

        public SetLockingOffActor(IGenericDeviceCLI device)
            : base(device, "Unlock the controller UI.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            IGenericDeviceCLI gd = _device;
            const string sequenceName = "Set Locking OFF";
            ILockableDeviceCLI ld = gd as ILockableDeviceCLI;
            if (ld == null)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device", null);
                return false;
            }

            sequenceLogger.LogDeviceEntry(gd.DeviceID, sequenceName);
            try
            {
                if (!ld.CanDeviceLockFrontPanel())
                {
                    string strMessage = @"Feature not supported on this device";
                    sequenceLogger.LogWarning(_device.DeviceID, strMessage);
                    return true;
                }
                // Passing false releases the lock; the loop below then waits until
                // GetFrontPanelLocked returns false or the one-second deadline passes.
                ld.SetFrontPanelLock(false);
                // check with the device that locking is disabled.	
                TimeSpan oneSecond = new TimeSpan(TimeSpan.TicksPerSecond);
                DateTime finishTime = DateTime.Now + oneSecond;
                while (ld.GetFrontPanelLocked())
                {
                    System.Threading.Thread.Sleep(25);

                    if (DateTime.Now > finishTime)
                    {
                        var diagnostic = new System.Diagnostics.StackFrame(0, true);
                        throw new CommandTimeoutException(_device.DeviceID, diagnostic.GetMethod().Name);
                    }
                }
            }
            catch (DeviceException ex)
            {
                sequenceLogger.LogError(_device.DeviceID, "Sequence Error", ex);
                ld.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                return false;
            }

            return true;
        }

        public override FunctionParameters CreateParameter()
        {
            // Shares the parameter type with the lock step, so the same objects verify for both
            // actors.
            return new SetLockingOnOffFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return @params is SetLockingOnOffFunctionParameters;
        }
    }
}
