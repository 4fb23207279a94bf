/*
 * Finds every public property and method on the wrapped device's runtime type that carries a
 * TestClientFunctions attribute, wraps each in an Element, and sorts those elements into named
 * groups. InitializeTests must run before TestClientItems or TestClientGroups are read. Before
 * that call, or after it fails, either property can be null. Items are keyed by the member's
 * signature text, so overloads of one method stay separate. An element can sit in several groups
 * and still stays in the flat item dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;

using Thorlabs.MotionControl.TestClient;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions
{
    public class DeviceFunctions
    {
        private readonly IGenericDeviceCLI _genericDevice;

        public DeviceFunctions(IGenericDeviceCLI genericDevice)
        {
            _genericDevice = genericDevice;
        }

        public IGenericDeviceCLI Device => _genericDevice;

        public bool InitializeTests()
        {
            try
            {
                // Both results are cleared first, so returning early with no device leaves both of
                // them null.
                TestClientItems = null;
                TestClientGroups = null;

                if (_genericDevice == null)
                {
                    // A missing device is logged under event group 100 and reported as false, and
                    // nothing is built.
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(100), "Test Initialization Error", "Device not available");
                    return false;
                }

                // Get type
                var type = _genericDevice.GetType();

                // Extract properties with the custom attribute applied
                var attributedProperties = type.GetProperties().Where(i => i.GetCustomAttributes<TestClientFunctions>().Any()).ToList();

                // The key is the member's signature text, for example "Int32 Position" for a
                // property. When a member carries several matching attributes, only the first one
                // is used.
                TestClientItems = attributedProperties.ToDictionary(i => i.ToString(), i => new Element(i.Name, i, i.GetCustomAttributes<TestClientFunctions>().First()));

                // Extract methods with the custom attribute applied
                var attributedMethods = type.GetMethods().Where(i => i.GetCustomAttributes<TestClientFunctions>().Any()).ToList();

                // Method keys include parameter types, for example "Void MoveTo(Int32)". This
                // keeps overloads with the same name as separate entries, and ToDictionary throws
                // if two keys still collide.
                var methodItems = attributedMethods.ToDictionary(i => i.ToString(), i => new Element(i.Name, i, i.GetCustomAttributes<TestClientFunctions>().First()));
                
                // Populate dictionary with methods
                TestClientItems = TestClientItems.MergeLeft(methodItems);

                // Grouping has to run after the merge, so that methods and properties are both
                // assigned to groups.
                BuildParameterGroups();
            }
            catch (Exception e)
            {
                // Any reflection or duplicate-key exception is logged under event group 999 and
                // reported as false. Items built up to that point may stay set while the groups
                // stay null.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(999), "Test Initialization Error", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Build test groups
        /// </summary>
        private void BuildParameterGroups()
        {
            var groups = new Dictionary<string, ElementGroup>();

            foreach (var method in TestClientItems)
            {
                // Elements with no group names stay ungrouped, with Grouped left false, and appear
                // only in TestClientItems.
                if(method.Value.GroupNames == null)
                    continue;

                foreach (var groupName in method.Value.GroupNames)
                {
                    // Empty names are skipped, so a list such as ["", "Motion"] places the element
                    // only in "Motion".
                    if (string.IsNullOrEmpty(groupName))
                        continue;

                    if (!groups.ContainsKey(groupName))
                    {
                        // A group is created the first time any element names it. Later elements
                        // with the same name join that same instance.
                        groups.Add(groupName, new ElementGroup(groupName));
                    }

                    groups[groupName].AddElement(method.Value);
                    // The flag is set once for each group joined, so it ends up true if the
                    // element landed in at least one group.
                    method.Value.Grouped = true;
                }
            }

            TestClientGroups = groups;
        }

        public Dictionary<string, Element> TestClientItems { get; private set; }

        public Dictionary<string, ElementGroup> TestClientGroups { get; private set; }
    }
}
