/*
 * Lets the pseudo-target Selected forward joystick input to whichever device the owner reports as
 * currently selected. Initialize registers one action per analog, hold and fire function name
 * under Selected in the HidActionManager singleton. Each callback asks the owner for the selected
 * device, then looks up the action that device registered in _actions for the same function name.
 * Devices fill _actions through HidActionManager.AddAction with a function name, and
 * RemoveByDevice clears them. The Raise methods return false while no owner is set.
 */
namespace Thorlabs.MotionControl.Joystick.Model.ActionManager
{
    using System.Collections.Generic;
    using System.Linq;

    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Joystick selected device action mapping. Use this class to map joystick ModelInput to your application logic.
    /// </summary>
    public class HidSelectedActionManager
    {
        #region Constants
        public const string SelectedDevice = "Selected";

        public const string DeltaX = "Delta X";

        public const string DeltaY = "Delta Y";

        public const string Delta1 = "Delta 1";

        public const string Delta2 = "Delta 2";

        public const string HoldButton1 = "Hold Button 1";

        public const string HoldButton2 = "Hold Button 2";

        public const string HoldButton3 = "Hold Button 3";

        public const string HoldButton4 = "Hold Button 4";

        public const string FireButton1 = "Fire 1";

        public const string FireButton2 = "Fire 2";

        public const string FireButton3 = "Fire 3";

        public const string FireButton4 = "Fire 4";

        public const string FireButton5 = "Fire 5";

        public const string FireButton6 = "Fire 6";

        public const string FireButton7 = "Fire 7";

        public const string FireButton8 = "Fire 8";

        public const string FireButton9 = "Fire 9";

        public const string FireButton10 = "Fire 10";
        #endregion

        /// <summary>
        /// These lists decide which function names IsValidFunctionName accepts and which Selected
        /// actions Initialize registers.
        /// </summary>
        public List<string> AnalogFunctions = new List<string> { DeltaX, DeltaY, Delta1, Delta2 };

        public List<string> PressFunctions = new List<string> { HoldButton1, HoldButton2, HoldButton3, HoldButton4 };

        public List<string> FireFunctions = new List<string> { FireButton1, FireButton2, FireButton3, FireButton4, FireButton5, FireButton6, FireButton7, FireButton8, FireButton9, FireButton10 };

        private IHIDSelectionOwner _owner;

        /// <summary>
        /// Keyed by (device, function). Lookups build a new Pair each time, so matches depend on
        /// how Pair compares its values.
        /// </summary>
        private readonly Dictionary<Pair<string, string>, HidActionMapItem> _actions = new Dictionary<Pair<string, string>, HidActionMapItem>();


        /// <summary>
        /// internal constructor only because instances are owned by the HidActionManager singleton.
        /// </summary>
        internal HidSelectedActionManager()
        {
            _owner = null;
        }

        public void Initialize(IHIDSelectionOwner owner)
        {
            _owner = owner;

            // Registered without a function name, so these Selected actions are not themselves
            // placed in _actions.
            HidActionManager.Instance().AddAction(new ValueAction<decimal>(SelectedDevice, DeltaX, (value) => RaiseValueFunction(DeltaX, value)));
            HidActionManager.Instance().AddAction(new ValueAction<decimal>(SelectedDevice, DeltaY, (value) => RaiseValueFunction(DeltaY, value)));
            HidActionManager.Instance().AddAction(new ValueAction<decimal>(SelectedDevice, Delta1, (value) => RaiseValueFunction(Delta1, value)));
            HidActionManager.Instance().AddAction(new ValueAction<decimal>(SelectedDevice, Delta2, (value) => RaiseValueFunction(Delta2, value)));

            foreach (string function in PressFunctions)
            {
                // Each lambda captures its own copy of the name, so every registered action routes
                // to its own function.
                string pressFunction = function;
                HidActionManager.Instance().AddAction(new PressAction(SelectedDevice, pressFunction, () => RaisePressFunction(pressFunction, true), () => RaisePressFunction(pressFunction, false)));
            }

            foreach (string function in FireFunctions)
            {
                string fireFunction = function;
                HidActionManager.Instance().AddAction(new FireAction(SelectedDevice, fireFunction, () => RaiseFireFunction(fireFunction)));
            }
        }

        public void Uninitialize()
        {
            // Removes every Selected action and any _actions entries for Selected; the owner stays
            // set.
            HidActionManager.Instance().RemoveByDevice(SelectedDevice);
        }

        public bool IsValidFunctionName(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
                return false;
            return AnalogFunctions.Contains(functionName) || PressFunctions.Contains(functionName) || FireFunctions.Contains(functionName);
        }

        public HidActionMapItem GetAction(string device, string function)
        {
            if (string.IsNullOrEmpty(device) || string.IsNullOrEmpty(function))
                return null;

            Pair<string, string> key = new Pair<string, string>(device, function);
            if (_actions.ContainsKey(key))
                return _actions[key];
            return null;
        }

        /// <summary>
        /// Returns true even when the selected device has no action for this function; only a
        /// missing owner gives false.
        /// </summary>
        private bool RaiseValueFunction(string function, decimal value)
        {
            if (_owner == null)
                return false;
            HidActionMapItem action = GetAction(_owner.GetSelectedHIDDevice(), function);
            ValueAction<decimal> valueAction = action as ValueAction<decimal>;
            if (valueAction != null)
            {
                valueAction.SetValue(value);
                return true;
            }
            ValueAction<short> valueActionShort = action as ValueAction<short>;
            if (valueActionShort != null)
            {
                // Decimal to short truncates toward zero, so 3.7 becomes 3 and -3.7 becomes -3;
                // values outside the short range throw OverflowException.
                valueActionShort.SetValue((short)value);
            }
            return true;
        }

        private bool RaisePressFunction(string function, bool state)
        {
            if (_owner == null)
                return false;
            // The action's own result is ignored, and a missing or differently typed action is
            // skipped.
            PressAction action = GetAction(_owner.GetSelectedHIDDevice(), function) as PressAction;
            if (action != null)
            {
                action.Action(state);
            }
            return true;
        }

        private bool RaiseFireFunction(string function)
        {
            if (_owner == null)
                return false;
            FireAction action = GetAction(_owner.GetSelectedHIDDevice(), function) as FireAction;
            if (action != null)
            {
                action.Execute();
            }
            return true;
        }

        public void AddSelectedDeviceFunction(string device, string function, HidActionMapItem action)
        {
            Pair<string, string> key = new Pair<string, string>(device, function);
            // The first action for a (device, function) pair is kept; later ones are ignored until
            // that device's entries are removed.
            if (!_actions.ContainsKey(key))
            {
                _actions[key] = action;
            }
        }

        public void RemoveSelectedDeviceFunctions(string device)
        {
            // V1 holds the device part of the key. The matching keys are copied first so the
            // dictionary can be changed inside the loop.
            foreach (var key in _actions.Keys.Where(key => key.V1 == device).ToList())
            {
                _actions.Remove(key);
            }
        }
    }
}
