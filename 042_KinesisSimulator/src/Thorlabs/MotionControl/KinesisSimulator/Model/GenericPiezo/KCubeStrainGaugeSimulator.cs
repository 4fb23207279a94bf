/*
 * Simulates a K-Cube strain gauge channel. It seeds the default display, trigger and power records
 * into the device's data store, then runs the base strain-gauge initialization.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class KCubeStrainGaugeSimulator : StrainGaugeSimulator
    {
        #region Constructors

        public KCubeStrainGaugeSimulator(long deviceID, int deviceType, byte deviceAddress, GenericStrainGaugeDevice genericStrainGauge)
            : base(deviceID, deviceType, deviceAddress, genericStrainGauge)
        { }
        #endregion

        #region Public Methods

        /// <summary>
        /// The stored defaults are display intensity 75, timeout 10, dim 2, and both triggers
        /// disabled with forward polarity. The limits span the full Int16 range (−32768 to 32767),
        /// with 10 smoothing samples. All are written before the base initialization runs.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_TSG_DISPLAYSETTINGS, DeviceAddress, new StrainGaugeMMI
            {
                DispIntensity = 75,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            });

            GenericStrainGauge.UpdateData(DeviceConstants.Getters.PZ_GET_TSG_CONFIGPARAMS, DeviceAddress,
                new StrainGaugeTrigger
                {
                    Trig1Mode = TriggerMode.Trig_Disabled,
                    Trig1Polarity = TrigPolarity.Trig_Forward,
                    Trig2Mode = TriggerMode.Trig_Disabled,
                    Trig2Polarity = TrigPolarity.Trig_Forward,
                    LowerLimit = -32768,
                    UpperLimit = 32767,
                    SmoothingSamples = 10,
                    reserved = ""
                });

            GenericStrainGauge.UpdateData(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceAddress, (ushort)2);

            return base.InitializeSimulation(deviceID);
        }

        #endregion
    }
}
