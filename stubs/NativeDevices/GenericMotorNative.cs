// Stands in for the generic motor native library: the motor channel behind every motor controller
// (position, status bits, parameter blocks and motion commands), the unit converter, the limits data
// and the shared pointers the motor CLI wraps. A motor keeps what is set and reports it back;
// home sets position 0 and homed, a move or jog reaches its target, stop halts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotor
{
    public enum PositionType
    {
        Position = 0,
        Encoder = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CLimitsData
    {
        public int MinValue;
        public int MaxValue;
        public int Tolerance;
        public int Mode;
        public int Direction;
        public int Policy;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MotorStatusStruct
    {
        public uint StatusBits;
        public int DevicePosition;
        public long Position;
        public long ContinuousRotationPosition;
        public byte IsExtended;
        public byte IsCalibrated;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct StepperStatusStruct
    {
        public MotorStatusStruct Motor;
        public int Encoder;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KCubeStepperStatusStruct
    {
        public MotorStatusStruct Motor;
        public int Encoder;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DCStatusStruct
    {
        public MotorStatusStruct Motor;
        public short Velocity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DCExtendedStatusStruct
    {
        public DCStatusStruct DC;
        public short MotorCurrent;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOT_VelocityParameters
    {
        public int minVelocity;
        public int acceleration;
        public int maxVelocity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOT_JogParameters
    {
        public short mode;
        public int stepSize;
        public MOT_VelocityParameters velParams;
        public short stopMode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOT_HomingParameters
    {
        public short direction;
        public short limitSwitch;
        public int velocity;
        public int offsetDistance;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOT_LimitSwitchParameters
    {
        public short clockwiseHardwareLimit;
        public short anticlockwiseHardwareLimit;
        public int clockwisePosition;
        public int anticlockwisePosition;
        public short softLimitMode;
    }

    /// <summary>
    /// The motors, one per device channel; their handles are NativeModule blocks.
    /// </summary>
    public static unsafe class NativeMotor
    {
        public const uint MovingForward = 0x10, MovingReverse = 0x20, JoggingForward = 0x40, JoggingReverse = 0x80;
        public const uint Homing = 0x200, Homed = 0x400, Enabled = 0x80000000;
        public const int VelocityBlock = 1, JogBlock = 2, HomeBlock = 3, LimitSwitchBlock = 4;

        /// <summary>
        /// Device units per real unit (mm or degree) of every stand-in motor.
        /// </summary>
        public const double Resolution = 1000.0;

        private class Motor
        {
            public string SerialNo;
            public int Position;
            public int Encoder;
            public uint Status = Enabled;
            public readonly Dictionary<int, object> Blocks = new Dictionary<int, object>();
        }

        private static readonly Dictionary<string, Motor> _motors = new Dictionary<string, Motor>();

        /// <summary>
        /// Opens the motor of a device channel; every handle to the same serial and channel reaches
        /// the same motor.
        /// </summary>
        public static IntPtr Open(string serialNo, short channel)
        {
            Motor motor;
            lock (_motors)
            {
                string key = serialNo + "/" + channel;
                if (!_motors.TryGetValue(key, out motor))
                {
                    motor = new Motor { SerialNo = serialNo };
                    _motors.Add(key, motor);
                }
            }
            return NativeModule.Alloc(motor);
        }

        public static void Release(void* block)
        {
            NativeModule.Release(block);
        }

        private static Motor Get(long id)
        {
            Motor motor = NativeModule.Target(id) as Motor;
            if (motor == null)
            {
                throw new InvalidOperationException("No motor " + id);
            }
            return motor;
        }

        /// <summary>
        /// A motor is connected while its device is connected and listed.
        /// </summary>
        public static bool IsConnected(long id)
        {
            Motor motor = NativeModule.Target(id) as Motor;
            return motor != null && NativeModule.Device(motor.SerialNo).Connected && NativeModule.IsListed(motor.SerialNo);
        }

        public static void SetBlock<T>(long id, int blockId, T value) where T : unmanaged
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Blocks[blockId] = value;
            }
        }

        /// <summary>
        /// Reports a block back; false (and the value left as given) when it was never set.
        /// </summary>
        public static bool GetBlock<T>(long id, int blockId, ref T value) where T : unmanaged
        {
            Motor motor = Get(id);
            lock (motor)
            {
                object stored;
                if (motor.Blocks.TryGetValue(blockId, out stored) && stored is T)
                {
                    value = (T)stored;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A new shared pointer to the motor's unit converter.
        /// </summary>
        public static std.shared_ptr<Tools.DifferentialAdjustment.Converter>* GetConverter(long id)
        {
            Get(id);
            return std.shared_ptr<Tools.DifferentialAdjustment.Converter>.Make(new Tools.DifferentialAdjustment.Converter(Resolution, Resolution, Resolution, "mm", true));
        }

        public static void GetStatus(long id, MotorStatusStruct* status)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                status->StatusBits = motor.Status;
                status->DevicePosition = motor.Position;
                status->Position = motor.Position;
                status->ContinuousRotationPosition = motor.Position;
            }
        }

        public static uint GetStatusBits(long id)
        {
            return Get(id).Status;
        }

        public static int GetPosition(long id)
        {
            return Get(id).Position;
        }

        public static int GetEncoder(long id)
        {
            return Get(id).Encoder;
        }

        public static void SetPositionCounter(long id, int position)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Position = position;
            }
        }

        public static void SetEncoderCounter(long id, int encoder)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Encoder = encoder;
            }
        }

        public static void Enable(long id, bool enable)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Status = enable ? motor.Status | Enabled : motor.Status & ~Enabled;
            }
        }

        public static void Home(long id)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Position = 0;
                motor.Encoder = 0;
                motor.Status = (motor.Status & ~(MovingForward | MovingReverse | JoggingForward | JoggingReverse | Homing)) | Homed;
            }
        }

        public static void MoveTo(long id, int position)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Encoder += position - motor.Position;
                motor.Position = position;
                motor.Status &= ~(MovingForward | MovingReverse | JoggingForward | JoggingReverse);
            }
        }

        /// <summary>
        /// Starts moving in the direction given (1 forward, 2 reverse) until stopped.
        /// </summary>
        public static void MoveContinuous(long id, short direction)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Status = (motor.Status & ~(MovingForward | MovingReverse)) | (direction == 2 ? MovingReverse : MovingForward);
            }
        }

        public static void Stop(long id)
        {
            Motor motor = Get(id);
            lock (motor)
            {
                motor.Status &= ~(MovingForward | MovingReverse | JoggingForward | JoggingReverse | Homing);
            }
        }
    }
}

