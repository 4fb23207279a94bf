using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
using Thorlabs.MotionControl.PrivateInternal.MotherBoard;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

/// <summary>
/// The settings of a BBD30X controller board: LCD, I/O ports and auxiliary I/O ports.
/// </summary>
public interface IBBD30XMotherboardSettings : IAuxIOPortConfigurationSettingsArray, IIOPortConfigurationSettingsArray, ILCDDisplaySettings
{
}

/// <summary>
/// The BBD30X board settings over the board's settings collection; each section property wraps the
/// collection's own section, so changes apply directly.
/// </summary>
public class BBD30XMotherboardSettings : DeviceSettings, IBBD30XMotherboardSettings
{
	protected BBD30XMotherboardSettings()
	{
	}

	private BBD30XMotherboardSettingsCollection InternalRef => _internal as BBD30XMotherboardSettingsCollection;

	public static BBD30XMotherboardSettings GetSettings(DeviceConfiguration deviceConfiguration)
	{
		return deviceConfiguration.GetCurrentDeviceSettings<BBD30XMotherboardSettings>();
	}

	public static BBD30XMotherboardSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
	{
		return DeviceSettingsManager.Instance.GetDeviceSettings<BBD30XMotherboardSettings>(deviceName, serialNo, deviceTypeID);
	}

	public AuxIOPortConfigurationSettingsArray AuxPortConfigArray => new AuxIOPortConfigurationSettingsArray(InternalRef.AuxPortConfigArray());

	public IOPortConfigurationSettingsArray PortConfigArray => new IOPortConfigurationSettingsArray(InternalRef.PortConfigArray());

	public LCDSettings LCD => new LCDSettings(InternalRef.LCDSettings());
}

/// <summary>
/// Factory that hands out board settings through the static GetSettings overloads.
/// </summary>
public class BBD30XMotherboardSettingsFactory : DeviceSettingsFactory
{
	public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
	{
		return BBD30XMotherboardSettings.GetSettings(deviceConfiguration);
	}

	public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
	{
		return BBD30XMotherboardSettings.GetSettings(deviceName, serialNo, deviceTypeID);
	}
}

/// <summary>
/// The configuration of a BBD30X controller board, kept under the controller's serial number; its
/// current settings are the board's settings collection, one per controller.
/// </summary>
public class BBD30XMotherboardConfiguration : DeviceConfiguration
{
	private class BoardConfiguration : PrivateInternal.Settings.DeviceConfiguration
	{
		public BoardConfiguration(uint deviceTypeID, string serialNo)
			: base(deviceTypeID)
		{
			LoadConfiguration(serialNo, PrivateInternal.Settings.GeneralSettings.Instance);
		}

		public override PrivateInternal.Settings.DeviceSettings GetCurrentDeviceSettings()
		{
			if (CurrentSettings == null)
			{
				CurrentSettings = BBD30XMotherboardSettingsCollection.ConstructDeviceSettings(new PrivateInternal.Settings.DeviceSettingsDetails(DeviceSettingsName));
			}
			return CurrentSettings;
		}
	}

	private static readonly Dictionary<string, BoardConfiguration> _boards = new Dictionary<string, BoardConfiguration>();

	public BBD30XMotherboardConfiguration(string serialNo, uint deviceTypeID)
	{
		lock (_boards)
		{
			BoardConfiguration board;
			if (!_boards.TryGetValue(serialNo, out board))
			{
				board = new BoardConfiguration(deviceTypeID, serialNo);
				_boards.Add(serialNo, board);
			}
			Internal = board;
		}
	}
}
