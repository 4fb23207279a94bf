/*
 * Lets a simulator handle an EEPROM-parameters command passed as a DeviceConstants.Commands value.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public interface IEEPROMParamsSimulator
    {
        bool EEPROMParams(DeviceConstants.Commands cmd);
    }
}
