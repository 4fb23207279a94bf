/*
 * Wraps one brushless motor channel, identified by bay and channel number, over a native state
 * machine handle. IsConnected queries the native state machine only while the handle is valid.
 * Disposal releases the state machine before the base motor. A table of function actors maps
 * command names to generic motor actors bound to this channel.
 */
using System.Runtime.ExceptionServices;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public partial class BrushlessMotorChannel : Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.GenericAdvancedMotorCLI
{
	/// <summary>
	/// Gives the state machine handle the validity check and release logic of NativeObjectBase.
	/// </summary>
	private class NativeStateMachinePtr : NativeObjectBase
	{
		public unsafe NativeStateMachinePtr(NativeObjectHandle* ptr)
			: base(ptr)
		{
		}
	}

	private NativeStateMachinePtr _pStateMachine;

	private short _bay;

	private short _channel;

	public override bool IsConnected
	{
		get
		{
			bool result;
			unsafe
			{
				// An invalid handle yields false with no native call; otherwise the first eight
				// bytes at the handle are read as a long and passed to StateMachine_IsConnected.
				result = ((!_pStateMachine.IsValid()) ? false : StateMachine_IsConnected(*(long*)_pStateMachine.Ptr()));
			}
			return result;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				// The return still runs the finally, so base.Dispose(true) runs once; the
				// base.Dispose(false) after the block is reached only when disposing is false.
				ReleaseStateMachine();
				return;
			}
			finally
			{
				base.Dispose(true);
			}
		}
		base.Dispose(false);
	}

	public BrushlessMotorChannel(short bay, short channel)
	{
		// The flag stays false only if the try body does not finish, and then the base object is
		// disposed before the exception leaves the constructor.
		bool flag = false;
		try
		{
			_bay = bay;
			_channel = channel;
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				base.Dispose(true);
			}
		}
	}

	private void BuildFunctionActorCollection()
	{
		// A new collection replaces any earlier one; each key names a command, and the names
		// ending in At map to the Ext variants of the move and jog actors.
		_functionActorCollection = new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActorCollection();
		_functionActorCollection.SetFunctionActor("Home", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.HomeActor(this));
		_functionActorCollection.SetFunctionActor("MoveTo", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveToActor(this));
		_functionActorCollection.SetFunctionActor("MoveToAt", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveToExtActor(this));
		_functionActorCollection.SetFunctionActor("MoveContinuous", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveContinuousActor(this));
		_functionActorCollection.SetFunctionActor("MoveContinuousAt", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveContinuousExtActor(this));
		_functionActorCollection.SetFunctionActor("MoveRelative", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveRelativeActor(this));
		_functionActorCollection.SetFunctionActor("MoveRelativeAt", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.MoveRelativeExtActor(this));
		_functionActorCollection.SetFunctionActor("Jog", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.JogActor(this));
		_functionActorCollection.SetFunctionActor("JogAt", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.JogExtActor(this));
		_functionActorCollection.SetFunctionActor("SetVelocityParams", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.SetVelocityParamsActor(this));
		_functionActorCollection.SetFunctionActor("SetJogParams", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.SetJogParamsActor(this));
		_functionActorCollection.SetFunctionActor("Stop", new Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.StopMoveActor(this));
		_functionActorCollection.SetFunctionActor("Wait", new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.WaitActor(this));
		_functionActorCollection.SetFunctionActor("NameTag", new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.NameTagActor(this));
		_functionActorCollection.SetFunctionActor("Repeat", new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.RepeatActor(this));
	}
}
