/*
 * Keeps one process-wide map from device type ID to a creation delegate, so CreateDevice can build
 * a device for a serial number once its type is registered; every access locks the dictionary
 * itself.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
	public partial class DeviceFactory
	{
		public delegate IGenericCoreDeviceCLI CreateDeviceDelegate(int deviceTypeID, string serialNo);

		private static Dictionary<int, CreateDeviceDelegate> _registeredDevices = new Dictionary<int, CreateDeviceDelegate>();

		public static bool RegisterDevice(int typeID, CreateDeviceDelegate createDeviceFn)
		{
			lock (_registeredDevices)
			{
				// The first registration wins: a repeat ID returns false and keeps the existing
				// delegate.
				if (_registeredDevices.ContainsKey(typeID))
				{
					// can't re-register the same device type
					return false;
				}
				_registeredDevices[typeID] = createDeviceFn;
			}
			return true;
		}

		public static bool UnregisterDevice(int typeID)
		{
			lock (_registeredDevices)
			{
				if (!_registeredDevices.ContainsKey(typeID))
				{
					// device unregistered
					return false;
				}
				_registeredDevices.Remove(typeID);
			}
			return true;
		}

		public static IGenericCoreDeviceCLI CreateDevice(string serialNo, int typeId)
		{
			lock (_registeredDevices)
			{
				if (_registeredDevices.ContainsKey(typeId))
				{
					// The delegate runs while the lock is held; an unregistered type returns null.
					return _registeredDevices[typeId](typeId, serialNo);
				}
				return null;
			}
		}
	}
}
