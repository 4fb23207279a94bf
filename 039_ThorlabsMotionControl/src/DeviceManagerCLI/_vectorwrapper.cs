/*
 * Plain data types for monitoring. MonitorBlock holds a channel, start interval, setpoint change
 * index and block data filled from a native CMonitorBlock pointer. MonitorParams holds three
 * 16-bit settings and has a copy constructor, and LoggingOutputOptionsPtr ties a native options
 * pointer to the NativeOptionsWrapper release rules.
 */
using System;

using Thorlabs.MotionControl.GenericDevice.ControlParameters;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public partial class MonitorBlock
    {
        public MonitorBlock()
        {
            _startInterval = 0;
            _channel = 0;
            // -1 means no setpoint change index has been set; an empty array, not null, lets
            // callers enumerate BlockData before any native data is loaded.
            _setpointChangeIndex = -1;
            _blockData = new int[0];
        }

        /// <summary>
        /// Converts the IntPtr to a typed pointer for the pointer overload; the caller must pass a
        /// valid CMonitorBlock address.
        /// </summary>
        public unsafe void SetFromNativeStruct(IntPtr nativeStruct) 
        { 
            SetFromNativeStruct((CMonitorBlock*)nativeStruct.ToPointer()); 
        }

        private short _channel;
        public short Channel 
        {
            get { return _channel; }
        }

        private int _startInterval;
        public int StartInterval 
        {
            get { return _startInterval; }
        }

        private short _setpointChangeIndex;
        public short SetpointChangeIndex
        {
            get { return _setpointChangeIndex; }
        }
        private   int[]    _blockData;
        /// <summary>
        /// Gets the block data.
        /// </summary>
        public int[] BlockData
        {
            // Returns the stored array itself, so callers can change its elements.
            get { return _blockData; }
        }
    }

    public class MonitorParams
    {
        /// <summary>
        /// Gets or sets the variable to monitor.
        /// </summary>
        public ushort VariableToMonitor
        {
            get { return _variableToMonitor; }
            set { _variableToMonitor = value; }
        }

        private ushort _variableToMonitor;
        /// <summary>
        /// Gets or sets the sampling interval.
        /// </summary>
        public ushort SamplingInterval
        {
            get { return _samplingInterval; }
            set { _samplingInterval = value; }
        }

        private ushort _samplingInterval;
        /// <summary>
        /// Gets or sets the size of the block.
        /// </summary>
        public ushort BlockSize
        {
            get { return _blockSize; }
            set { _blockSize = value; }
        }

        private ushort _blockSize;

        public MonitorParams()
        {
        }

        /// <summary>
        /// Copies the three fields one by one; the argument must not be null.
        /// </summary>
        public MonitorParams(MonitorParams monitorParams)
        {
            _variableToMonitor = monitorParams._variableToMonitor;
            _samplingInterval = monitorParams._samplingInterval;
            _blockSize = monitorParams._blockSize;
        }
    }

    public class LoggingOutputOptionsPtr : NativeOptionsWrapper
    {
        public unsafe LoggingOutputOptionsPtr(NativeOptionsData* ptr) : base(ptr) 
        { 
        }
    }
}