namespace Thorlabs.MotionControl.GenericMotor.std
{
    /// <summary>
    /// A shared pointer. The pointer handed out addresses a slot of a large static table, which
    /// the runtime never moves, holding the pointer object that owns the value.
    /// </summary>
    public unsafe class shared_ptr<T> : IDisposable where T : class
    {
        private static readonly shared_ptr<T>[] _slots = new shared_ptr<T>[16384];
        private shared_ptr<T>* _ptr;
        private T _value;

        public shared_ptr(shared_ptr<T>* ptr)
        {
            _ptr = ptr;
        }

        /// <summary>
        /// Places a new pointer to the value in a free slot and returns the slot's address.
        /// </summary>
        public static shared_ptr<T>* Make(T value)
        {
            lock (_slots)
            {
                int i = Array.IndexOf(_slots, null);
                shared_ptr<T> sp = new shared_ptr<T>(null);
                sp._value = value;
                _slots[i] = sp;
                fixed (shared_ptr<T>* slot = &_slots[i])
                {
                    sp._ptr = slot;
                    return slot;
                }
            }
        }

        public T Get()
        {
            return _value;
        }

        public shared_ptr<T>* Ptr()
        {
            return _ptr;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_ptr != null)
            {
                lock (_slots)
                {
                    *_ptr = null;
                }
                _ptr = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Thorlabs.MotionControl.Tools.DifferentialAdjustment
{
    /// <summary>
    /// Converts device units to real units: a length, velocity and acceleration scale in device
    /// units per real unit. Without a configured scale every factor is 1.
    /// </summary>
    public class Converter
    {
        private readonly double[] _factors;

        public Converter(double length, double velocity, double acceleration, string realUnits, bool configured)
        {
            _factors = new[] { length, velocity, acceleration, 1.0, acceleration };
            RealUnits = realUnits;
            Configured = configured;
        }

        public string RealUnits { get; private set; }

        public bool Configured { get; private set; }

        public double Factor(int unitType)
        {
            return unitType >= 0 && unitType < _factors.Length && _factors[unitType] != 0 ? _factors[unitType] : 1.0;
        }

        public double ToReal(double deviceUnits, int unitType)
        {
            return deviceUnits / Factor(unitType);
        }

        public double ToDeviceUnits(double real, int unitType)
        {
            return Math.Round(real * Factor(unitType));
        }
    }
}

namespace std
{
    /// <summary>
    /// A native object handle: the word it points to is the object (null once deleted).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct dz
    {
        public void* _;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct cu
    {
        public long _;
    }

    /// <summary>
    /// Advanced motor limits data: travel, velocity and acceleration maxima in real units.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct bf
    {
        public long TravelMode;
        public double TravelMin;
        public double TravelMax;
        public double VelocityMax;
        public double VelocityDriveMax;
        public double AccelerationMax;
        public int LengthSigFigs;
        public int VelocitySigFigs;
        public int AccelerationSigFigs;
    }

    /// <summary>
    /// Owns a limits data block in unmanaged memory.
    /// </summary>
    public unsafe class cr : IDisposable
    {
        private bf* _ptr;

        public cr(bf* ptr)
        {
            _ptr = ptr;
        }

        public static bf* Make(bf data)
        {
            bf* ptr = (bf*)Marshal.AllocHGlobal(sizeof(bf));
            *ptr = data;
            return ptr;
        }

        public bf* Ptr()
        {
            return _ptr;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_ptr != null)
            {
                Marshal.FreeHGlobal((IntPtr)_ptr);
                _ptr = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace Thorlabs.MotionControl.Application.Native
{
    /// <summary>
    /// A linear scale between device units and physical units.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Thorlabs_MotionControl_Converters__ScaledRangeConverter
    {
        public double Scale;
        public double Offset;
    }
}
