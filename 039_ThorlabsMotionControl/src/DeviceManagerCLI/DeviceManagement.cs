using System;
using System.Collections.Generic;
using System.Linq;
using std;
using Thorlabs.MotionControl.DeviceSupport;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public partial class DeviceManagerCLI
    {
        private static List<string> _checkedDevices = new List<string>();

        /// <summary>
        /// Scans for the devices present, which GetDeviceList then reports, and gives each device
        /// found a configuration if it has none yet.
        /// </summary>
        public static void BuildDeviceList()
        {
            NativeModule.BuildDeviceList();
            var configurations = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            foreach (string serialNo in GetDeviceList())
            {
                if (configurations.GetDeviceConfiguration(serialNo) == null)
                {
                    using (StaticDeviceInfo info = DeviceFactory.GetDeviceInfo(serialNo))
                    {
                        configurations.CreateDeviceConfiguration((uint)info.GetTypeID(), serialNo, info.IsMotor());
                    }
                }
            }
        }

        /// <summary>The serial numbers found by the last BuildDeviceList.</summary>
        public static List<string> GetDeviceList()
        {
            return NativeModule.DeviceList();
        }

        /// <summary>The serial numbers found by the last BuildDeviceList whose device type is listed.</summary>
        public static List<string> GetDeviceList(List<int> typeIDs)
        {
            return GetDeviceList().Where(serialNo => typeIDs.Contains(DeviceFactory.GetTypeIDFromSerialNo(serialNo))).ToList();
        }

        /// <summary>
        /// Scans again and gives each serial number that appeared (true) or went (false) since the
        /// previous check.
        /// </summary>
        public static Dictionary<string, bool> CheckForConnectionChanges()
        {
            BuildDeviceList();
            List<string> devices = GetDeviceList();
            lock (_checkedDevices)
            {
                var changes = devices.Except(_checkedDevices).ToDictionary(serialNo => serialNo, serialNo => true);
                foreach (string serialNo in _checkedDevices.Except(devices))
                {
                    changes.Add(serialNo, false);
                }
                _checkedDevices = devices;
                return changes;
            }
        }
    }

    public partial class DeviceFactory
    {
        /// <summary>The device type is the serial number's digits before its last six.</summary>
        public static int GetTypeIDFromSerialNo(string serialNo)
        {
            return NativeModule.TypeIdOf(serialNo);
        }

        /// <summary>Creates the device of the type the serial number gives; null for an unregistered type.</summary>
        public static IGenericCoreDeviceCLI CreateDevice(string serialNo)
        {
            return CreateDevice(serialNo, GetTypeIDFromSerialNo(serialNo));
        }

        public static unsafe StaticDeviceInfo GetDeviceInfo(string serialNo)
        {
            return new StaticDeviceInfo((NativeHandleData*)NativeModule.OpenDeviceInfo(serialNo));
        }
    }

    public partial class SimulationManager
    {
        public void InitializeSimulations()
        {
            NativeModule.InitializeSimulations();
        }

        public void UninitializeSimulations()
        {
            NativeModule.UninitializeSimulations();
        }
    }

    /// <summary>What a device's static information offers before it is connected.</summary>
    public interface IStaticDeviceInfo
    {
        string GetStdDeviceName();
        short GetWakeupTime();
        ulong GetPID();
        ulong GetTypeID();
        bool IsMotor();
        bool IsRack();
        int MaxChannels();
        ushort OccupiedChannelFlags();
    }

    public partial class StaticDeviceInfo
    {
        internal unsafe StaticDeviceInfo(NativeHandleData* pInfo)
        {
            _pInfo = new NativePtr(pInfo);
        }

        public static string GetStandardDefaultName(int deviceType)
        {
            return NativeModule.StandardName(deviceType);
        }
    }

    public partial class DeviceException
    {
        /// <summary>The generic exception for a native exception record.</summary>
        public static unsafe DeviceException GetDeviceException(CDeviceException* exception)
        {
            return new DeviceException(new string(exception->DeviceID), new string(exception->FunctionName), new string(exception->Message));
        }
    }

    public partial class DeviceExceptionFactory
    {
        /// <summary>The specific exception registered for the record's message; null when there is none.</summary>
        public static unsafe DeviceException GetDeviceException(CDeviceException* exception)
        {
            GetDeviceExceptionDelegate create;
            return _delegateLookup != null && _delegateLookup.TryGetValue(new string(exception->Message), out create) ? create(exception) : null;
        }
    }

    public partial class ExceptionUpdateEventArgs
    {
        public ExceptionUpdateEventArgs(string deviceID, DeviceException exception)
            : base(deviceID, exception.Message)
        {
            _exception = exception;
        }
    }
}
