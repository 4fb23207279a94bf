/*
 * Fixes the KST201 variant of the stepper cube, passing type ID 26, its description and the
 * "KST201" model code to KCubeStepperMotor, which supplies all behaviour.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeStepperMotor2 : KCubeStepperMotor
    {
        public const int DEVICE_TYPE_ID = 26;
        public const string DEVICE_DESCRIPTION = "KST201 Stepper Drive";

        public KCubeStepperMotor2(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareRevision) 
            : base(definition, simulationTypeID, deviceID, serialNumber, DEVICE_DESCRIPTION, DEVICE_TYPE_ID, "KST201", hardwareRevision)
        {
        }
    }
}
