/*
 * Manages the same handle lifecycle as NativeDeviceBase, but for generic native objects, and
 * checks them against the object release function. Ptr exposes the raw handle, which
 * BrushlessMotorChannel reads to reach its state machine.
 */
using System;
using System.Runtime.ExceptionServices;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public abstract partial class NativeObjectBase : IDisposable, INativeObjectWrapper
{
	private unsafe NativeObjectHandle* m_NativePtr;

	public virtual unsafe bool IsValid()
	{
		bool flag;
		if (m_NativePtr == null)
		{
			flag = false;
		}
		else if (*((long*)m_NativePtr) != 0L && NativeModule.ObjectReleaseFunction != null)
		{
			flag = true;
		}
		else
		{
			flag = false;
		}
		return flag;
	}

	public virtual unsafe IntPtr GetIntPtr()
	{
		// Wraps the address of the handle, not the value stored at it; a null handle gives
		// IntPtr.Zero.
		return new IntPtr(m_NativePtr);
	}

	public unsafe NativeObjectHandle* Ptr()
	{
		return m_NativePtr;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual unsafe void Dispose(bool explicitDisposing)
	{
		if (explicitDisposing)
		{
			DeleteNativeObject();
			m_NativePtr = null;
			return;
		}
		DeleteNativeObject();
	}

	private unsafe void ReleaseNativeObject()
	{
		DeleteNativeObject();
		m_NativePtr = null;
	}

	public void Dispose()
	{
		Dispose(explicitDisposing: true);
		GC.SuppressFinalize(this);
	}
}
