/*
 * Connection side of the benchtop brushless controller: the two type prefixes read from the native
 * module, registration with the device factory, and the connect sequence. Connect opens the
 * controller first, then walks channel numbers 1 to ChannelCount and keeps one channel object per
 * valid bay in _brushlessMotorChannel. The channel class depends on the controller's type number.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public partial class BenchtopBrushlessMotor
{
	/// <summary>
	/// Both prefixes are read once, when the type is initialised, by dereferencing the native
	/// module's value pointers.
	/// </summary>
	public static readonly unsafe int DevicePrefix73 = *NativeModule.DevicePrefixValue;

	public static readonly unsafe int DevicePrefix103 = *NativeModule.DevicePrefix103Value;

	protected BenchtopBrushlessMotor(string serialNo)
	{
		SerialNo = serialNo;
		// Keyed by channel number. Connect fills it and never removes entries.
		_brushlessMotorChannel = new Dictionary<short, BrushlessMotorChannel>();
	}

	/// <summary>
	/// Registers every supported prefix with the device factory.
	/// </summary>
	public static List<int> RegisterDevice()
	{
		List<int> list = SupportedDevices();
		foreach (int devicePrefix in list)
		{
			// CreateDevice is the callback the factory uses for every prefix in the list.
			DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
		}
		return list;
	}

	/// <summary>
	/// Connects the controller and each channel its bays hold.
	/// </summary>
	public override void Connect(string serialNo)
	{
		ConnectDevice(serialNo);
		// Channel numbers start at 1. Because of the ContainsKey check, a second Connect keeps
		// existing channel objects and only adds channels for bays that became valid.
		for (short channel = 1; channel <= ChannelCount; channel++)
		{
			if (IsBayValid(channel) && !_brushlessMotorChannel.ContainsKey(channel))
			{
				// A controller whose type number equals DevicePrefix103 gets
				// Brushless30XMotorChannel. Every other type gets the base channel. The channel
				// number serves as both bay and channel.
				BrushlessMotorChannel brushlessMotorChannel = DeviceTypeNo == DevicePrefix103 ? new Brushless30XMotorChannel(channel, channel) : new BrushlessMotorChannel(channel, channel);
				brushlessMotorChannel.Connect(serialNo);
				_brushlessMotorChannel.Add(channel, brushlessMotorChannel);
			}
		}
	}

	/// <summary>
	/// Fixed value; no device is queried.
	/// </summary>
	public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

	public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.MultiDevice;
}
