/*
 * Fixes the KST101 variant of the stepper cube: type ID 26, its description and the "KST101" model
 * code written into the simulator header, with all behaviour coming from KCubeStepperMotor.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeStepperMotor1 : KCubeStepperMotor
    {
        public const int DEVICE_TYPE_ID = 26;
        public const string DEVICE_DESCRIPTION = "KST101 Stepper Drive";

        public KCubeStepperMotor1(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareRevision) 
            : base(definition, simulationTypeID, deviceID, serialNumber, DEVICE_DESCRIPTION, DEVICE_TYPE_ID, "KST101", hardwareRevision)
        {
        }
    }
}
