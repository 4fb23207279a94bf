/*
 * Presents one channel's status for display. UpdateStatus swaps in a new status only when it
 * differs, then raises notifications for the properties read from it and rebuilds the display
 * text. SetDisplay shows the connection text while a known connection state reports disconnected.
 * Otherwise it shows the position in invariant culture, which also becomes the tooltip. The
 * channel-based constructor subscribes to StateChanged, so the text follows connection changes.
 */
#region Using Directives

using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.Tools.WPF;

using System.Globalization;

#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class InertialMotorStatusViewModel : ObservableObject
    {
        public InertialMotorStatusViewModel(InertialMotorStatus.MotorChannels channel, ConnectionState connectionState)
        {
            _connectionState = connectionState;
            // Any connection state change rebuilds the display text.
            _connectionState.StateChanged += (e, s) => { SetDisplay(); };
            // Starts from a fresh status for the channel. DisplayString stays unset until a state
            // change or a differing status arrives.
            _status = new InertialMotorStatus(channel);
        }

        /// <summary>
        /// Built this way the view model has no connection state, so SetDisplay always shows the
        /// position.
        /// </summary>
        public InertialMotorStatusViewModel(InertialMotorStatus status)
        {
            _status = status;
        }

        public virtual void UpdateStatus(InertialMotorStatus status)
        {
            // An equal status raises nothing and leaves the display text unchanged.
            if (!status.Equals(_status))
            {
                _status = status;
                RaisePropertyChanged(() => Status);
                RaisePropertyChanged(() => IsInError);
                RaisePropertyChanged(() => IsActive);
                RaisePropertyChanged(() => Position);
                SetDisplay();
            }
        }

        private void SetDisplay()
        {
            if (_connectionState != null && !_connectionState.Connected)
            {
                // The tooltip is not touched here, so while disconnected it keeps the last
                // position shown.
                DisplayString = _connectionState.ConnectionText;
            }
            else
            {
                DisplayString = _status.Position.ToString(CultureInfo.InvariantCulture);
                DisplayTooltip = DisplayString;
            }
        }

        public ConnectionState State => _connectionState;

        public string DisplayString
        {
            get => _displayString;
            set { _displayString = value; RaisePropertyChanged(()=>DisplayString); }
        }

        public string DisplayTooltip
        {
            get => _displayTooltips;
            set { _displayTooltips = value; RaisePropertyChanged(() => DisplayTooltip); }
        }

        /// <summary>
        /// These read straight from the held status; Status is its raw unsigned status word.
        /// </summary>
        public uint Status => _status.Status;

        public int Position => _status.Position;

        public bool IsInError => _status.IsError;

        public bool IsActive => _status.IsMoving;
 
        private InertialMotorStatus _status;
        private string _displayString;
        private string _displayTooltips;
        private readonly ConnectionState _connectionState;
    }
}
