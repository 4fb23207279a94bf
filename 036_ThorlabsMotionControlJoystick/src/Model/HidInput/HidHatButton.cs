namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;

    using ActionManager;

    /// <summary>
    /// A HidHatButton is a special completely derived from a HidControlBase
    /// </summary>
    internal class HidHatButton : HidControlBase
    {
        private bool? _state;

        /// <summary>
        /// Occurs when the state of the button changes
        /// </summary>
        public event EventHandler<bool> OnStateChange;

        /// <summary>
        /// Initializes a new instance of the <see cref="HidHatButton" /> class.
        /// </summary>
        /// <param name="name">Name of the associated hat.</param>
        /// <param name="index">The index of the button.</param>
        /// <param name="controllerUsage">The controller usage.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="dataIndex">Index of the data.</param>
        public HidHatButton(string name, short index, short controllerUsage, short usage, short dataIndex)
            : base(controllerUsage, 0, usage, dataIndex)
        {
            _state = false;
            Index = index;
            // The name combines the hat's name and the button index, for example "Hat Switch+2",
            // and mapping entries use it as the key.
            Name = string.Format("{0}+{1}", name, index);
        }

        public short Index { get; private set; }

        /// <summary>
        /// Gets or sets the state of the button.
        /// </summary>
        /// <value>
        /// <c>true</c> if pressed, <c>false</c> otherwise.
        /// </value>
        public bool State
        {
            get { return _state ?? false; }
            set
            {
                // Like HidButton, this raises the event and invokes the action only when the state
                // changes.
                if (!_state.HasValue || _state.Value != value)
                {
                    _state = value;

                    if (null != OnStateChange)
                    {
                        OnStateChange(this, _state.Value);
                    }
                    
                    InvokeAction(_state.Value);
                }
            }
        }
        
        private void InvokeAction(bool state)
        {
            // The lock is shared with Attach and Detach in the base class.
            lock (_lockObject)
            {
                if (_actionMapItem == null) return;
                var fireAction = _actionMapItem as FireAction;
                // Fire-action responds to a "pulse" - ignore false state events
                if (state && fireAction != null)
                {
                    fireAction.Execute();
                }
                var pressAction = _actionMapItem as PressAction;
                if (pressAction != null)
                {
                    pressAction.Action(state);
                }
            }
        }
    }
}
