/*
 * Keeps one device's ID together with its presets, and copies the presets to and from a "Presets"
 * child element under that device's node in DeviceDataManager. Initialize must run before Load or
 * Save, because it sets the ID both use to find the node and prepares the preset entries. Load
 * asks for the node with false and Save with true.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PolarizerUI.Model
{
    public class PolarizerData
    {
        public string DeviceID { get; private set; }

        public PolarizerPresets Presets { get; } = new PolarizerPresets();

        public void Initialize(int presetCount, string deviceID)
        {
            DeviceID = deviceID;
            Presets.Initialize(presetCount);
        }

        public void Load()
        {
            var deviceNode = DeviceDataManager.Instance.GetDeviceNode(DeviceID, false);
            if (deviceNode != null)
            {
                var presets = XmlUtilities.GetChildElement(deviceNode, "Presets", false);
                if (deviceNode != null)
                {
                    Presets.Load(presets);
                }
            }
        }

        public void Save()
        {
            var deviceNode = DeviceDataManager.Instance.GetDeviceNode(DeviceID, true);
            
            if (deviceNode != null)
            {
                var presets = XmlUtilities.GetChildElement(deviceNode, "Presets", true);
                if (deviceNode != null)
                {
                    Presets.Save(presets);
                }
            }
        }
    }
}
