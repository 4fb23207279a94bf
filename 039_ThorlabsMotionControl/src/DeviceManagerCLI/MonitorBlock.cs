/*
 * Fills a MonitorBlock from a native CMonitorBlock, copying the Length values at Data into a new
 * managed int array, so the block keeps no pointer into native memory.
 */
using Thorlabs.MotionControl.GenericDevice.ControlParameters;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public partial class MonitorBlock
    {
        /// <summary>Copies the native block, its values into a new array.</summary>
        public unsafe void SetFromNativeStruct(CMonitorBlock* nativeStruct)
        {
            _channel = nativeStruct->Channel;
            _startInterval = nativeStruct->StartInterval;
            _setpointChangeIndex = nativeStruct->SetpointChangeIndex;
            // A negative Length throws OverflowException.
            _blockData = new int[nativeStruct->Length];
            for (int i = 0; i < _blockData.Length; i++)
            {
                _blockData[i] = nativeStruct->Data[i];
            }
        }
    }
}
