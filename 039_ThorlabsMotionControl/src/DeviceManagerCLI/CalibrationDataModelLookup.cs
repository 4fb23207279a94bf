/*
 * Maps a stage description string to a part number, keeping one static table for metric and one
 * for imperial, both filled once in the static constructor. GetPartNumber picks the table from the
 * requested model type and returns the mapped part number, or an empty string when the name is not
 * found.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public class CalibrationDataModelLookup
    {
        public enum ModelType
        {
            Metric = 0,
            Imperial = 1,
        }

        /// <summary>
        /// Both tables hold the same ten description keys; only the part numbers differ between
        /// metric and imperial.
        /// </summary>
        private static Dictionary<String, string> _metricLookupTable;
        private static Dictionary<String, string> _imperialLookupTable;

        static CalibrationDataModelLookup()
        {
            _metricLookupTable = new Dictionary<string, string>();
            // Entries are added with the indexer, so a repeated key replaces the earlier value
            // instead of throwing. Keys match exactly and are case-sensitive under the default
            // string comparer.
            _metricLookupTable[ "HS LTS150 150mm Stage"] = "LTS150M";
            _metricLookupTable["HS LTS150C 150mm Stage"] = "LTS150CM";
            _metricLookupTable["HS LTS300 300mm Stage"] = "LTS300M";
            _metricLookupTable["HS LTS300C 300mm Stage"] = "LTS300CM";
            _metricLookupTable["HS NRT100 Enc Stage 100mm"] = "NRT100M";
            _metricLookupTable["HS NRT150 Enc Stage 150mm"] = "NRT150M";
            // Both LPXY1 axis descriptions map to the same part number, so the lookup cannot tell
            // the axes apart.
            _metricLookupTable["LPXY1 X Axis"] = "LPXY1M";
            _metricLookupTable["LPXY1 Y Axis"] = "LPXY1M";
            _metricLookupTable["MLJ150 Labjack"] = "MLJ150M";
            _metricLookupTable["MLJ250 Labjack"] = "MLJ250M";

            _imperialLookupTable = new Dictionary<string, string>();
            _imperialLookupTable["HS LTS150 150mm Stage"] = "LTS150";
            _imperialLookupTable["HS LTS150C 150mm Stage"] = "LTS150C";
            _imperialLookupTable["HS LTS300 300mm Stage"] = "LTS300";
            _imperialLookupTable["HS LTS300C 300mm Stage"] = "LTS300C";
            _imperialLookupTable["HS NRT100 Enc Stage 100mm"] = "NRT100";
            _imperialLookupTable["HS NRT150 Enc Stage 150mm"] = "NRT150";
            _imperialLookupTable["LPXY1 X Axis"] = "LPXY1";
            _imperialLookupTable["LPXY1 Y Axis"] = "LPXY1";
            _imperialLookupTable["MLJ150 Labjack"] = "MLJ150";
            _imperialLookupTable["MLJ250 Labjack"] = "MLJ250";
        }

        /// <summary>
        /// For example, "LPXY1 Y Axis" with Imperial returns "LPXY1". An unknown name, or a
        /// ModelType cast from an integer other than 0 or 1, falls through to an empty string. A
        /// null stageName makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string GetPartNumber(string stageName, ModelType modelType)
        {
            if (modelType == ModelType.Metric)
            {
                if (_metricLookupTable.ContainsKey(stageName))
                {
                    return _metricLookupTable[stageName];
                }
            }
            else if (modelType == ModelType.Imperial)
            {
                if (_imperialLookupTable.ContainsKey(stageName))
                {
                    return _imperialLookupTable[stageName];
                }
            }

            // Callers should test the result for an empty string, not for null.
            return String.Empty;
        }
    }
}
