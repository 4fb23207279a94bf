namespace Thorlabs.MotionControl.GenericMotorCLI.Sequencer.ScanMove
{
    public partial class ScanMoveAwaitActor
    {
        /// <summary>
        /// Reports the awaited scan move once the device is no longer busy.
        /// </summary>
        private void CheckForMoveEnd(object state)
        {
            System.Action<ulong> callback = _callback;
            if (callback != null && !_device.IsDeviceBusy)
            {
                _callback = null;
                callback(_commandID);
            }
        }
    }
}
