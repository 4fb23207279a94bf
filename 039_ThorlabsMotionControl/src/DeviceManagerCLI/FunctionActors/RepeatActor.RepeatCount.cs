/*
 * Defines a repeat-block step. RepeatFunction exposes an integer repeat count, and
 * RepeatFunctionParameters holds that count together with a name tag. RepeatActor registers the
 * count definition and the same NameTagFunction definition used by the tag step, creates and
 * verifies the parameters, and is marked by the Command and Repeat type flags. Its Invoke does
 * nothing and returns true.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// The repeat function parameter definition class
    /// This class defines which properties of a device support repeat
    /// </summary>
    internal class RepeatFunction : FunctionParameterIntDefinition<ISetRepeatCount>
    {
        /// <summary>
        /// The numeric arguments 1, 1000 and 1 match the range that Verify enforces on RepeatCount.
        /// </summary>
        public RepeatFunction()
            : base("Repeat Count", "the repeat count", "", 1, 1000, 1)
        {
        }

        public override int GetValue(ISetRepeatCount functionParameter)
        {
            return functionParameter.RepeatCount;
        }

        public override void SetValue(ISetRepeatCount functionParameter, int value)
        {
            functionParameter.RepeatCount = value;
        }
    }

    public partial class RepeatFunctionParameters : FunctionParameters, ISetNameTag, ISetRepeatCount
    {
        private int _repeatCount;
        private string _nameTag;

        /// <summary>
        /// Accepts only a RepeatFunctionParameters whose count lies in 1..1000 inclusive: 0 and
        /// 1001 fail, while 1 and 1000 pass. The name tag is not checked, so an empty or null tag
        /// still verifies.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters)
        {
            RepeatFunctionParameters rfp = functionParameters as RepeatFunctionParameters;
            if (rfp == null)
            {
                return false;
            }

            if ((rfp.RepeatCount > 0) && (rfp.RepeatCount <= 1000))
            {
                // seems like a reasonable number, pretty arbitrary maximum though.

                return true;
            }
            return false;
        }

        public virtual string NameTag
        {
            get { return _nameTag; }
            set { _nameTag = value; }
        }

        public virtual int RepeatCount
        {
            get { return _repeatCount; }
            set { _repeatCount = value; }
        }

        #region Serialization

        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // The fallbacks passed are 1 for the count and an empty string for the tag; the method
            // returns true whatever was read.
            RepeatCount = ReadParameter<int>(parameters, "RepeatCount", 1);
            NameTag = ReadParameter<string>(parameters, "NameTag", "");

            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            // Keys match those read in PopulateFromCollection, so a saved step reloads with the
            // same count and tag.
            dict.Add("RepeatCount", RepeatCount);

            dict.Add("NameTag", NameTag);

            return dict;
        }

        #endregion

        /// <summary>
        /// Gets a short description of the parameters that are stored in this FunctionParameters object
        /// </summary>
        /// <returns> The string short description </returns>
        public override string GetDetails(Dictionary<string, string> units)
        {
            // Formats the details as tag:count. For example, tag "loop" with count 5 gives
            // "loop:5", and an empty or null tag gives ":5".
            return string.Format("{0}:{1}", NameTag, RepeatCount);
        }


        /// <summary>
        /// Clones the specified parameters.
        /// </summary>
        /// <returns></returns>
        public override FunctionParameters Clone()
        {
            return new RepeatFunctionParameters(this);
        }
    }

    /// <summary>
    /// The actor to perform the repeat function
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActor" />
    public class RepeatActor : FunctionActor
    {
        public RepeatActor(IGenericCoreDeviceCLI device)
            : base(device, "Implements a repeat block",
            FunctionActorTypes.Command | FunctionActorTypes.Repeat)
        {
            // Lists the count definition before the name tag definition.
            _functionDefinitions = new List<FunctionParameterDefinition>
                                       {
                                           new RepeatFunction(),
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
            return new RepeatFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return RepeatFunctionParameters.Verify(@params);
        }
    }
}
