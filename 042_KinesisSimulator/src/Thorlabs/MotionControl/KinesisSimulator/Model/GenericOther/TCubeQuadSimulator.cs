/*
 * TCubeQuadSimulator binds QuadSimulator to a TCubeQuad device, and its InitializeSimulation
 * defers entirely to the base seeding and output simulation.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class TCubeQuadSimulator : QuadSimulator
    {
        public TCubeQuadSimulator(long deviceID, int deviceType, byte deviceAddress, TCubeQuad genericQuad) : base(deviceID, deviceType, deviceAddress, genericQuad) { }

        public override bool InitializeSimulation(long deviceID)
        {
            return base.InitializeSimulation(deviceID);
        }
    }
}
