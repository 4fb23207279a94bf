using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Offers only Low and High as choices for the output state in the parameter editor.
    /// </summary>
    internal class OutputPortStateParamFunction :
      FunctionParameterEnumDefinition<ISetOutputPortStateParamFunction, OutputPortStates>
    {
        public OutputPortStateParamFunction()
          : base("I/O Port state", "The required I/O Port signal state")
        {
            Values.Add(OutputPortStates.Low, "Low");
            Values.Add(OutputPortStates.High, "High");
        }

        public override OutputPortStates GetValue(ISetOutputPortStateParamFunction functionParameter)
        {
            return functionParameter.OutputPortState;
        }

        public override void SetValue(ISetOutputPortStateParamFunction functionParameter, OutputPortStates value)
        {
            functionParameter.OutputPortState = value;
        }
    }

    /// <summary>
    /// Integer port-number parameter restricted to the device's port range, in steps of 1.
    /// </summary>
    internal class OutputPortParamFunction : FunctionParameterIntDefinition<ISetOutputPortParam>
    {
        public OutputPortParamFunction(int minValue, int maxValue)
          : base("I/O Port", "The I/O Port to be manipulated", "", minValue, maxValue, 1)
        {
        }

        public override int GetValue(ISetOutputPortParam functionParameter)
        {
            return functionParameter.OutputPort;
        }

        public override void SetValue(ISetOutputPortParam functionParameter, int value)
        {
            functionParameter.OutputPort = value;
        }
    }

    /// <summary>Function parameters used when invoking the digital output actor.</summary>
    public partial class DigitalOutputActorParameters : FunctionParameters, ISetOutputPortParam, ISetOutputPortStateParamFunction
    {
        private int _minValue;
        private int _maxValue;
        private OutputPortStates _outputPortState;
        private int _outputNumber;

        /// <summary>Check that the supplied parameters to this actor are compatible</summary>
        /// <param name="functionParameters">The function parameters being used with this actor.</param>
        /// <param name="device">The device parameter is not used in this actor.</param>
        /// <returns>If the supplied functionParameters are compatible with this actor “True” is returned.</returns>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            // Only checks the parameter type; the port number is not range-checked and the device
            // is ignored.
            return ((functionParameters as DigitalOutputActorParameters != null) ? 1 : 0) != 0;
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
            // A missing port falls back to the lowest port number.
            OutputPort = ReadParameter(parameters, "OutputPort", _minValue);
            // An older "ActivationState" key takes priority over "OutputPortState" when both are
            // present, so collections saved under either name still load.
            if (CheckParameter(parameters, "ActivationState"))
                OutputPortState = ReadParameter(parameters, "ActivationState", OutputPortStates.High);
            else
                OutputPortState = ReadParameter(parameters, "OutputPortState", OutputPortStates.High);
            return true;
        }

        /// <summary>Provide a means for creating a dictionary collection from this instance.</summary>
        /// <returns>The dictionay collection made from this instance.</returns>
        public override Dictionary<string, object> CreateCollection()
        {
            var dictionary = new Dictionary<string, object>();
            // With a single port (min equal to max) the port number is left out of the saved
            // collection, matching the editor, which hides the port field in that case.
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
            // For example, port 2 set High gives "2 High".
            return string.Format("{0} {1}", OutputPort, OutputPortState);
        }

        /// <summary>Make and return a copy of this instance.</summary>
        /// <returns>A clone of these parameters.</returns>
        public override FunctionParameters Clone()
        {
            return new DigitalOutputActorParameters(this);
        }
    }

    /// <summary>An actor used to transition a digital output between high and low states.</summary>
    public class DigitalOutputActor : FunctionActor
    {
        private int _minValue;
        private int _maxValue;

        /// <summary>Gets a description for use with the NodeView function sequencer.</summary>
        public override string LongDescription {
            get {
                return "This function will set the I/O Port output." + Environment.NewLine + "I/O Port: The I/O port to be updated (Omitted if only one port available)," + Environment.NewLine + "I/O Port State: Set the Port to High or Low.";
            }
        }

        /// <summary>Constructs a digital output actor.</summary>
        /// <param name="device">The device to invoke the actor commands on.</param>
        /// <param name="minValue">The first value in the range of I/O Port numbers available with the device.</param>
        /// <param name="maxValue">The last value in the range of I/O Port numbers available with the device.</param>
        public DigitalOutputActor(IGenericDeviceCLI device, int minValue, int maxValue) : base(device, "Set the I/O output to High or Low.", FunctionActorTypes.DeviceCmd)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            var functionParameterDefinitionList = new List<FunctionParameterDefinition>();
            _functionDefinitions = functionParameterDefinitionList;
            // The list was created two lines above, so this check never returns early.
            if (functionParameterDefinitionList == null) return;
            // The port selector is shown only when the device has more than one port; otherwise
            // only the state can be edited.
            if (minValue < maxValue)
                functionParameterDefinitionList.Add(new OutputPortParamFunction(minValue, maxValue));
            FunctionParameterDefinition parameterDefinition = new OutputPortStateParamFunction();
            _functionDefinitions.Add(parameterDefinition);
        }

        /// <summary>Performs the required work.</summary>
        /// <param name="params">The device specific function parameters used to determine I/O port and signal state.</param>
        /// <param name="sequenceLogger">The sequence logger to log the actions to.</param>
        /// <returns>Always returns true.</returns>
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            IGenericDeviceCLI device = _device;
            var coreDevice = device as ThorlabsGenericCoreDeviceCLI;
            var outputActor = device as IDigitalOutputActor;
            var functionParameters = @params as DigitalOutputActorParameters;
            // Needs a device that is both a core device and a digital output, plus parameters of
            // the right type; anything else falls through to the diagnostic and returns false.
            if (coreDevice != null && outputActor != null && functionParameters != null)
            {
                try
                {
                    // The entry is logged before the output is set, so the log shows the attempt
                    // even if the device then throws.
                    sequenceLogger.LogDeviceEntry(coreDevice.DeviceID, "Digital Output", functionParameters.CreateCollection());
                    outputActor.SetDigitalOutput(functionParameters.OutputPort, functionParameters.OutputPortState);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(coreDevice.DeviceID, "Sequence Error", ex);
                    // The failure is also forwarded to the device's exception listeners, not only
                    // logged, before the step reports false.
                    coreDevice.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(0x408, "Invalid Device");
            return false;
        }

        /// <summary>Create an instance of the required function parameters with required defaults</summary>
        /// <returns>An instance of the required function parameters</returns>
        public override FunctionParameters CreateParameter()
        {
            return new DigitalOutputActorParameters(_minValue, _maxValue);
        }

        /// <summary>Verify or correct the supplied parameter collection for valid limits etc.</summary>
        /// <param name="params">The parameter object to be verified.</param>
        /// <returns>Returns true if the parameter passed are comatible with this actor</returns>
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return DigitalOutputActorParameters.Verify(@params, _device);
        }
    }
}
