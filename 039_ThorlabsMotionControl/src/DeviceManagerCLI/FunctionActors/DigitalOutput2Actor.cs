using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Integer pulse duration in milliseconds, bounded by the limits passed in, in steps of 1.
    /// </summary>
    internal class DurationParamFunction : FunctionParameterIntDefinition<ITimedFunctionParameters>
    {
        public DurationParamFunction(int minValue, int maxValue) : base("Duration (ms)", "The I/O Port pulse duration", "", minValue, maxValue, 1)
        {
        }

        public override int GetValue(ITimedFunctionParameters functionParameter)
        {
            return functionParameter.TimerDurationMS;
        }

        public override void SetValue(ITimedFunctionParameters functionParameter, int value)
        {
            functionParameter.TimerDurationMS = value;
        }
    }

    /// <summary>Function parameters used when invoking the digital output actor.</summary>
    public partial class DigitalOutput2ActorParameters : TimedFunctionParameters, ISetOutputPortParam, ISetOutputPortStateParamFunction
    {
        private int _minValue;
        private int _maxValue;
        private OutputPortStates _outputPortState;
        private int _outputNumber;

        /// <summary>Check that the supplied parameters to this actor are compatible</summary>
        /// <param name="functionParameters">The function parameters being used with this actor.</param>
        /// <param name="device">The device is required to get the port limits so that the port nuber can be varified.</param>
        /// <returns>If the supplied functionParameters are compatible with this actor “True” is returned.</returns>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            var outputParameters = functionParameters as DigitalOutput2ActorParameters;
            if (outputParameters == null)
                return false;
            // Unlike the plain digital output parameters, this also requires the port to lie
            // within the inclusive range. For example, with min 1 and max 4, port 5 fails. The
            // device argument is not used.
            return outputParameters.OutputPort >= outputParameters._minValue && outputParameters.OutputPort <= outputParameters._maxValue;
        }

        /// <summary>Gets or sets the state of the desired output port signal (i.e. the port state after invoking the actor).</summary>
        public virtual OutputPortStates OutputPortState {
            get => _outputPortState;
            set => _outputPortState = value;
        }

        /// <summary>Gets the opposite state to the OutputPortState.</summary>
        public virtual OutputPortStates OutputPortInvertedState => _outputPortState == OutputPortStates.High ? OutputPortStates.Low : OutputPortStates.High;

        /// <summary>Get or set the port number to manipulate.</summary>
        public virtual int OutputPort {
            get => _outputNumber;
            set => _outputNumber = value;
        }

        /// <summary>Provide a means for populating this class from a dictionary collection.</summary>
        /// <param name="parameters">The dictionary collection to populate from</param>
        /// <returns>If the popluation is successful true is returned.</returns>
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // A missing duration defaults to 1000 ms, that is one second.
            TimerDurationMS = ReadParameter(parameters, "TimerDurationMS", 1000);
            OutputPort = ReadParameter(parameters, "OutputPort", _minValue);
            OutputPortState = ReadParameter(parameters, "OutputPortState", OutputPortStates.High);
            return true;
        }

        /// <summary>Provide a means for creating a dictionary collection from this instance.</summary>
        /// <returns>The dictionay collection made from this instance.</returns>
        public override Dictionary<string, object> CreateCollection()
        {
            // Starts from the base collection so that the timed duration is saved together with
            // the port and state.
            Dictionary<string, object> dictionary = base.CreateCollection();
            // As with the plain digital output, a device with a single port does not save the port
            // number.
            if (_minValue < _maxValue)
            {
                dictionary.Add("OutputPort", OutputPort);
            }
            dictionary.Add("OutputPortState", OutputPortState);
            return dictionary;
        }

        /// <summary>Return an string giving the current details (as opposed to the description) of this instance.</summary>
        /// <param name="units">If the function parameters has units as a required attribute then the caller includes them in this dictionary (but not used in digital output).</param>
        /// <returns>String representation of these parameters.</returns>
        public override string GetDetails(Dictionary<string, string> units)
        {
            return string.Format("{0} {1}", OutputPort, OutputPortState);
        }

        /// <summary>Make and return a copy of this instance.</summary>
        /// <returns>A clone of these parameters.</returns>
        public override FunctionParameters Clone()
        {
            return new DigitalOutput2ActorParameters(this);
        }
    }

    /// <summary>An actor used to output a pulse (timed transition between high and low states)</summary>
    public class DigitalOutput2Actor : TimedFunctionActor
    {
        private int _minValue;
        private int _maxValue;

        /// <summary>Gets a description for use with the NodeView function sequencer.</summary>
        public override string LongDescription {
            get {
                // Note that the base constructor is given the high-or-low description, while this
                // text describes a pulse.
                return "This function will output a pulse on the I/O Port." + Environment.NewLine + "I/O Port: The I/O port to be pulsed (Omitted if only one port available)," + Environment.NewLine + "I/O Port State: The pulse state, High or Low." + Environment.NewLine + "Duration (MS): The pulse duration in milliseconds.";
            }
        }

        /// <summary>Performs the required work.</summary>
        /// <param name="params">The device specific function parameters used to determine I/O port and signal state.</param>
        /// <param name="callback">The method called back by this actor when it has completed.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>Always returns true.</returns>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            IGenericDeviceCLI device = _device;
            var coreDevice = device as ThorlabsGenericCoreDeviceCLI;
            var outputActor = device as IDigitalOutputActor;
            var functionParameters = @params as DigitalOutput2ActorParameters;
            // The leading edge is driven to the requested state; the trailing edge is handled in
            // PostStepInvoke once the timer finishes.
            if (coreDevice != null && outputActor != null && functionParameters != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(coreDevice.DeviceID, "Action I/O port pulse leading edge", functionParameters.CreateCollection());
                    // The output is set before the timer starts, so the pulse length is measured
                    // from the moment the output changes.
                    outputActor.SetDigitalOutput(functionParameters.OutputPort, functionParameters.OutputPortState);
                    // Starts the one-shot timer for TimerDurationMS and returns its command ID; a
                    // zero return means failure.
                    return base.Invoke(functionParameters, sequenceLogger, callback);
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(coreDevice.DeviceID, "Sequence Error", ex);
                    coreDevice.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    // Zero tells the caller that no command was started, so no callback will
                    // follow.
                    return 0UL;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(0x408, "Invalid Device");
            return 0UL;
        }

        /// <summary>This methods is invoked after the notifier determines the step is complete</summary>
        /// <param name="params">The device specific function parameters used to determine I/O port and signal state.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>If invoke was completed successfully true is returned.</returns>
        public override bool PostStepInvoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            IGenericDeviceCLI device = _device;
            var coreDevice = device as ThorlabsGenericCoreDeviceCLI;
            var outputActor = device as IDigitalOutputActor;
            var functionParameters = @params as DigitalOutput2ActorParameters;
            if (coreDevice != null && outputActor != null && functionParameters != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(coreDevice.DeviceID, "Action I/O port pulse trailing edge", functionParameters.CreateCollection());
                    // The trailing edge drives the opposite state. For example, a High pulse ends
                    // with the port set Low, whatever level it had before the pulse.
                    outputActor.SetDigitalOutput(functionParameters.OutputPort, functionParameters.OutputPortInvertedState);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(coreDevice.DeviceID, "Sequence Error", ex);
                    coreDevice.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(0x408, "Invalid Device");
            return false;
        }

        /// <summary>Constructs a digital output actor.</summary>
        /// <param name="device">The device to invoke the actor commands on.</param>
        /// <param name="minValue">The first value in the range of I/O Port numbers available with the device.</param>
        /// <param name="maxValue">The last value in the range of I/O Port numbers available with the device.</param>
        public DigitalOutput2Actor(IGenericDeviceCLI device, int minValue, int maxValue) : base(device, "Set the I/O output to High or Low.")
        {
            _minValue = minValue;
            _maxValue = maxValue;
            // As with the plain digital output, the port selector is shown only when the device
            // has more than one port; the pulse state and duration can always be edited.
            if (minValue < maxValue)
                _functionDefinitions.Add(new OutputPortParamFunction(minValue, maxValue));
            _functionDefinitions.Add(new OutputPortStateParamFunction());
            _functionDefinitions.Add(new DurationParamFunction(TimedFunctionParameters.MinTimedDurationMS, TimedFunctionParameters.MaxTimedDurationMS));
        }

        /// <summary>Create an instance of the required function parameters with required defaults</summary>
        /// <returns>An instance of the required function parameters</returns>
        public override FunctionParameters CreateParameter()
        {
            return new DigitalOutput2ActorParameters(_minValue, _maxValue);
        }

        /// <summary>Verify or correct the supplied parameter collection for valid limits etc.</summary>
        /// <param name="params">The parameter object to be verified.</param>
        /// <returns>Returns true if the parameter passed are comatible with this actor</returns>
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return DigitalOutput2ActorParameters.Verify(@params, _device);
        }
    }
}
