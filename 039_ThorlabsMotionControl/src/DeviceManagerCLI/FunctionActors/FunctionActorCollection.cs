using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// The FunctionActorCollection.
    /// Contains function actors 
    /// </summary>
    public class FunctionActorCollection
    {
        /// <summary>
        /// Initializes a new instance of the FunctionActorCollection class.
        /// </summary>
        public FunctionActorCollection()
        {
            // _collection and _functionNames share the same function key. _groups holds lists of
            // those keys per group.
            _collection = new Dictionary<string, FunctionActor>();
            _functionNames = new Dictionary<string, string>();
            _groups = new Dictionary<FunctionGroups, List<String>>();
            _descriptions = new Dictionary<FunctionGroups, string>();
            // Only four groups get fixed descriptions. IOGroup has none, so GetGroupDescription
            // builds its text from the StringValue attribute.
            _descriptions[FunctionGroups.Ungrouped] = "Miscellaneous Functions.";
            _descriptions[FunctionGroups.ActionGroup] = "Functions that act upon a device.";
            _descriptions[FunctionGroups.SetParameterGroup] = "Functions that set a devices parameters.";
            _descriptions[FunctionGroups.ControlGroup] = "Functions that control the sequence flow."; 
        }

        /// <summary>
        /// FunctionGroups that define the high level grouping of functions
        /// which can be available.
        /// </summary>
        public enum FunctionGroups
        {
            /// <summary>
            /// Functions that have not been assigned to a specific group.
            /// </summary>
            [Tools.Common.StringValue("Miscellaneous")] Ungrouped,
            /// <summary>
            /// Functions that cause actions to take place, such as How, Set, Stop,...
            /// </summary>
            [Tools.Common.StringValue("Action")] ActionGroup,
            /// <summary>
            /// Functions that are I/O specific.
            /// </summary>
            [Tools.Common.StringValue("I/O")] IOGroup,
            /// <summary>
            /// Functions that set a parameter, or setup a monitor.
            /// </summary>
            [Tools.Common.StringValue("Set Parameters")] SetParameterGroup,
            /// <summary>
            /// Functions that are provided to control a sequence, such as "if" statements.
            /// </summary>
            [Tools.Common.StringValue("Control")] ControlGroup,
            PTP
        }

        /// <summary>
        /// Returns every registered key in sorted order. Enabled is not checked, so disabled
        /// functions are included.
        /// </summary>
        public List<String> GetFunctionNames()
        {
            List<String> functions = new List<string>();
            foreach (string name in _collection.Keys)
            {
                functions.Add(name);
            }
            functions.Sort();
            return functions;
        }

        /// <summary>
        /// Returns the function name and description (if any) for a selcted function group.
        /// </summary>
        /// <param name="group">The FunctionGroup to search.</param>
        /// <returns>SortedDictionary where the key is the function name and the value is the description.</returns>
        public SortedDictionary<String, String> GetAvailableFunctionDescriptions(FunctionGroups group)
        {
            SortedDictionary<String, String> functions = new SortedDictionary<String, String>();
            // A group with nothing registered yields an empty dictionary, not null.
            if (_groups.ContainsKey(group))
            {
                foreach (string function in _groups[group])
                {
                    // Disabled functions are left out even though their keys stay in the group
                    // list.
                    if (_collection.ContainsKey(function) && _collection[function].Enabled)
                    {
                        functions.Add(function, _collection[function].Description);
                    }
                }
            }
            return functions;
        }


        /// <summary>
        /// All enabled functions across every group, keyed and sorted by function key.
        /// </summary>
        public SortedDictionary<String, String> GetAvailableFunctionDescriptions()
        {
            SortedDictionary<String, String> functions = new SortedDictionary<String, String>();
            foreach (KeyValuePair<String, FunctionActor> fname in _collection)
            {
                if (fname.Value.Enabled)
                {
                    string description = fname.Value.Description;
                    string name = fname.Key;
                    functions.Add(name, description);
                }
            }
            return functions;
        }


        /// <summary>
        /// A fixed description wins. Otherwise IOGroup, for example, yields "Group of I/O
        /// functions".
        /// </summary>
        public string GetGroupDescription(FunctionGroups group)
        {
            if (_descriptions.ContainsKey(group))
                return _descriptions[group];
            return string.Format("Group of {0} functions", Tools.Common.EnumAttribute.GetStringValue(group));
        }

        /// <summary>
        /// Returns the available function groups.
        /// There may be some groups available, but where a function has been disabled all functions in that
        /// group will be disabled and not returned.
        /// </summary>
        /// <returns></returns>
        public List<FunctionGroups> GetAvailableFunctionGroups()
        {
            List<FunctionGroups> groupList = new List<FunctionGroups>();
            // Lists every group that has had at least one function registered. The Enabled flag is
            // not consulted, and the order is the dictionary's enumeration order.
            foreach (var group in _groups)
            {
                groupList.Add(group.Key);
            }
            return groupList;
        }

        /// <summary>
        /// An actor already stored under the same key is overwritten. The key is appended to the
        /// group's list unless already listed there, and any other group that listed it earlier keeps it.
        /// </summary>
        public void SetFunctionActor(FunctionGroups group, string function, string functionName, FunctionActor functionActor)
        {
            _collection[function] = functionActor;
            _functionNames[function] = functionName;
            if (!_groups.ContainsKey(group))
                _groups.Add(group, new List<String>());
            if (!_groups[group].Contains(function))
                _groups[group].Add(function);
        }

        public void SetFunctionActor(FunctionGroups group, string function, FunctionActor functionActor)
        {
            _collection[function] = functionActor;
            // With no separate display name, the function key doubles as the display name.
            _functionNames[function] = function;
            if (!_groups.ContainsKey(group))
                _groups.Add(group, new List<String>());
            if (!_groups[group].Contains(function))
                _groups[group].Add(function);
        }

        public void SetFunctionActor(string function, FunctionActor functionActor)
        {
            // Functions registered without a group land in Ungrouped.
            SetFunctionActor(FunctionGroups.Ungrouped, function, functionActor);
        }

        /// <summary>
        /// Appends a copy of the specified function actor to the specified index, where the index is the zero based postion in the
        /// list of available actors. The actor is only added if the actor with the requested name which does not exist.
        /// </summary>
        /// <param name="group">The group the functions belongs to.</param>
        /// <param name="function">The name of the function.</param>
        /// <param name="functionName">The name of the function function.</param>
        /// <param name="functionActor">The actor to append.</param>
        /// <returns>True if successful</returns>
        public bool AppendFunctionActor(FunctionGroups group, string function, string functionName, FunctionActor functionActor)
        {
            // Adds only when the key is unknown. An existing actor is left untouched and false is
            // returned.
            if (GetFunctionActor(function) == null)
            {
                SetFunctionActor(group, function, functionName, functionActor);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Appends a copy of the specified function actor to the specified index, where the index is the zero based postion in the
        /// list of available actors. The actor is only added if the actor with the requested name which does not exist.
        /// </summary>
        /// <param name="group">The group the functions belongs to.</param>
        /// <param name="function">The name of the function.</param>
        /// <param name="functionActor">The actor to append.</param>
        /// <returns>True if successful</returns>
        public bool AppendFunctionActor(FunctionGroups group, string function, FunctionActor functionActor)
        {
            // Same rule as the overload above, with the key used as the display name.
            if (GetFunctionActor(function) == null)
            {
                SetFunctionActor(group, function, functionActor);
                return true;
            }
            return false;
        }

        public string GetFunctionDisplayName(string function)
        {
            // Falls back to the key itself when no display name was registered.
            if (_functionNames.ContainsKey(function))
                return _functionNames[function];
            return function;
        }

        public FunctionActor GetFunctionActor(string function)
        {
            // An unknown key gives null rather than an exception.
            if (_collection.ContainsKey(function))
                return _collection[function];
            return null;
        }

        public FunctionParameters GetFunctionParameters(string function)
        {
            // Parameters come from the actor's CreateParameter. An unknown key gives null.
            if (_collection.ContainsKey(function))
                return _collection[function].CreateParameter();
            return null;
        }

        public List<FunctionParameterDefinition> GetFunctionParametersDefinitions(string functionName)
        {
            // An unknown name gives null, not an empty list.
            if (_collection.ContainsKey(functionName))
                return _collection[functionName].FunctionDefinitions;
            return null;
        }

        public bool VerifyParameters(string function, FunctionParameters parameters)
        {
            // An unknown function counts as failed verification.
            if (_collection.ContainsKey(function))
                return _collection[function].VerifyParameters(parameters);
            return false;
        }

        #region private members

        /// <summary>
        /// All string-keyed maps use the default comparer, so keys are case-sensitive.
        /// </summary>
        private Dictionary<String, FunctionActor> _collection;
        private Dictionary<string, string> _functionNames;
        private Dictionary<FunctionGroups, List<String>> _groups;
        private Dictionary<FunctionGroups, String> _descriptions;
        #endregion

    }
}
