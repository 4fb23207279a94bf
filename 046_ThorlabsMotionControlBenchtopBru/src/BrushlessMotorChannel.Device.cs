using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public partial class BrushlessMotorChannel
{
	/// <summary>
	/// Opens this channel's motor on a connected controller.
	/// </summary>
	public override unsafe void Connect(string serialNo)
	{
		ReleaseStateMachine();
		ConnectDevice(serialNo);
		_pStateMachine = new NativeStateMachinePtr((NativeObjectHandle*)NativeMotor.Open(serialNo, _channel));
		InitializeCoreStateMachine(NativeMotor.Open(serialNo, _channel));
		BuildFunctionActorCollection();
	}

	public override GenericMotorCLI.Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
	{
		return new BenchtopBrushlessMotorConfiguration(serialNo);
	}

	/// <summary>
	/// The channel's settings are brushless motor settings.
	/// </summary>
	protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
	{
		return configuration.GetCurrentDeviceSettings<GenericMotorCLI.AdvancedMotor.BrushlessMotorSettings>();
	}

	/// <summary>
	/// A channel reports its controller's information with its channel number.
	/// </summary>
	public override unsafe DeviceInfo GetDeviceInfo()
	{
		VerifyDevice(1);
		return new ChannelDeviceInfo(global::NativeModule.GetHardwareInfo(*(long*)_pCoreDevice.Ptr()), _channel);
	}

	public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

	public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel;

	private static bool StateMachine_IsConnected(long handle)
	{
		return NativeMotor.IsConnected(handle);
	}

	private void ReleaseStateMachine()
	{
		_pStateMachine?.Dispose();
		_pStateMachine = null;
	}
}

/// <summary>
/// The configuration of a benchtop brushless motor channel.
/// </summary>
public class BenchtopBrushlessMotorConfiguration : GenericMotorCLI.Settings.MotorConfiguration
{
	public BenchtopBrushlessMotorConfiguration(string serialNo)
		: base(serialNo)
	{
		PrivateInternal.Motor.BrushlessMotorSettingsCollection.RegisterDeviceSettingsFactory((uint)BenchtopBrushlessMotor.DevicePrefix73);
		PrivateInternal.Motor.BrushlessTunedMotorSettingsCollection.RegisterDeviceSettingsFactory((uint)BenchtopBrushlessMotor.DevicePrefix103);
		// A channel's configuration (named serial-channel) is made when there is none yet.
		if (Internal == null)
		{
			var manager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
			manager.CreateDeviceConfiguration((uint)DeviceFactory.GetTypeIDFromSerialNo(serialNo), serialNo, true);
			Internal = manager.GetDeviceConfiguration(serialNo);
		}
	}
}
