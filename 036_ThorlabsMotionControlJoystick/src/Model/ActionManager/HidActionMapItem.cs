/*
 * Defines the action objects held by the registry. A base class fixes target, action name, control
 * type and action type at construction and derives the combined key. Button and analog variants
 * wrap caller-supplied callbacks: fire actions run once per trigger, press actions receive button
 * down and up, and value actions receive analog readings. The repeating variant keeps resending
 * the last nonzero reading on a timer until zero arrives.
 */
namespace Thorlabs.MotionControl.Joystick.Model.ActionManager
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum ActionTypes
    {
        Fire,
        Hold,
        Value
    }


    public enum ControlTypes
    {
        Button,
        Analog
    }

    /// <summary>
    /// Base class for all actions
    /// </summary>
    public abstract class HidActionMapItem
    {
        protected HidActionMapItem(string targetKey, string actionKey, ControlTypes controlType, ActionTypes actionType)
        {
            TargetKey = targetKey;
            ActionKey = actionKey;
            UniqueKey = MakeUniqueKey(targetKey, ActionKey);
            ControlType = controlType;
            ActionType = actionType;
        }

        /// <summary>
        /// Example: target Selected and action Delta X give Selected+Delta X.
        /// </summary>
        public static string MakeUniqueKey(string target, string action)
        {
            return string.Format("{0}+{1}", target, action);
        }

        public static Pair<string, string> FromUniqueKey(string uniqueKey)
        {
            if (string.IsNullOrEmpty(uniqueKey))
                return null;

            // Empty pieces are dropped, so exactly two non-empty parts are required. A+B yields
            // (A, B), while +B, A+ and A+B+C all return null, so a target or action containing '+'
            // cannot be parsed back.
            var parts = uniqueKey.Split(new []{'+'}, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
                return null;

            return new Pair<string, string>(parts[0], parts[1]);
        }

        public string TargetKey { get; private set; }

        public string ActionKey { get; private set; }

        /// <summary>
        /// concatenation of TargetKey and ActionKey with a '+' sign in between. This is needed when dealing with multiple actions related to device in general but not a specific channel of the device, e.x. MCM301+Jog_up
        /// </summary>
        public string UniqueKey { get; private set; }

        public ControlTypes ControlType { get; private set; }

        public ActionTypes ActionType { get; private set; }
    }

    /// <summary>
    /// Encapsulates a one-time action that's triggered by a button
    /// </summary>
    public class FireAction : HidActionMapItem
    {
        private readonly System.Func<bool> _onFire;

        public FireAction(string targetKey, string actionKey, System.Func<bool> onFire)
            : base(targetKey, actionKey, ControlTypes.Button, ActionTypes.Fire)
        {
            _onFire = onFire;
        }

        /// <summary>
        /// Returns false when no callback was given; otherwise returns the callback's own result.
        /// </summary>
        public bool Execute()
        {
            if (_onFire == null)
                return false;

            return _onFire();
        }
    }

    /// <summary>
    /// Encapsulates actions that are triggered by a button
    /// </summary>
    public class PressAction : HidActionMapItem
    {
        private readonly System.Func<bool, bool> _onPress;
        private readonly System.Func<bool> _onDown;
        private readonly System.Func<bool> _onUp;

        public PressAction(string targetKey, string actionKey, System.Func<bool, bool> onPress)
            : base(targetKey, actionKey, ControlTypes.Button, ActionTypes.Hold)
        {
            _onPress = onPress;
        }

        public PressAction(string targetKey, string actionKey, System.Func<bool> onDown, System.Func<bool> onUp)
            : base(targetKey, actionKey, ControlTypes.Button, ActionTypes.Hold)
        {
            _onDown = onDown;
            _onUp = onUp;
        }

        /// <summary>
        /// A single onPress callback takes precedence and receives every state. Otherwise true goes
        /// to onDown and false to onUp, and the method returns false when the callback for that
        /// state is missing.
        /// </summary>
        public bool Action(bool state)
        {
            if (_onPress != null)
                return _onPress(state);

            if (_onDown != null && state == true)
                return _onDown();

            if (_onUp != null && state == false)
                return _onUp();

            return false;
        }
    }

    /// <summary>
    /// Encapsulates actions that are triggered by a joystick value
    /// </summary>
    /// <typeparam name="T"> value of type T</typeparam>
    public class ValueAction<T> : HidActionMapItem
    {
        protected readonly System.Func<T, bool> _onValueChange;

        public ValueAction(string targetKey, string actionKey, System.Func<T, bool> onValueChange)
            : base(targetKey, actionKey, ControlTypes.Analog, ActionTypes.Value)
        {
            _onValueChange = onValueChange;
        }

        public virtual bool SetValue(T value)
        {
            if (_onValueChange == null)
                return false;

            return _onValueChange(value);
        }
    }

    public class RepeatValueAction : ValueAction<short>
    {
        private readonly int _updateIntervalMS;
        private bool _running;
        private short _value;
        private System.Threading.Timer _timer;

        public RepeatValueAction(string targetKey, string actionKey, System.Func<short, bool> onValueChange, int updateIntervalMS = 250)
            : base(targetKey, actionKey, onValueChange)
        {
            _updateIntervalMS = updateIntervalMS;
        }

        /// <summary>
        /// A nonzero value starts a timer that calls the callback immediately and then every
        /// updateIntervalMS milliseconds. Each tick reads the current _value, so later nonzero
        /// values change what is sent without restarting the timer. Zero disposes the timer, and
        /// the callback is never called with zero. Example: 5, then -3, then 0 sends 5 at once and
        /// every 250 ms, then -3 on the following ticks, then stops.
        /// </summary>
        public override bool SetValue(short value)
        {
            if (_onValueChange == null)
                return false;

            _value = value;

            if (_running && _value == 0)
            {
                _running = false;
                _timer.Dispose();
                _timer = null;
            }
            else if (!_running && _value != 0)
            {
                _running = true;
                // The callback runs on thread-pool threads and its result is discarded; the state
                // argument is not read by the callback.
                _timer = new System.Threading.Timer((state) => _onValueChange(_value), _running, 0, _updateIntervalMS);
            }

            // Returns true whether or not the timed callback succeeds, because its result never
            // reaches this method.
            return true;
        }
    }
}
