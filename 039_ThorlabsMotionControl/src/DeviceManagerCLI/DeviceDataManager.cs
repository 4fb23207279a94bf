/*
 * Exposes one lazily created instance that forwards each call to
 * Thorlabs.MotionControl.PrivateInternal.DeviceDataManager: saving data, fetching or creating a
 * device's XML node, and deleting the file. SetSettingsFolder is static and calls the internal
 * class directly, so it needs no instance.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;
    using System.Xml;
    using Thorlabs.MotionControl.PrivateInternal;

    public class DeviceDataManager
    {
        private static DeviceDataManager _instance;
        private static PrivateInternal.DeviceDataManager _internal;

        private DeviceDataManager()
        {
            // The static field is set only here, so it is filled the first time Instance is read.
            DeviceDataManager._internal = Thorlabs.MotionControl.PrivateInternal.DeviceDataManager.Instance;
        }

        public static DeviceDataManager Instance
        {
            get
            {
                // The first read creates the instance and later reads return that same object.
                if (_instance == null)
                {
                    _instance = new DeviceDataManager();
                }
                return _instance;
            }
        }

        public static void SetSettingsFolder(string settingsFolder)
        {
            Thorlabs.MotionControl.PrivateInternal.DeviceDataManager.SetSettingsFolder(settingsFolder);
        }

        public void SaveData()
        {
            DeviceDataManager._internal.SaveData();
        }

        /// <summary>
        /// When create is true the internal manager is asked to add the node if it is missing;
        /// MarshalAs I1 marshals the flag as one byte.
        /// </summary>
        public XmlElement GetDeviceNode(string deviceID, [MarshalAs(UnmanagedType.I1)] bool create)
        {
            return DeviceDataManager._internal.GetDeviceNode(deviceID, create);
        }

        public bool DeleteFile()
        {
            return DeviceDataManager._internal.DeleteFile();
        }
    }
}
