/*
 * Models a benchtop brushless motor controller as a set of channel objects, held in a dictionary
 * keyed by channel number. Lookups and IsDeviceBusy read that dictionary, and disposal frees every
 * channel before the base device. Static members build the list of supported device prefixes and
 * use it to create instances or to unregister them from DeviceFactory.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public partial class BenchtopBrushlessMotor : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
{
	private Dictionary<short, BrushlessMotorChannel> _brushlessMotorChannel;

	/// <summary>
	/// Read once, when the type is initialised, by dereferencing a value exported by the native
	/// module.
	/// </summary>
	public static readonly unsafe int DevicePrefix = *NativeModule.DevicePrefixValue;

	public virtual IGenericDeviceCLI this[short index]
	{
		get
		{
			// A missing key gives null rather than an exception, here and in GetChannel alike.
			if (_brushlessMotorChannel.ContainsKey(index))
			{
				return _brushlessMotorChannel[index];
			}
			return null;
		}
	}

	public virtual short ChannelCount => 3;

	public override bool IsDeviceBusy
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// The device is busy if any channel is busy; with no channels, as after disposal, this
			// returns false.
			foreach (Thorlabs.MotionControl.GenericMotorCLI.GenericMotorCLI value in _brushlessMotorChannel.Values)
			{
				if (value.IsDeviceBusy)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override bool UsesActuators
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return true;
		}
	}

	public BrushlessMotorChannel GetChannel(short channel)
	{
		if (_brushlessMotorChannel.ContainsKey(channel))
		{
			return _brushlessMotorChannel[channel];
		}
		return null;
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The finally runs base disposal even when a channel's Dispose throws; the
			// non-disposing path leaves the managed channels alone.
			try
			{
				ReleaseNativeResources();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}

	private void ReleaseNativeResources()
	{
		foreach (BrushlessMotorChannel channel in _brushlessMotorChannel.Values)
		{
			channel.Dispose();
		}
		// Clearing the dictionary makes later lookups return null instead of returning disposed
		// channels.
		_brushlessMotorChannel.Clear();
	}

	public static List<int> SupportedDevices()
	{
		List<int> list = new List<int>();
		list.Add(DevicePrefix);
		list.Add(DevicePrefix103);
		return list;
	}

	public static List<int> UnregisterDevice()
	{
		// Unregisters each prefix from SupportedDevices in list order, then returns that same
		// list.
		List<int> list = SupportedDevices();
		List<int>.Enumerator enumerator = list.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				DeviceFactory.UnregisterDevice(enumerator.Current);
			}
			while (enumerator.MoveNext());
		}
		return list;
	}

	public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
	{
		return CreateBenchtopBrushlessMotor(serialNo);
	}

	public static IGenericCoreDeviceCLI CreateDevice(string serialNo)
	{
		return CreateBenchtopBrushlessMotor(serialNo);
	}

	public static BenchtopBrushlessMotor CreateBenchtopBrushlessMotor(string serialNo)
	{
		return new BenchtopBrushlessMotor(serialNo);
	}
}
