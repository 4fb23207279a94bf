/*
 * Frees the native handle stored by the constructor: plain objects through ObjectReleaseFunction,
 * devices through DeviceReleaseFunction.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public abstract partial class NativeObjectBase
{
	protected unsafe NativeObjectBase(NativeObjectHandle* ptr)
	{
		m_NativePtr = ptr;
	}

	private unsafe void DeleteNativeObject()
	{
		NativeModule.ObjectReleaseFunction(m_NativePtr);
	}
}

public abstract partial class NativeDeviceBase
{
	private unsafe void DeleteNativeObject()
	{
		NativeModule.DeviceReleaseFunction(m_NativePtr);
	}
}
