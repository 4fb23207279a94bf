namespace Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors
{
    /// <summary>
    /// Free-text parameter holding the loop tag name.
    /// </summary>
    internal class NameTagFunction : FunctionParameterStrDefinition<ISetNameTag>
    {
        public NameTagFunction()
          : base("Name Tag", "A name tag used by a repeat command")
        {
        }

        public override string GetValue(ISetNameTag functionParameter)
        {
            return functionParameter.NameTag;
        }

        public override void SetValue(ISetNameTag functionParameter, string value)
        {
            functionParameter.NameTag = value;
        }
    }

    /// <summary>Parameters used to control the tag, goto and repeat function actors.</summary>
    public partial class NameTagFunctionParameters : FunctionParameters, ISetNameTag
    {
        private string _nameTag;

        /// <summary>Check that the supplied parameters to this actor are compatible</summary>
        /// <param name="functionParameters">The function parameters being used with this actor.</param>
        /// <returns>If the supplied functionParameters are compatible with this actor “True” is returned.</returns>
        public static bool Verify(FunctionParameters functionParameters)
        {
            // Only checks the parameter type; an empty or null tag still passes.
            return ((functionParameters as NameTagFunctionParameters != null) ? 1 : 0) != 0;
        }

        /// <summary>Get or set the name string to tag the section of the sequence with.</summary>
        public virtual string NameTag {
            get => _nameTag;
            set => _nameTag = value;
        }

        /// <summary>Provide a means for populating this class from a dictionary collection.</summary>
        /// <param name="parameters">The dictionary collection to populate from</param>
        /// <returns>If the popluation is successful true is returned.</returns>
        public override bool PopulateFromCollection(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            // A missing tag loads as an empty string.
            NameTag = ReadParameter(parameters, "NameTag", "");
            return true;
        }

        /// <summary>Provide a means for creating a dictionary collection from this instance.</summary>
        /// <returns>The dictionay collection made from this instance.</returns>
        public override System.Collections.Generic.Dictionary<string, object> CreateCollection()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, object>();
            // If NameTag was never set, null is saved under the key.
            dictionary.Add("NameTag", NameTag);
            return dictionary;
        }

        /// <summary>Make and return a copy of this instance.</summary>
        /// <returns>A clone of these parameters.</returns>
        public override FunctionParameters Clone()
        {
            return new NameTagFunctionParameters(this);
        }
    }
}
