/*
 * Handler signature that passes the sender and an Int16 channel number.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public delegate void MonitorBlocksAvailableDelegate(object sender, Int16 channel);
}
