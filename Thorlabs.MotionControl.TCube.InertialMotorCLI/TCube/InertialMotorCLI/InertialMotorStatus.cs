using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.InertialMotorCLI
{
    /// <summary>
    /// The status of one channel of an inertial motor controller; positions are in steps.
    /// </summary>
    public class InertialMotorStatus
    {
        public const uint MovingForwardBit = 0x10;
        public const uint MovingReverseBit = 0x20;
        public const uint EnabledBit = 0x80000000;

        public enum MotorChannels
        {
            Channel1 = 1,
            Channel2 = 2,
            Channel3 = 3,
            Channel4 = 4,
        }

        public InertialMotorStatus(MotorChannels channel)
        {
            Channel = channel;
        }

        internal InertialMotorStatus(MotorChannels channel, int position, uint status)
        {
            Channel = channel;
            Position = position;
            Status = status;
        }

        public MotorChannels Channel { get; private set; }

        public int Position { get; private set; }

        public uint Status { get; private set; }

        public bool IsMoving => (Status & (MovingForwardBit | MovingReverseBit)) != 0;

        public bool IsError => (Status & 0x40000000) != 0;

        public override bool Equals(object obj)
        {
            InertialMotorStatus other = obj as InertialMotorStatus;
            return other != null && other.Channel == Channel && other.Position == Position && other.Status == Status;
        }

        public override int GetHashCode()
        {
            return (int)Channel ^ Position ^ (int)Status;
        }
    }

    public class InertialMotorStatusEventArgs : EventArgs
    {
        public InertialMotorStatusEventArgs(InertialMotorStatus status)
        {
            Status = status;
        }

        public InertialMotorStatus Status { get; private set; }
    }

    public enum InertialMotorJogDirection
    {
        Forward = 1,
        Reverse = 2,
    }

    /// <summary>
    /// The jog modes, numbered as the device stores them.
    /// </summary>
    public enum InertialMotorJogMode
    {
        [StringValue("Continuous")]
        Continuous = 1,

        [StringValue("Stepped")]
        Stepped = 2,
    }

    /// <summary>
    /// How a channel jogs: its mode, its step in steps, its rate in steps/s and its acceleration
    /// in steps/s/s.
    /// </summary>
    public class JogParams
    {
        public InertialMotorJogMode JogMode { get; set; }

        public int JogStep { get; set; }

        public int JogRate { get; set; }

        public int JogAcceleration { get; set; }
    }

    /// <summary>
    /// How a channel drives: its maximum voltage in V, its rate in steps/s and its acceleration in
    /// steps/s/s, with the ranges the controller takes.
    /// </summary>
    public class DriveParams
    {
        public const int Position_Min = -int.MaxValue;
        public const int Position_Max = int.MaxValue;
        public const short MaxVoltage_Min = 85;
        public const short MaxVoltage_Max = 125;
        public const int StepRate_Min = 1;
        public const int StepRate_Max = 2000;
        public const int Acceleration_Min = 1;
        public const int Acceleration_Max = 100000;

        public short MaxVoltage { get; set; }

        public int StepRate { get; set; }

        public int StepAcceleration { get; set; }
    }

    public static class ButtonParams
    {
        /// <summary>The front panel button modes, numbered as the device stores them.</summary>
        public enum InertialMotorButtonModes
        {
            [StringValue("Jog")]
            Jog = 1,

            [StringValue("Go To Position")]
            Position = 2,
        }
    }
}
