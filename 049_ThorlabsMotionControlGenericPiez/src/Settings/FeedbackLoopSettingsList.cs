using System.Collections.Generic;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public partial class FeedbackLoopSettings
    {
        /// <summary>
        /// Builds a Dictionary of all properties in a strong type sense.
        /// </summary>
        public unsafe Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            int proportionalIndex = _pData->proportionalIndex;
            d.Add("Proportional Index", proportionalIndex.ToString());
            return d;
        }
    }
}
