/*
 * Builds the sequence steps that drive a generic piezo: zeroing, setting the output voltage or
 * position, switching the control mode and jogging. Each actor's Invoke casts its device to
 * ThorlabsGenericPiezoCLI and, where used, its parameters to the matching class, logs the entry,
 * makes one device call and returns true. A DeviceException is logged, forwarded through the
 * device and turned into false; a wrong device or parameter type records a diagnostic and returns
 * false. CreateParameter gives a step its default values, VerifyParameters screens them before a
 * run, and each parameter class round-trips through a string-keyed dictionary and Clone.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    /// <summary>
    /// Sequence step that zeroes the piezo: the position sensor when zeroSensor, otherwise only the output.
    /// </summary>
    public class SetZeroActor : FunctionActor
    {
        /// <summary>
        /// Fixed at construction, so one actor always zeroes the same way; the parameters carry
        /// nothing that could change it.
        /// </summary>
        private readonly bool _zeroSensor;

        public SetZeroActor(IGenericDeviceCLI device, bool zeroSensor) : base(device, "Zero the piezo.", FunctionActorTypes.DeviceCmd)
        {
            _zeroSensor = zeroSensor;
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Unlike the other actors, only the device cast is checked here; @params is never
            // read, so any parameter object runs this step.
            var device = _device as ThorlabsGenericPiezoCLI;
            if (device != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Set Zero");
                    // SetZero acts on the position sensor through NativePiezo.SetZero, while
                    // SetZeroOutput only writes a count of 0 to the output and leaves the sensor's
                    // zero alone.
                    if (_zeroSensor)
                    {
                        device.SetZero();
                    }
                    else
                    {
                        device.SetZeroOutput();
                    }
                    return true;
                }
                catch (DeviceException ex)
                {
                    // Only DeviceException is caught, so the step reports failure instead of
                    // throwing, and ForwardException lets the device's own listeners see the
                    // error; other exception types leave Invoke.
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            // Reached when the actor's device is not a generic piezo, and in the other actors also
            // when the parameters are of the wrong type.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }

        /// <summary>
        /// The default parameters carry nothing, and VerifyParameters checks only their type.
        /// </summary>
        public override FunctionParameters CreateParameter()
        {
            return new SetZeroFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return @params is SetZeroFunctionParameters;
        }
    }

    /// <summary>
    /// Carries no values, so Clone needs only a new instance.
    /// </summary>
    public class SetZeroFunctionParameters : FunctionParameters
    {
        public override FunctionParameters Clone()
        {
            return new SetZeroFunctionParameters();
        }
    }

    /// <summary>
    /// Sequence step that sets the output voltage; the device refuses a voltage out of its range.
    /// </summary>
    public class SetVoltageActor : FunctionActor
    {
        public SetVoltageActor(IGenericDeviceCLI device) : base(device, "Set the output voltage.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            var device = _device as ThorlabsGenericPiezoCLI;
            var parameters = @params as SetVoltageFunctionParameters;
            if (device != null && parameters != null)
            {
                try
                {
                    // Logging comes before the device call, so a failed attempt still shows in the
                    // sequence log with the requested voltage.
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Set Voltage", parameters.CreateCollection());
                    device.SetOutputVoltage(parameters.Voltage);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new SetVoltageFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            var parameters = @params as SetVoltageFunctionParameters;
            // Only the lower bound is screened here. The upper limit depends on the device's
            // maximum output voltage and is checked when SetOutputVoltage runs. The default of 0
            // passes.
            return parameters != null && parameters.Voltage >= 0M;
        }
    }

    public class SetVoltageFunctionParameters : FunctionParameters, ISetVoltageFunction
    {
        public virtual decimal Voltage { get; set; }

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // ReadParameter is given 0 as its default, and this method returns true in every case.
            Voltage = ReadParameter(parameters, "Voltage", 0M);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // The key matches the one PopulateFromCollection reads, so a collection made here
            // repopulates an equal instance.
            return new Dictionary<string, object> { { "Voltage", Voltage } };
        }

        public override FunctionParameters Clone()
        {
            // decimal is a value type, so later changes to either instance do not reach the other.
            return new SetVoltageFunctionParameters { Voltage = Voltage };
        }
    }

    /// <summary>
    /// Sequence step that sets the closed loop position; the device refuses one out of its travel.
    /// </summary>
    public class SetPositionActor : FunctionActor
    {
        public SetPositionActor(IGenericDeviceCLI device) : base(device, "Set the position.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            var device = _device as ThorlabsGenericPiezoCLI;
            var parameters = @params as SetPositionFunctionParameters;
            if (device != null && parameters != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Set Position", parameters.CreateCollection());
                    // SetPosition converts microns to counts against the maximum travel. It
                    // refuses any position when the travel is 0, that is, when no sensor is
                    // fitted.
                    device.SetPosition(parameters.Position);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new SetPositionFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            var parameters = @params as SetPositionFunctionParameters;
            // As for voltage, only negatives are screened here; the device checks the maximum
            // travel at run time.
            return parameters != null && parameters.Position >= 0M;
        }
    }

    public class SetPositionFunctionParameters : FunctionParameters, ISetPositionFunction
    {
        public virtual decimal Position { get; set; }

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            Position = ReadParameter(parameters, "Position", 0M);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            return new Dictionary<string, object> { { "Position", Position } };
        }

        public override FunctionParameters Clone()
        {
            return new SetPositionFunctionParameters { Position = Position };
        }
    }

    /// <summary>
    /// Sequence step that switches between open and closed loop.
    /// </summary>
    public class SetControlModeActor : FunctionActor
    {
        public SetControlModeActor(IGenericDeviceCLI device) : base(device, "Set the control mode.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            var device = _device as ThorlabsGenericPiezoCLI;
            var parameters = @params as SetControlModeFunctionParameters;
            if (device != null && parameters != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Set Control Mode", parameters.CreateCollection());
                    // The device raises ControlModeUpdate after it writes the mode.
                    device.SetPositionControlMode(parameters.ControlMode);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new SetControlModeFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            var parameters = @params as SetControlModeFunctionParameters;
            // IsDefined rejects a numeric value set on ControlMode that names no member of the
            // enum.
            return parameters != null && Enum.IsDefined(typeof(PiezoControlModeTypes), parameters.ControlMode);
        }
    }

    public class SetControlModeFunctionParameters : FunctionParameters, ISetControlModeFunction
    {
        /// <summary>
        /// OpenLoop is both the starting value and the fallback handed to ReadAndCheckEnum.
        /// </summary>
        public virtual PiezoControlModeTypes ControlMode { get; set; } = PiezoControlModeTypes.OpenLoop;

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            ControlMode = ReadAndCheckEnum(parameters, "ControlMode", PiezoControlModeTypes.OpenLoop);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // The enum goes into the collection as its int value, as Direction does for jogs.
            return new Dictionary<string, object> { { "ControlMode", (int)ControlMode } };
        }

        public override FunctionParameters Clone()
        {
            return new SetControlModeFunctionParameters { ControlMode = ControlMode };
        }
    }

    /// <summary>
    /// Sequence step that steps the jogged quantity (voltage, position or percentage) by a set amount.
    /// </summary>
    public class MoveRelativeActor : FunctionActor
    {
        public MoveRelativeActor(IGenericDeviceCLI device) : base(device, "Change the value by a defined step.", FunctionActorTypes.DeviceCmd)
        {
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            var device = _device as ThorlabsGenericPiezoCLI;
            var parameters = @params as MoveRelativeFunctionParameters;
            if (device != null && parameters != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Move Relative", parameters.CreateCollection());
                    // Jog clamps its target to the limits of the current quantity, so a step past
                    // a limit ends at that limit instead of failing. StepSize is counted in volts,
                    // microns or percent, following the device's mode at run time.
                    device.Jog(parameters.StepSize, parameters.Direction);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new MoveRelativeFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            var parameters = @params as MoveRelativeFunctionParameters;
            // A zero step is refused, so a fresh object from CreateParameter (StepSize 0) fails
            // until a step is set; Direction, not the sign of the step, sets the way.
            return parameters != null && parameters.StepSize > 0M;
        }
    }

    public class MoveRelativeFunctionParameters : FunctionParameters, ISetStepSizeFunction, ISetDirectionFunction
    {
        public virtual decimal StepSize { get; set; }

        public virtual ControlSettings.PiezoJogDirection Direction { get; set; } = ControlSettings.PiezoJogDirection.Forward;

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            StepSize = ReadParameter(parameters, "StepSize", 0M);
            Direction = ReadAndCheckEnum(parameters, "Direction", ControlSettings.PiezoJogDirection.Forward);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // Direction is stored as an int next to the decimal step, and PopulateFromCollection
            // reads both keys back.
            return new Dictionary<string, object> { { "StepSize", StepSize }, { "Direction", (int)Direction } };
        }

        public override FunctionParameters Clone()
        {
            return new MoveRelativeFunctionParameters { StepSize = StepSize, Direction = Direction };
        }
    }
}
