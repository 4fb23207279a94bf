/*
 * Exposes a wrapped native pointer and a validity check marshalled as a one-byte boolean.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public interface INativeObjectWrapper
    {
        global::System.IntPtr GetIntPtr();
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValid();
    }
}
