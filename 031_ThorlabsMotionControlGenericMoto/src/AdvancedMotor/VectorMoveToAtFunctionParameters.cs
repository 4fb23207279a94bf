/*
 * Defines the parameters of a vector move, which drives up to three channels to target positions
 * together, and a per-channel constructor for the function that opts a channel into that move. The
 * parameters extend the velocity parameter set with a flag and a target position for each channel
 * and a restore flag, and they round-trip through a string-keyed dictionary for storage.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public partial class UseChannelVectorFunction
    {
        /// <summary>
        /// The channel number goes into both name and description, so channel 2 gives the name "Use
        /// Channel 2".
        /// </summary>
        public UseChannelVectorFunction(short channel)
            : base(string.Format("Use Channel {0}", channel), string.Format("Move channel {0} with the vector move", channel))
        {
            _channel = channel;
        }
    }

    /// <summary>
    /// Parameters of the synchronous move of up to three channels; the velocity parameters the
    /// move replaces are kept so they can be restored after it.
    /// </summary>
    public class VectorMoveToAtFunctionParameters : SetVelocityParsFunctionParameters, ISetPositionVectorFunction, IResetParamsFunction
    {
        public VectorMoveToAtFunctionParameters(ControlSettings controlSettings) : base(controlSettings)
        {
        }

        public VectorMoveToAtFunctionParameters(VectorMoveToAtFunctionParameters functionParameters) : base(functionParameters)
        {
            UseChannel1 = functionParameters.UseChannel1;
            UseChannel2 = functionParameters.UseChannel2;
            UseChannel3 = functionParameters.UseChannel3;
            Position1 = functionParameters.Position1;
            Position2 = functionParameters.Position2;
            Position3 = functionParameters.Position3;
            Reset = functionParameters.Reset;
        }

        public VectorMoveToAtFunctionParameters()
        {
        }

        /// <summary>
        /// Only the runtime type is checked; the device and settings play no part in the result.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            return functionParameters is VectorMoveToAtFunctionParameters;
        }

        public bool UseChannel1 { get; set; }

        public bool UseChannel2 { get; set; }

        public bool UseChannel3 { get; set; }

        public decimal Position1 { get; set; }

        public decimal Position2 { get; set; }

        public decimal Position3 { get; set; }

        public bool Reset { get; set; }

        /// <summary>
        /// Keyed by channel number and holding velocity parameters in device units. It is neither
        /// read from nor written to the dictionary, and this class's copy constructor does not
        /// assign it.
        /// </summary>
        public Dictionary<short, VelocityParameters_DeviceUnit> ParameterStore { get; set; }

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // The base result is not used, so this method returns true whatever the dictionary
            // holds.
            base.PopulateFromCollection(parameters);
            UseChannel1 = ReadParameter(parameters, "UseChannel1", false);
            UseChannel2 = ReadParameter(parameters, "UseChannel2", false);
            UseChannel3 = ReadParameter(parameters, "UseChannel3", false);
            Position1 = ReadParameter(parameters, "Position1", 0m);
            Position2 = ReadParameter(parameters, "Position2", 0m);
            Position3 = ReadParameter(parameters, "Position3", 0m);
            // Reset is stored under the key RestoreParameters, which differs from the property
            // name; CreateCollection writes the same key.
            Reset = ReadParameter(parameters, "RestoreParameters", false);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> collection = base.CreateCollection();
            collection.Add("UseChannel1", UseChannel1);
            collection.Add("Position1", Position1);
            collection.Add("UseChannel2", UseChannel2);
            collection.Add("Position2", Position2);
            collection.Add("UseChannel3", UseChannel3);
            collection.Add("Position3", Position3);
            collection.Add("RestoreParameters", Reset);
            return collection;
        }

        public override string GetDetails(Dictionary<string, string> units)
        {
            // The units argument is ignored and all three positions are listed whatever the
            // channel flags say; positions 1.5, 0 and 2 give "1.5, 0, 2".
            return string.Format("{0}, {1}, {2}", Position1, Position2, Position3);
        }

        public override FunctionParameters Clone()
        {
            return new VectorMoveToAtFunctionParameters(this);
        }
    }
}
