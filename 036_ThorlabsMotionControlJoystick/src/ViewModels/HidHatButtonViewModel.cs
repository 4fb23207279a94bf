/*
 * Gives one HidHatButton the same bind-and-notify behaviour as a plain button. Connect and
 * Disconnect add and remove a single OnStateChange handler, guarded by _connected, and each state
 * change queues a State notification through _wrappedDispatcher. The base is given
 * ControlTypes.Button, and Name is overridden to return the hat button's own Name.
 */
using System;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    internal class HidHatButtonViewModel : HidControlBaseViewModel
    {
        #region Constructor
        public HidHatButtonViewModel(IHIDViewModelOwner owner, HidHatButton hatButtonCtrl)
            : base(owner, hatButtonCtrl, ControlTypes.Button)
        {
            _hatButton = hatButtonCtrl;
        }
        #endregion

        #region Public Overrides
        public override void Connect()
        {
            // Returning early stops a second Connect from attaching the handler twice, which would
            // send two notifications per change.
            if (_connected) return;

            _hatButton.OnStateChange += Button_OnStateChange;
            _connected = true;
        }

        public override void Disconnect()
        {
            if (!_connected) return;

            _connected = false;
            _hatButton.OnStateChange -= Button_OnStateChange;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// The bool argument is ignored. State rereads _hatButton.State when the queued action
        /// runs.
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
        public override string Name
        {
            get { return _hatButton.Name; }
        }

        /// <summary>
        /// Get the state of the item on or off.
        /// </summary>
        public bool State
        {
            get { return _hatButton.State; }
        }
        #endregion

        #region Private Fields
        private readonly HidHatButton _hatButton;
        private bool _connected;
        #endregion
    }
}
