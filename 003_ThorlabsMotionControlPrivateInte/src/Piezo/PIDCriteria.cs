using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
}
