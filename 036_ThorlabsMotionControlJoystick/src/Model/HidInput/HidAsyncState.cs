/*
 * Pairs two delegate objects, stored unchanged and read back through properties, so both can
 * travel together as the state object of an asynchronous call.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    /// <summary>
    /// Class used to attached additional information to an asynchronous call
    /// </summary>
    internal class HidAsyncState
    {
        private readonly object _callerDelegate;
        private readonly object _callbackDelegate;

        public HidAsyncState(object callerDelegate, object callbackDelegate)
        {
            _callerDelegate = callerDelegate;
            _callbackDelegate = callbackDelegate;
        }

        public object CallerDelegate { get { return _callerDelegate; } }

        public object CallbackDelegate { get { return _callbackDelegate; } }
    }
}
