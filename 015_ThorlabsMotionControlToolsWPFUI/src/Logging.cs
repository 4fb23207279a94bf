/*
 * Builds event ids by adding 240000 to a local number, so EventGroupId(10) gives "$240010".
 */
using System;

namespace Thorlabs.MotionControl.Tools.WPF.UI
{
    class Logging
    {
        public static int EventGroup = 240000;

        public static String EventGroupId(int eventId)
        {
            return String.Format("${0}", eventId + EventGroup);
        }
    }
}
