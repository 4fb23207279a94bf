/*
 * Holds a connection state and exposes derived flags and display text for WPF binding, with an
 * optional per-second countdown while connecting. SetState stores the state, starts or stops a
 * System.Threading.Timer, then raises PropertyChanged for the dependent properties followed by
 * StateChanged. Each timer tick decrements the countdown under a shared lock and raises only
 * StateChanged, so a listener re-reads ConnectionText to show the shrinking ":N" suffix. The lock
 * guards the countdown value and the timer reference, which both the caller's thread and the
 * thread-pool timer callback use.
 */
using System;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Common;
using System.Threading;

namespace Thorlabs.MotionControl.DeviceManagerUI.Models
{
    /// <summary>
    /// This class indicates the current status of the connection and provides a string "ConnectedText" and "ConnectionText" for WPF UI
    /// </summary>
    public class ConnectionState:ObservableObject
    {
        /// <summary>
        /// Starts as Disconnected, so Connected is false and ConnectedText is "No" before any
        /// SetState call.
        /// </summary>
        private DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates _state = DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Disconnected;
        /// <summary>
        /// Written by both SetState overloads; the one-argument overload resets it to 0.
        /// </summary>
        private int _connectingDuration;
        private Timer _countdownTimer;
        /// <summary>
        /// Seconds left in the connecting countdown; zero or less means ConnectionText gets no
        /// suffix.
        /// </summary>
        private Int32 _countdownSeconds;

        /// <summary>
        /// Guards _countdownSeconds and _countdownTimer, which the timer callback also touches from
        /// a thread-pool thread.
        /// </summary>
        private readonly object _lockableObject = new object();

        public event EventHandler StateChanged;

        /// <summary>
        /// Sets the connection state and updates properties if required.
        /// </summary>
        public void SetState(DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates state)
        {
            _state = state;
            _connectingDuration = 0;
            // This overload always cancels any running countdown, even when the new state is
            // Connecting.
            StopTimer();
            
            RaisePropertyChanged(() => CurrentState);
            RaisePropertyChanged(() => Connected);
            RaisePropertyChanged(() => ConnectionText);
            RaisePropertyChanged(() => ConnectedText);

            if (StateChanged != null)
            {
                StateChanged(this, null);
            }
        }


        /// <summary>
        /// Sets the connection state and updates properties if required.
        /// </summary>
        public void SetState(DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates state, Int32 connectingDuration)
        {
            _state = state;
            _connectingDuration = connectingDuration;

            // The duration is divided by 1000 with integer division, so 2500 gives a 2-second
            // countdown. A value of 500 gives 0, so the first tick takes the count to -1 and stops
            // the timer.
            if (state == DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Connecting && connectingDuration > 0)
            {
                StartTimer(connectingDuration / 1000);
            }
            else
            {
                StopTimer();
            }

            RaisePropertyChanged(() => CurrentState);
            RaisePropertyChanged(() => Connected);
            RaisePropertyChanged(() => ConnectionText);
            RaisePropertyChanged(() => ConnectedText);

            if (StateChanged != null)
            {
                StateChanged(this, null);
            }
        }


        private void StopTimer()
        {
            lock (_lockableObject)
            {
                _countdownSeconds = 0;
                if (_countdownTimer != null)
                {
                    _countdownTimer.Dispose();
                    _countdownTimer = null;
                }
                
            }
        }

        private void StartTimer(Int32 count)
        {

            // Disposing any earlier timer first means only one countdown runs at a time.
            StopTimer();

            lock (_lockableObject)
            {
                _countdownSeconds = count;

                // The first tick comes after 1000 ms and then every 1000 ms; the callback does not
                // read the state argument passed here.
                _countdownTimer = new Timer(new TimerCallback(e =>
                {
                    DecrementCountdownTimer();
                }), _state, 1000, 1000);
            }
        }

        private string GetCountdownString()
        {
            lock (_lockableObject)
            {
                if (_countdownSeconds > 0)
                {
                    return String.Format(":{0}", _countdownSeconds);
                }
                else
                {
                    return "";
                }
            }
        }

        private void DecrementCountdownTimer()
        {
            lock (_lockableObject)
            {
                _countdownSeconds--;
                // Stops at zero; StopTimer takes the same lock again, which Monitor allows on the
                // thread that already holds it.
                if (_countdownSeconds <= 0)
                {
                    StopTimer();
                }

                // Raised on the timer's thread while the lock is held, so these handlers run off
                // the UI thread.
                if (StateChanged != null)
                {
                    StateChanged(this, null);
                }
            }
        }

        public DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates CurrentState
        {
            get { return _state; }
        }

        public bool Connected
        {
            get { return _state == DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Connected; }
        }

        public bool Disconnected
        {
            get { return _state == DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Disconnected; }
        }

        public string ConnectionText
        {
            // The enum's string value followed by the countdown; with 3 seconds left the suffix is
            // ":3".
            get { return EnumAttribute.GetStringValue(_state) + GetCountdownString(); }
        }

        public string ConnectedText
        {
            get { if (Connected) {return "Yes";} else {return "No";}}
        }
    }
}
