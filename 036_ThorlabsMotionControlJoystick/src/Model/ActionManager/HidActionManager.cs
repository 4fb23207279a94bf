/*
 * Keeps one process-wide registry of joystick-mappable actions, keyed by each action's
 * target+action key, and serves sorted lists of targets and action names for selection lists.
 * Actions are registered through AddAction, which can also hand an action to SelectedDeviceManager
 * so the pseudo-target Selected can reach it by function name. RemoveByDevice clears both stores
 * for one target.
 */
namespace Thorlabs.MotionControl.Joystick.Model.ActionManager
{
    using System.Collections.Generic;
    using System.Linq;

    public class HidActionManager
    {
        #region Constants
        public const string TargetSystem = "Kinesis";
        public const string DisabledKey = "Disabled";
        #endregion

        #region Instance
        private static HidActionManager _instance;

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static HidActionManager Instance()
        {
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new HidActionManager();
                    }
                }
            }

            return _instance;
        }

        private static object _instanceLock = new object();
        #endregion

        #region Action Collection
        /// <summary>
        /// Keyed by HidActionMapItem.UniqueKey, so one target holds each action name at most once.
        /// </summary>
        private readonly Dictionary<string, HidActionMapItem> _actionActionCollection = new Dictionary<string, HidActionMapItem>();

        public HidSelectedActionManager SelectedDeviceManager { get; } = new HidSelectedActionManager();

        private HidActionManager()
        {
        }

        internal HidActionMapItem FindAction(string uniqueKey)
        {
            if (_actionActionCollection.ContainsKey(uniqueKey))
                return _actionActionCollection[uniqueKey];
            return null;
        }

        /// <summary>
        /// The first action registered under a key is kept, and later ones are ignored here. The
        /// selected-device mapping is still made with the passed action whenever selectedFunction
        /// names a known analog, hold or fire function; a null or empty name skips it.
        /// </summary>
        public void AddAction(HidActionMapItem action, string selectedFunction = null)
        {
            if (!_actionActionCollection.ContainsKey(action.UniqueKey))
            {
                _actionActionCollection[action.UniqueKey] = action;
            }
            if (SelectedDeviceManager.IsValidFunctionName(selectedFunction))
                SelectedDeviceManager.AddSelectedDeviceFunction(action.TargetKey, selectedFunction, action);
        }

        public void RemoveActions(string key)
        {
            if (_actionActionCollection.ContainsKey(key))
                _actionActionCollection.Remove(key);
        }

        /// <summary>
        /// Only overwrites entries whose key is already registered; actions with keys not yet
        /// present are not inserted.
        /// </summary>
        public void AddActions(List<HidActionMapItem> actions)
        {
            foreach (var action in actions)
            {
                if (_actionActionCollection.ContainsKey(action.UniqueKey))
                {
                    _actionActionCollection[action.UniqueKey] = action;
                }
            }
        }

        public void RemoveByDevice(string deviceKey)
        {
            SelectedDeviceManager.RemoveSelectedDeviceFunctions(deviceKey);
            // Selection mappings are cleared first. The key list is copied with ToList so removing
            // entries does not change the dictionary while it is being enumerated.
            foreach (var itemKey in _actionActionCollection.Values.Where(item => item.TargetKey == deviceKey).Select(item => item.UniqueKey).ToList())
            {
                _actionActionCollection.Remove(itemKey);
            }
        }

        /// <summary>
        /// Example: targets B, Kinesis and A sort to A, B, Kinesis. Kinesis then moves to the front
        /// and Disabled goes before it, giving Disabled, Kinesis, A, B. A null controlType includes
        /// targets of every control type.
        /// </summary>
        public List<string> GetTargets(ControlTypes? controlType, bool disableOption = true)
        {
            List<string> actions = (controlType == null
                ? _actionActionCollection.Values.Select(item => item.TargetKey).Distinct().OrderBy(item => item)
                : _actionActionCollection.Values.Where(item => item.ControlType == controlType.Value).Select(item => item.TargetKey).Distinct().OrderBy(item => item)).ToList();

            if (actions.Contains(TargetSystem))
            {
                actions.Remove(TargetSystem);
                actions.Insert(0, TargetSystem);
            }

            if (disableOption)
                actions.Insert(0, DisabledKey);

            return actions;
        }

        /// <summary>
        /// No Distinct is needed: for one target, each action name maps to a single unique key, so
        /// it appears only once.
        /// </summary>
        public List<string> GetActions(string target, ControlTypes? controlType, bool disableOption = true)
        {
            List<string> actions = (controlType == null
                ? _actionActionCollection.Values.Where(item => item.TargetKey == target).Select(item => item.ActionKey).ToList().OrderBy(item => item)
                : _actionActionCollection.Values.Where(item => item.TargetKey == target && item.ControlType == controlType.Value).Select(item => item.ActionKey).ToList().OrderBy(item => item)).ToList();

            if (disableOption)
                actions.Insert(0, DisabledKey);

            return actions;
        }
        #endregion
    }
}
