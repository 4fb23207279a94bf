/*
 * Wraps a HidButton model for binding. Connect subscribes to the button's OnStateChange event and
 * Disconnect removes the handler, with _connected keeping it to one subscription. Each state
 * change queues a State property-change notification through the inherited _wrappedDispatcher, and
 * State always reads the live value from the button.
 */
using System;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    internal class HidButtonViewModel : HidControlBaseViewModel
    {
        #region Constructor
        public HidButtonViewModel(IHIDViewModelOwner owner, HidButton button)
            : base(owner, button, ControlTypes.Button)
        {
            _button = button;
        }
        #endregion

        #region Public Overrides
        public override void Connect()
        {
            if (_connected) return;

            _button.OnStateChange += Button_OnStateChange;
            _connected = true;
        }

        public override void Disconnect()
        {
            if (!_connected) return;

            _connected = false;
            _button.OnStateChange -= Button_OnStateChange;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// The bool argument is ignored. State rereads _button.State when the queued action runs,
        /// so it reports the value at that moment.
        /// </summary>
        private void Button_OnStateChange(object sender, bool e)
        {
            _wrappedDispatcher.BeginInvoke(new Action(() =>
            {
                RaisePropertyChanged(() => State);
            }));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Get the state of the item on or off.
        /// </summary>
        public bool State
        {
            get { return _button.State; }
        }
        #endregion

        #region Private Fields
        private readonly HidButton _button;
        private bool _connected;
        #endregion
    }
}
