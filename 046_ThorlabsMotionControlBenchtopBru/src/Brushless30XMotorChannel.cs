using System;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

/// <summary>
/// A motor channel of a BBD30X controller: its position loop sets are chosen by index, and it has a
/// position trigger.
/// </summary>
public class Brushless30XMotorChannel : BrushlessMotorChannel
{
	private TriggerState _positionTriggerState = TriggerState.NotUsed;

	public event EventHandler<TriggerStateEventArgs> TriggerStateUpdate;

	public Brushless30XMotorChannel(short bay, short channel)
		: base(bay, channel)
	{
	}

	/// <summary>
	/// The channel's settings are brushless tuned motor settings.
	/// </summary>
	protected override GenericMotorCLI.Settings.MotorDeviceSettings GetCurrentMotorSettings(GenericMotorCLI.Settings.MotorConfiguration configuration)
	{
		return configuration.GetCurrentDeviceSettings<GenericMotorCLI.AdvancedMotor.BrushlessTunedMotorSettings>();
	}

	public PositionLoopParameters GetPosLoopParams(byte index)
	{
		return GetPosLoopParamsAt(index);
	}

	public TriggerState GetPositionTriggerState()
	{
		VerifyCoreStateMachine(1);
		return _positionTriggerState;
	}

	/// <summary>
	/// Sets the trigger state and reports it.
	/// </summary>
	public void SetPositionTriggerState(TriggerState triggerState)
	{
		VerifyCoreStateMachine(1);
		_positionTriggerState = triggerState;
		TriggerStateUpdate?.Invoke(this, new TriggerStateEventArgs(triggerState));
	}
}
