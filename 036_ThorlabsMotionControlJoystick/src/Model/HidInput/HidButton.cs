/*
 * Describes one button of a HID controller. The name comes from a stock table chosen by the
 * controller usage, and the pressed state raises an event and runs the attached action each time
 * it changes. Fire actions run only on a press, while press actions receive both the press and the
 * release.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;
    using System.Collections.Generic;

    using ActionManager;

    using Configuration;

    internal class HidButton : HidControlBase
    {
        private bool? _state;

        /// <summary>
        /// Occurs when the state of the button changes
        /// </summary>
        public event EventHandler<bool> OnStateChange;

        /// <summary>
        /// Keyed first by controller usage and then by button usage; only controller usage 5 has
        /// names, so buttons on other controllers get generic names.
        /// </summary>
        private static readonly Dictionary<short, Dictionary<short, string>> _stockNames =
        new Dictionary<short, Dictionary<short, string>>
        {
            {
                5, new Dictionary<short, string>
                {
                    {1, "A"},
                    {2, "B"},
                    {3, "X"},
                    {4, "Y"},
                    {5, "Left Bumper"},
                    {6, "Right Bumper"},
                    {7, "Back"},
                    {8, "Start"},
                    {9, "Left Analog"},
                    {10, "Right Analog"}
                }
            }
        };

        /// <summary>
        /// Picks the stock name if there is one, else "Button" plus the usage. For example,
        /// controller 5 with usage 3 gives "X", and controller 4 with usage 3 gives "Button 3". The
        /// usage page passed to the base is always 0.
        /// </summary>
        public HidButton(short controllerUsage, short usage, short dataIndex)
            : base(controllerUsage, 0, usage, dataIndex)
        {
            _state = false;
            Name = null;
            if (_stockNames.ContainsKey(controllerUsage) && _stockNames[controllerUsage].ContainsKey(Usage))
                Name = _stockNames[controllerUsage][Usage];
            if (string.IsNullOrEmpty(Name))
                Name = string.Format("Button {0}", Usage);
        }

        public void FromXml(HidButtonXml xml)
        {
        }

        /// <summary>
        /// Only Name and Usage go into the XML form.
        /// </summary>
        internal HidButtonXml ToXml()
        {
            return new HidButtonXml
            {
                Name = Name,
                Usage = Usage,
            };
        }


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
                // Event and action fire only when the value differs from the stored one, so
                // writing the same state repeatedly on every poll triggers nothing.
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
        /// <summary>
        /// Runs under the base class lock so the action cannot be attached or detached partway
        /// through the call. With no action attached, nothing happens.
        /// </summary>
        private void InvokeAction(bool state)
        {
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
