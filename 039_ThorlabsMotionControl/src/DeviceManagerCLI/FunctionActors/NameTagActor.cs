/*
 * Defines a sequence step that only marks a position with a name tag, described as a tag for the
 * repeat command and flagged as both Command and Tag. Invoke does nothing and reports success,
 * CreateParameter supplies NameTagFunctionParameters, and VerifyParameters accepts any object of
 * that type whatever its contents.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    public class NameTagActor : FunctionActor
    {
        public NameTagActor(IGenericCoreDeviceCLI device)
            : base(device, "Inserts a Tag for use by the repeat command",
            FunctionActorTypes.Command | FunctionActorTypes.Tag)
        {  
            _functionDefinitions = new List<FunctionParameterDefinition>
            {
                new NameTagFunction(),
            };
            return;
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            return true;
        }

        public override FunctionParameters CreateParameter()
        {
            return new NameTagFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return @params is NameTagFunctionParameters;
        }
    }
}
