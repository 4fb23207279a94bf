/*
 * Holds button settings: a mode, left and right button positions, and two timeouts. The mode is
 * stored as a short-based enum, and each mode value carries a StringValue attribute. ButtonModeStr
 * turns the current mode into that attribute text, so callers get a label without their own
 * mapping. Positions and timeouts are plain ints, stored as set with no checks.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class ButtonParameters
    {
        /// <summary>
        /// The short underlying type keeps the mode at 16 bits. The default constructor leaves it
        /// as Undefined (0).
        /// </summary>
        public enum ButtonModes : short
        {
            /// <summary>
            /// Each StringValue here is the text that ButtonModeStr returns for that mode.
            /// </summary>
            [StringValue("Undefined")]
            Undefined = 0,
            [StringValue("Jog")]
            Jog = 1,
            [StringValue("Position")]
            Position = 2
        }

        private ButtonParameters.ButtonModes _buttonModes;
        private int _leftButtonPosition;
        private int _rightButtonPosition;
        private int _timeout1;
        private int _timeout2;

        /// <summary>
        /// Copies all five fields. A null argument throws a NullReferenceException.
        /// </summary>
        public ButtonParameters(ButtonParameters buttonParameters)
        {
            this._buttonModes = buttonParameters._buttonModes;
            this._leftButtonPosition = buttonParameters._leftButtonPosition;
            this._rightButtonPosition = buttonParameters._rightButtonPosition;
            this._timeout1 = buttonParameters._timeout1;
            this._timeout2 = buttonParameters._timeout2;
        }

        /// <summary>
        /// The mode starts as Undefined, and the positions and timeouts start at 0.
        /// </summary>
        public ButtonParameters()
        {
        }

        public ButtonParameters.ButtonModes ButtonMode
        {
            get
            {
                return this._buttonModes;
            }
            set
            {
                this._buttonModes = value;
            }
        }

        /// <summary>
        /// Read-only, derived each time from the current mode. For example, Position gives
        /// "Position".
        /// </summary>
        public string ButtonModeStr
        {
            get
            {
                ButtonParameters.ButtonModes buttonModes = this._buttonModes;
                // The cast boxes the value as Enum so that GetStringValue, which works on an Enum,
                // can read the attribute.
                return ((Enum)buttonModes).GetStringValue();
            }
        }

        /// <summary>
        /// Any int is accepted. This class does not tie it to a particular mode.
        /// </summary>
        public int LeftButtonPosition
        {
            get
            {
                return this._leftButtonPosition;
            }
            set
            {
                this._leftButtonPosition = value;
            }
        }

        public int RightButtonPosition
        {
            get
            {
                return this._rightButtonPosition;
            }
            set
            {
                this._rightButtonPosition = value;
            }
        }

        /// <summary>
        /// Timeout1 and Timeout2 are stored independently, with no unit or range enforced.
        /// </summary>
        public int Timeout1
        {
            get
            {
                return this._timeout1;
            }
            set
            {
                this._timeout1 = value;
            }
        }

        public int Timeout2
        {
            get
            {
                return this._timeout2;
            }
            set
            {
                this._timeout2 = value;
            }
        }
    }
}
