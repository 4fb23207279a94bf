/*
 * Static helpers that query DeviceSettingsManager.Instance for the settings details of a device
 * ID. The three list queries each fetch the full collection and then narrow it through chained
 * lazy LINQ filters: a custom/default flag filter, then a stage-ID or based-on filter, then a
 * hardware-revision filter. They materialise the result at the end, sorted by actuator name by
 * default. The flag enum drives the first filter, and a private parser turns comma-separated stage
 * IDs into integers for the stage filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.Models
{
    public static class DeviceSettingsManagerExt
    {
        /// <summary>
        /// Tested with HasFlag against each entry's Default value. Custom keeps entries whose
        /// Default is false, Default keeps those whose Default is true, and All keeps both. Ignore
        /// (0) passed as a non-null filter matches neither flag, so it keeps nothing, while a null
        /// filter skips the step.
        /// </summary>
        [Flags]
        public enum CustomFilterOptions
        {
            Ignore = 0,
            Custom = 1,
            Default = 2,
            All = Custom | Default,
            // Entries of either kind; the hardware version filter decides what is compatible.
            CompatibleOnly = All
        }

        /// <summary>
        /// Maps each actuator name to its settings name and returns the match, or null when the
        /// actuator name is absent. ToDictionary throws if two entries share an actuator name.
        /// </summary>
        public static string SettingsIDFromDeviceID(uint deviceID, string actuatorName)
        {
            var collection = DeviceSettingsManager.Instance.DeviceSettingsDetailsCollection(deviceID).ToDictionary(item => item.ActuatorName, item => item.SettingsName);
            if (collection.ContainsKey(actuatorName))
                return collection[actuatorName];
            else
                return null;
        }

        /// <summary>
        /// Keeps only non-empty pieces made entirely of numeric characters. For example, "3, 5,x,7"
        /// yields [3, 7], because " 5" contains a space and "x" is not numeric.
        /// </summary>
        private static List<int> IDsFromString(string stringIDs)
        {
            return stringIDs.Split(',').Where(s => !string.IsNullOrEmpty(s) && s.All(char.IsNumber)).Select(int.Parse).ToList();
        }

        /// <summary>
        /// Applies the filters in order: the flag filter, then the stage filter, then the revision
        /// filter. The stage filter runs only when stageID is above 1, so 0 and 1 leave every entry
        /// in. With stageID 5, an entry whose StageIDs is "2,5" passes.
        /// </summary>
        public static List<DeviceSettingsDetails> DeviceSettingsDetailsCollection(uint deviceID, CustomFilterOptions? filter, int stageID, int? hwVersion = null, bool sorted = true)
        {
            IEnumerable<DeviceSettingsDetails> deviceSettingsDetailsCollection = DeviceSettingsManager.Instance.DeviceSettingsDetailsCollection(deviceID);
            if (filter != null)
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Custom) && !actuatorState.Default || ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Default) && actuatorState.Default);
            if (stageID > 1)
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => IDsFromString(actuatorState.StageIDs).Contains(stageID));
            if (hwVersion != null)
            {
                var hwString = hwVersion.ToString();
                // An entry matches when HardwareRevisions is the literal "Any" or contains the
                // version's digits as a substring. For example, hwVersion 2 matches "1,2".
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => actuatorState.HardwareRevisions == "Any" || actuatorState.HardwareRevisions.Contains(hwString));
            }

            // OrderBy is stable, so entries with equal actuator names keep the order the manager
            // returned.
            return !sorted
                ? deviceSettingsDetailsCollection.ToList()
                : deviceSettingsDetailsCollection.OrderBy(item => item.ActuatorName).ToList();
        }

        /// <summary>
        /// Same pipeline as the stage-ID overload, except the middle step keeps entries whose
        /// actuator name, BasedOn or settings name equals basedOn. A null or empty basedOn skips
        /// that step.
        /// </summary>
        public static List<DeviceSettingsDetails> DeviceSettingsDetailsCollection(uint deviceID, CustomFilterOptions? filter, string basedOn = null, int? hwVersion = null, bool sorted = true)
        {
            IEnumerable<DeviceSettingsDetails> deviceSettingsDetailsCollection = DeviceSettingsManager.Instance.DeviceSettingsDetailsCollection(deviceID);
            if (filter != null)
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Custom) && !actuatorState.Default || ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Default) && actuatorState.Default);
            if (!string.IsNullOrEmpty(basedOn))
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => actuatorState.ActuatorName == basedOn || actuatorState.BasedOn == basedOn || actuatorState.SettingsName == basedOn);
            if (hwVersion != null)
            {
                var hwString = hwVersion.ToString();
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => actuatorState.HardwareRevisions == "Any" || actuatorState.HardwareRevisions.Contains(hwString));
            }
            return !sorted
                ? deviceSettingsDetailsCollection.ToList()
                : deviceSettingsDetailsCollection.OrderBy(item => item.ActuatorName).ToList();
        }

        /// <summary>
        /// Returns actuator names instead of details. Here basedOn matches only ActuatorName or
        /// BasedOn, not SettingsName, and sorting is applied to the projected names with default
        /// string ordering.
        /// </summary>
        public static List<string> DeviceSettingsNamesCollection(uint deviceID, CustomFilterOptions? filter, string basedOn, int? hwVersion = null, bool sorted = true)
        {
            IEnumerable<DeviceSettingsDetails> deviceSettingsDetailsCollection = DeviceSettingsManager.Instance.DeviceSettingsDetailsCollection(deviceID);
            if (filter != null)
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Custom) && !actuatorState.Default || ((CustomFilterOptions)filter).HasFlag(CustomFilterOptions.Default) && actuatorState.Default);
            if (!string.IsNullOrEmpty(basedOn))
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => actuatorState.ActuatorName == basedOn || actuatorState.BasedOn == basedOn);
            if (hwVersion != null)
            {
                var hwString = hwVersion.ToString();
                deviceSettingsDetailsCollection = deviceSettingsDetailsCollection.Where(actuatorState => actuatorState.HardwareRevisions == "Any" || actuatorState.HardwareRevisions.Contains(hwString));
            }
            return !sorted
                ? deviceSettingsDetailsCollection.Select(actuatorState => actuatorState.ActuatorName).ToList()
                : deviceSettingsDetailsCollection.Select(actuatorState => actuatorState.ActuatorName).OrderBy(item => item).ToList();
        }
    }
}
