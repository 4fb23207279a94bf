/*
 * Holds a raw native device handle and calls DeleteNativeObject on both disposal paths, and
 * reports whether the handle is still usable.
 */
using System;
using System.Runtime.ExceptionServices;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;

public abstract partial class NativeDeviceBase : IDisposable, INativeObjectWrapper
{
	private unsafe NativeDeviceHandle* m_NativePtr;

	public virtual unsafe bool IsValid()
	{
		bool flag;
		// A valid handle needs a non-null pointer, a non-zero value in the first eight bytes it
		// points to, and a loaded device release function.
		if (m_NativePtr == null)
		{
			flag = false;
		}
		else if (*((long*)m_NativePtr) != 0L && NativeModule.DeviceReleaseFunction != null)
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
		return new IntPtr(m_NativePtr);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual unsafe void Dispose(bool explicitDisposing)
	{
		if (explicitDisposing)
		{
			DeleteNativeObject();
			// Only explicit disposal nulls the pointer, so IsValid returns false afterwards.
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
