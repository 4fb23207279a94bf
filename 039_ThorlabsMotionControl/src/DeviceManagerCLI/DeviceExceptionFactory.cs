using System;
using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceSupport;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
	public partial class DeviceExceptionFactory
	{
		private static Dictionary<string, GetDeviceExceptionDelegate> _delegateLookup;

		public static void RaiseDeviceException(IntPtr exception)
		{
			unsafe
			{
				// make an exception from the C library values that we can pass back up...
				CDeviceException* cDeviceException = (CDeviceException*)exception.ToPointer();
				// The factory's own mapping is tried first. A null result falls back to the
				// generic builder, so this method never returns normally.
				DeviceException deviceException = DeviceExceptionFactory.GetDeviceException(cDeviceException);
				if (null != deviceException) throw deviceException;
				throw DeviceException.GetDeviceException(cDeviceException);
			}
		}
	}
}
