/*
 * Simulates a K-Cube piezo channel. Initialization seeds the default I/O, panel, trigger and power
 * records into the device's data store before running the base initialization. Voltage conversion
 * maps the 0–32767 output code onto the voltage limit held in the stored I/O settings, so changing
 * that record rescales both directions.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class KCubePiezoSimulator : PiezoSimulator
    {
        #region Constructors

        public KCubePiezoSimulator(long deviceID, int deviceType, byte deviceAddress, GenericPiezoDevice genericPiezo)
            : base(deviceID, deviceType, deviceAddress, genericPiezo)
        { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Every record is stored before the base initialization runs. Note that maxTravel is
        /// stored under the strain-gauge reference getter here.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, short defaultMaxVoltage, short maxTravel, short? integrationFactor = null)
        {
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TSG_REFERENCE, DeviceAddress, maxTravel);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress, new PiezoTPZIO
            {
                VoltageLimit = VoltageLimits.VoltageLimit_75,
                HunAnalogueInput = HubInputs.External_SMA
            });

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_KCUBEMMIPARAMS, DeviceAddress,
                new PiezoMMI
                {
                    DispIntensity = 75,
                    DisplayTimeout = 10,
                    DisplayDimIntensity = 2,
                    JoystickSense = MMIJoystickSense.Forward,
                    Mode = MMIMode.Jog,
                    Preset1 = 0,
                    Preset2 = 0,
                    Step = 327,
                    VoltageRange = MMIVoltageRange.Medium
                });

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_KCUBETRIGIOCONFIG, DeviceAddress,
                new PiezoTrigger
                {
                    Trig1Mode = TriggerMode.Trig_Disabled,
                    Trig1Polarity = TrigPolarity.Trig_Forward,
                    Trig2Mode = TriggerMode.Trig_Disabled,
                    Trig2Polarity = TrigPolarity.Trig_Forward,
                    reserved = ""
                });

            GenericPiezo.UpdateData(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceAddress, (ushort)2);

            return base.InitializeSimulation(deviceID, defaultMaxVoltage, maxTravel, integrationFactor);
        }

        /// <summary>
        /// Converts an output code to volts, scaled by the stored voltage limit and clamped to [0,
        /// limit]. For example, 16384 at the 75 V limit gives 16384 × 75 / 32767 ≈ 37.50 V. A
        /// negative code gives 0, and 40000 gives 75.
        /// </summary>
        public override decimal ToVoltage(int voltage)
        {
            var ioSettings = GenericPiezo.RetrieveData<PiezoTPZIO>(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress);
            // With no I/O settings stored there is no scale to apply, so the result is 0.
            if (ioSettings == null)
            {
                return 0;
            }

            decimal maxVoltage = MaxVoltage(ioSettings.Value.VoltageLimit);
            // An unrecognised limit maps to 0, and 0 V is returned rather than scaling by zero.
            if (maxVoltage == 0)
            {
                return 0;
            }
            return Math.Min(Math.Max((decimal)voltage * maxVoltage / 32767, decimal.Zero), maxVoltage);
        }

        /// <summary>
        /// Inverse of ToVoltage, clamped to 0..32767 and truncated by the int cast. For example,
        /// 37.5 V at the 75 V limit gives 37.5 × 32767 / 75 = 16383.5, which becomes 16383.
        /// </summary>
        public override int FromVoltage(decimal voltage)
        {
            var ioSettings = GenericPiezo.RetrieveData<PiezoTPZIO>(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress);
            if (ioSettings == null)
            {
                return 0;
            }

            decimal maxVoltage = MaxVoltage(ioSettings.Value.VoltageLimit);
            // This check also keeps the division below from dividing by zero when the limit is
            // unrecognised.
            if (maxVoltage == 0)
            {
                return 0;
            }
            return (int)Math.Min(Math.Max(voltage * 32767 / maxVoltage, decimal.Zero), 32767);
        }

        #endregion

        #region Protected Properties

        protected override decimal LUTtimeDivisor
        {
            get { return 4; }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Maps each of the three known limits to its volts. Any other value gives 0, which both
        /// conversions treat as "return 0".
        /// </summary>
        private static decimal MaxVoltage(VoltageLimits voltageLimit)
        {
            switch (voltageLimit)
            {
                case VoltageLimits.VoltageLimit_75:
                    return 75;
                case VoltageLimits.VoltageLimit_100:
                    return 100;
                case VoltageLimits.VoltageLimit_150:
                    return 150;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
