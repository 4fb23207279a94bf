/*
 * Implements a sequencer step that waits for a scan move that was started earlier, rather than
 * starting one itself. Invoke checks that the device supports the scan-move transport, logs the
 * step, keeps the callback and starts a timer that calls CheckForMoveEnd every 300 milliseconds.
 * It then returns the value held in _commandID straight away. Stop sends a stop to the device as
 * an advanced motor and records the returned ID in _stopID.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

using Thorlabs.MotionControl.Tools.Logging;
using System.Threading;

namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public partial class ScanMoveAwaitActor : StoppableFunctionActor
    {
        public override string LongDescription
        {
            get { return "This function will pause until completion of a started scan move operation."; }
        }

        public ScanMoveAwaitActor(IGenericDeviceCLI device) : base(device, "Await scan move completed.")
        {
            // Invoke returns whatever _commandID holds at the time of the call, and it starts out
            // as UInt64.MaxValue.
            _commandID = UInt64.MaxValue;
        }


        public override ulong Stop(ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            // Devices that are not GenericAdvancedMotorCLI get no log entry and no stop command,
            // and 0 is returned for them.
            var casted = _device as GenericAdvancedMotorCLI;
            if (casted != null)
            {
                const string Description = @"Stopped";
                sequenceLogger.LogDeviceEntry(casted.DeviceID, Description, null);

                // The motor's own stop ID is both stored in _stopID and returned to the caller.
                UInt64 stopID = casted.Stop(callback);
                _stopID = stopID;
                return stopID;
            }
            return 0;
        }

        #region Wait functions
        /// <summary>
        /// Invokes this Function Actor.
        /// </summary>
        ///
        /// <param name="params"> The parameters specific to this Function Actor.</param>
        /// <param name="sequenceLogger">A reference to the running sequence.</param>
        /// <param name="callback">Callback you can optionally pass to be called when an asynchronous command completes.</param>
        /// <returns>The command id or 0 on error</returns>
        public override UInt64 Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            IGenericDeviceCLI device = _device;
            if (device is IScanMoveTransport)
            {
                const string description = "Await Scan Move";
                sequenceLogger.LogDeviceEntry(device.DeviceID, description, null);
                try
                {
                    // The callback is kept in a field so that code run later from the timer can
                    // reach it.
                    _callback = callback;
                    var timer = new System.Threading.Timer(CheckForMoveEnd);
                    // Both the due time and the period are 300 ms, so the first check runs 300 ms
                    // after Invoke and then repeats at that interval.
                    timer.Change(300, 300);
                    return _commandID;//It will be set when when we get a callback. 
                }
                catch (DeviceException ex)
                {
                    const string description2 = "Sequence Error";
                    string deviceId = _device.DeviceID;
                    sequenceLogger.LogError(deviceId, description2, ex);
                    return 0;
                }
            }

            // This is reached only for devices without IScanMoveTransport. The step then returns
            // 0, the documented error value.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return 0;
        }

        Action<UInt64> _callback;
        #endregion

        public override FunctionParameters CreateParameter()
        {
            return new ScanMoveTransportFunctionParameters();
        }

        public override bool VerifyParameters(DeviceManagerCLI.FunctionActors.FunctionParameters @params)
        {
            return ScanMoveTransportFunctionParameters.Verify(@params, _device);
        }
    }
}
