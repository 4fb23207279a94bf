using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

/// <summary>
/// The controller board of a BBD30X: its settings (the aux I/O ports are held by the board, one
/// block a port) and the synchronised move of its channels.
/// </summary>
public partial class BenchtopBrushlessMotor
{
	/// <summary>
	/// Block id the board holds once settings have been written to it.
	/// </summary>
	private const int MotherboardSettingsBlock = 100;

	/// <summary>
	/// Block ids of the board's aux I/O ports: the port number is added to this.
	/// </summary>
	private const int AuxIOPortBlock = 101;

	[StructLayout(LayoutKind.Sequential)]
	private struct AuxIOPortBlockData
	{
		public short Mode;
		public ushort SWState;
	}

	private long _boardHandle;

	/// <summary>
	/// The board's handle: bay 0 of the controller.
	/// </summary>
	private unsafe long BoardHandle
	{
		get
		{
			if (_boardHandle == 0)
			{
				_boardHandle = *(long*)NativeMotor.Open(SerialNo, 0);
			}
			return _boardHandle;
		}
	}

	public DeviceConfiguration GetMotherboardConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
	{
		return new BBD30XMotherboardConfiguration(serialNo, (uint)DeviceTypeNo);
	}

	/// <summary>
	/// True once the board holds settings.
	/// </summary>
	public bool IsMotherboardSettingsKnown
	{
		get
		{
			int known = 0;
			return NativeMotor.GetBlock(BoardHandle, MotherboardSettingsBlock, ref known);
		}
	}

	/// <summary>
	/// Writes the aux I/O ports of the settings to the board.
	/// </summary>
	public void SetMotherboardSettings(DeviceSettings motherboardSettings, bool persist)
	{
		IBBD30XMotherboardSettings settings = (IBBD30XMotherboardSettings)motherboardSettings;
		foreach (AuxIOPortConfigurationSet port in settings.AuxPortConfigArray.GetData())
		{
			NativeMotor.SetBlock(BoardHandle, AuxIOPortBlock + port.PortNumber, new AuxIOPortBlockData { Mode = (short)port.PortMode, SWState = port.SWState });
		}
		NativeMotor.SetBlock(BoardHandle, MotherboardSettingsBlock, 1);
	}

	/// <summary>
	/// Reads the aux I/O ports the board holds into the settings.
	/// </summary>
	public void GetMotherboardSettings(DeviceSettings motherboardSettings)
	{
		IBBD30XMotherboardSettings settings = (IBBD30XMotherboardSettings)motherboardSettings;
		AuxIOPortConfigurationSettingsArray array = settings.AuxPortConfigArray;
		IList<AuxIOPortConfigurationSet> ports = array.GetData();
		foreach (AuxIOPortConfigurationSet port in ports)
		{
			AuxIOPortBlockData data = new AuxIOPortBlockData();
			if (NativeMotor.GetBlock(BoardHandle, AuxIOPortBlock + port.PortNumber, ref data))
			{
				port.PortMode = (AuxPortModeTypes)data.Mode;
				port.SWState = data.SWState;
			}
		}
		array.SetData(ports);
	}

	/// <summary>
	/// Gives the channel's function actors the channel's settings.
	/// </summary>
	public void UpdateFunctionActorsWithChannelSettings(BrushlessTunedMotorSettings settings, int channel)
	{
		GetChannel((short)channel)?.UpdateActors(settings, null);
	}

	public IMultiChannelMove GetSyncController()
	{
		return new SyncController(this);
	}

	/// <summary>
	/// Moves several channels of the controller together.
	/// </summary>
	private class SyncController : IMultiChannelMove
	{
		private readonly BenchtopBrushlessMotor _motor;

		public SyncController(BenchtopBrushlessMotor motor)
		{
			_motor = motor;
		}

		public ulong MoveTo_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, Action<ulong> callback)
		{
			ulong id = 0;
			foreach (MultiChannelMoveTarget target in channelTargets)
			{
				id = _motor.GetChannel((short)target.ChannelNumber).MoveTo_DeviceUnit(target.TargetPosition, callback);
			}
			return id;
		}

		public void MoveTo_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, int waitTimeout)
		{
			foreach (MultiChannelMoveTarget target in channelTargets)
			{
				_motor.GetChannel((short)target.ChannelNumber).MoveTo_DeviceUnit(target.TargetPosition, waitTimeout);
			}
		}

		public ulong MoveToAt_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, decimal acceleration, decimal maxVelocity, Action<ulong> callback)
		{
			SetVelocity(channelTargets, acceleration, maxVelocity);
			return MoveTo_DeviceUnits(channelTargets, callback);
		}

		public void MoveToAt_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, decimal acceleration, decimal maxVelocity, int waitTimeout)
		{
			SetVelocity(channelTargets, acceleration, maxVelocity);
			MoveTo_DeviceUnits(channelTargets, waitTimeout);
		}

		private void SetVelocity(IEnumerable<MultiChannelMoveTarget> channelTargets, decimal acceleration, decimal maxVelocity)
		{
			foreach (MultiChannelMoveTarget target in channelTargets)
			{
				_motor.GetChannel((short)target.ChannelNumber).SetVelocityParams(maxVelocity, acceleration);
			}
		}

		public void Stop(uint channelsMask)
		{
			ForEachChannel(channelsMask, channel => channel.Stop(0));
		}

		public void StopImmediate(uint channelsMask)
		{
			ForEachChannel(channelsMask, channel => channel.StopImmediate());
		}

		/// <summary>
		/// Bit n-1 of the mask selects channel n.
		/// </summary>
		private void ForEachChannel(uint channelsMask, Action<BrushlessMotorChannel> action)
		{
			for (short channel = 1; channel <= _motor.ChannelCount; channel++)
			{
				BrushlessMotorChannel motorChannel = _motor.GetChannel(channel);
				if ((channelsMask & (1u << (channel - 1))) != 0 && motorChannel != null)
				{
					action(motorChannel);
				}
			}
		}
	}
}
