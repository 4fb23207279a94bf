/*
 * Stands in a sequence for an action that has no device assigned, keeping only the function name,
 * its display name and the parameter list. It reports IsAssignedToDevice as false and an empty
 * detail, and cloning rebuilds the parameter list so the clone's list is separate from the
 * source's.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer {
    public class AbsentDeviceAction : IDeviceAction {
        private readonly string _functionName;
        private readonly System.Collections.Generic.List<NameValuePair<object>> _parameterList;
        private readonly string _functionDisplayName;

        /// <summary>
        /// Keeps the caller's list as it is, not a copy, so later changes to that list show through
        /// here.
        /// </summary>
        public AbsentDeviceAction(string functionName, string functionDisplayName, List<NameValuePair<object>> parameterList) {
            _functionName = functionName;
            _functionDisplayName = functionDisplayName;
            _parameterList = parameterList;
        }

        /// <summary>
        /// Builds a new list with a new pair for each Name and Value, so adding or removing
        /// parameters on the copy leaves the source's list unchanged.
        /// </summary>
        public AbsentDeviceAction(AbsentDeviceAction deviceAction) {
            _functionName = deviceAction._functionName;
            _functionDisplayName = deviceAction._functionDisplayName;
            _parameterList = new List<NameValuePair<object>>();
            foreach (NameValuePair<object> pair in deviceAction._parameterList) {
                _parameterList.Add(new NameValuePair<object>(pair.Name, pair.Value));
            }
        }

        public string FunctionName => _functionName;

        public string FunctionDisplayName => _functionDisplayName;

        public string FunctionDetail(Dictionary<string, string> units) { return ""; }

        public System.Collections.Generic.List<NameValuePair<object>> ParameterList => _parameterList;

        /// <summary>
        /// Returns the held list itself, so a caller editing the result edits this action.
        /// </summary>
        public List<NameValuePair<object>> BuildParameterList() {
            return _parameterList;
        }

        public bool IsAssignedToDevice => false;

        public IDeviceAction Clone() {
            return new AbsentDeviceAction(this);
        }
    }
}
