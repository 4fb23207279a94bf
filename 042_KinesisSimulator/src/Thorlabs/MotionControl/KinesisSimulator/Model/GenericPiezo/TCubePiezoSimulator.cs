/*
 * Adapts PiezoSimulator to a T-Cube. It seeds maximum travel and IO settings at start-up and
 * converts between raw output counts and volts using the voltage limit stored in those settings.
 * Both conversions read the settings on every call, so a change to the stored limit takes effect
 * at once. Both return 0 when no settings are stored or the limit is not one of the three handled.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public class TCubePiezoSimulator : PiezoSimulator
    {
        public TCubePiezoSimulator(long deviceID, int deviceType, byte deviceAddress, GenericPiezoDevice genericPiezo)
            : base(deviceID, deviceType, deviceAddress, genericPiezo)
        {
        }

        public override bool InitializeSimulation(long deviceID, short defaultMaxVoltage, short maxTravel, short? integrationFactor=null)
        {
            // Both entries are stored before the base call, so the IO settings exist by the time
            // base initialization runs.
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceAddress, maxTravel, true);
            // The stored voltage limit starts at 75 V.
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress, new PiezoTPZIO() { VoltageLimit = VoltageLimits.VoltageLimit_75, HunAnalogueInput = HubInputs.External_SMA }, true);
            return base.InitializeSimulation(deviceID, defaultMaxVoltage, maxTravel, integrationFactor);
        }

        /// <summary>
        /// Scales a count by limit/32767 and clamps the result to 0..limit. At the 75 V limit,
        /// 16384 gives 16384 × 75 / 32767 ≈ 37.50 V, and any negative count gives 0.
        /// </summary>
        public override decimal ToVoltage(Int32 voltage)
        {
            var ioSettings = GenericPiezo.RetrieveData<PiezoTPZIO>(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress);
            if (ioSettings == null)
            {
                return 0;
            }
            switch(ioSettings.Value.VoltageLimit)
            {
                case VoltageLimits.VoltageLimit_75:
                return Math.Min(Math.Max((decimal)voltage * (decimal)75 / (decimal)32767, 0), (decimal)75);

                case VoltageLimits.VoltageLimit_100:
                return Math.Min(Math.Max((decimal)voltage * (decimal)100 / (decimal)32767, 0), (decimal)100);

                case VoltageLimits.VoltageLimit_150:
                return Math.Min(Math.Max((decimal)voltage * (decimal)150 / (decimal)32767, 0), (decimal)150);

                default:
                return 0;
            }
        }

        /// <summary>
        /// Inverse of ToVoltage, clamped to 0..32767. The int cast truncates, so 37.5 V at the 75 V
        /// limit gives 16383.5 and returns 16383.
        /// </summary>
        public override int FromVoltage(decimal voltage)
        {
            var ioSettings = GenericPiezo.RetrieveData<PiezoTPZIO>(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress);
            if (ioSettings == null)
            {
                return 0;
            }
            switch (ioSettings.Value.VoltageLimit)
                {
                case VoltageLimits.VoltageLimit_75:
                return (int)Math.Min(Math.Max(voltage * (decimal)32767 / 75, 0), (decimal)32767);

                case VoltageLimits.VoltageLimit_100:
                return (int)Math.Min(Math.Max(voltage * (decimal)32767 / 100, 0), (decimal)32767);

                case VoltageLimits.VoltageLimit_150:
                return (int)Math.Min(Math.Max(voltage * (decimal)32767 / 150, 0), (decimal)32767);

                default:
                return 0;
            }
        }

        /// <summary>
        /// Supplies 4 wherever PiezoSimulator reads LUTtimeDivisor.
        /// </summary>
        protected override decimal LUTtimeDivisor => 4;
    }
}
