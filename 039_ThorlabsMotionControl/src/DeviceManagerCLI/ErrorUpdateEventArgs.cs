/*
 * Event argument types for device error notifications: a shared base holds the device ID and
 * message, one subclass adds an integer error code and another carries a DeviceException.
 */
using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
	public abstract class ErrorUpdateBaseEventArgs : EventArgs
	{
		private readonly string _message;
		private readonly string _deviceID;

		/// <summary>
		/// Protected, so only subclasses construct it; both values are fixed after construction.
		/// </summary>
		protected ErrorUpdateBaseEventArgs(string deviceID, string message)
		{
			_message = message;
			_deviceID = deviceID;
		}

		public string Message { get { return _message; } }
		public string DeviceID { get { return _deviceID; } }
	}

	public class ErrorUpdateEventArgs : ErrorUpdateBaseEventArgs
	{
		private readonly int _errorCode;

		public ErrorUpdateEventArgs(string deviceID, int errorCode, string message)
			: base(deviceID, message)
		{
			_errorCode = errorCode;
		}

		public int ErrorCode { get { return _errorCode; } }
	}

	public partial class ExceptionUpdateEventArgs : ErrorUpdateBaseEventArgs
	{
		private DeviceException _exception;

		public DeviceException Exception
		{
			get
			{
				return _exception;
			}
		}
	}
}
