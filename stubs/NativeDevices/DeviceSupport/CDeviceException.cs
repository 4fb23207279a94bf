// Stand-in for the native device exception record that a failed native call hands back.
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.DeviceSupport
{
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CDeviceException
    {
        public char* DeviceID;
        public char* FunctionName;
        public char* Message;
    }
}
