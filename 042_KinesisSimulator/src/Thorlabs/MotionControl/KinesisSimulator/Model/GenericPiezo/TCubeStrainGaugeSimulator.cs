/*
 * A T-Cube strain gauge channel that takes all of its behaviour from StrainGaugeSimulator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class TCubeStrainGaugeSimulator : StrainGaugeSimulator
    {
        public TCubeStrainGaugeSimulator(long deviceID, int deviceType, byte deviceAddress, GenericStrainGaugeDevice genericStrainGauge) : base(deviceID, deviceType, deviceAddress, genericStrainGauge)
        {
        }

        #region Setup methods

        /// <summary>
        /// Delegates directly, so initialization is the same as in the base class.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            return base.InitializeSimulation(deviceID);
        }

        #endregion Setup methods
    }
}
