namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public partial class ConstructionDefinition
    {
        /// <summary>
        /// Copies the source with its own transport.
        /// </summary>
        public ConstructionDefinition(ConstructionDefinition source) : this(source, source.TransportInfo)
        {
        }

        /// <summary>
        /// Counts of configurable channels, as passed to the constructor.
        /// </summary>
        public static class ChannelCounts
        {
            public const int None = 0;
            public const int One = 1;
            public const int Two = 2;
            public const int Three = 3;
        }
    }
}
