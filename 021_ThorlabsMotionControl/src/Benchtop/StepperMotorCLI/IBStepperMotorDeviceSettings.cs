/*
 * Declares the read-only joystick, hardware trigger and PID loop encoder settings of a benchtop
 * stepper device.
 */
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    public interface IBStepperMotorDeviceSettings
    {
        JoystickSettings Joystick { get; }

        StepperHardwareTriggeringSettings HardwareTrigger { get; }

        PIDLoopEncoderSettings PIDLoopEncoder { get; }
    }
}
