using System.Collections.Generic;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public partial class BrushlessMotorChannel
{
	/// <summary>
	/// The position loop sets the channel holds, by their index.
	/// </summary>
	private Dictionary<ushort, PositionLoopParameters> _posLoopParameters = new Dictionary<ushort, PositionLoopParameters>();

	private JoystickParameters_DeviceUnit _joystickParameters = new JoystickParameters_DeviceUnit();

	public PositionLoopParameters GetPosLoopParams()
	{
		return GetPosLoopParamsAt(0);
	}

	protected PositionLoopParameters GetPosLoopParamsAt(ushort index)
	{
		VerifyCoreStateMachine(1);
		PositionLoopParameters parameters;
		return _posLoopParameters.TryGetValue(index, out parameters) ? new PositionLoopParameters(parameters) : new PositionLoopParameters { Index = index };
	}

	/// <summary>
	/// Keeps the set under its own index.
	/// </summary>
	public void SetPosLoopParams(PositionLoopParameters positionLoopParameters)
	{
		VerifyCoreStateMachine(1);
		_posLoopParameters[positionLoopParameters.Index] = new PositionLoopParameters(positionLoopParameters);
	}

	public JoystickParameters_DeviceUnit GetJoystickParams_DeviceUnit()
	{
		VerifyCoreStateMachine(1);
		return new JoystickParameters_DeviceUnit(_joystickParameters);
	}

	/// <summary>
	/// The stage definition the controller reads from its stage: its part number.
	/// </summary>
	public unsafe StageAxisDefinition GetStageDefinition()
	{
		VerifyCoreStateMachine(1);
		return new StageAxisDefinition(0, 0, global::NativeModule.StageName(*(long*)_pCoreDevice.Ptr()), 0, 0);
	}

	/// <summary>
	/// Puts the position loops back to their defaults.
	/// </summary>
	public void ResetStageToDefaults()
	{
		VerifyCoreStateMachine(1);
		_posLoopParameters.Clear();
	}
}
