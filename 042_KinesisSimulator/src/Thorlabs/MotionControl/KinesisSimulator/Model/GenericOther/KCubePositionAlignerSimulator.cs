/*
 * Simulates a position-aligner controller on top of QuadSimulator. InitializeSimulation stores
 * trigger, digital output and closed-loop position defaults before the base initialization runs.
 * OverrideStatus sets or clears the two trigger status bits from the stored trigger configuration
 * and the current readings, comparing readings with percentages of the full-scale range.
 * SimulateClosedLoopPosition copies the stored closed-loop target into the current position and,
 * in closed-loop mode, passes it to SetTargetOutput.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    using System.Linq;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

    /// <summary>
    /// Parameter blocks are read from and written to GenericQuad by sub-parameter code alone, with
    /// no channel key.
    /// </summary>
    public class KCubePositionAlignerSimulator : QuadSimulator
    {
        #region Constructors

        public KCubePositionAlignerSimulator(long deviceID, int deviceType, byte deviceAddress, KCubePositionAligner genericQuad)
            : base(deviceID, deviceType, deviceAddress, genericQuad)
        {
        }

        #endregion
        #region Methods

        /// <summary>
        /// Stores the defaults, then returns the base result. Both triggers start disabled, with a
        /// sum window of 10 to 90 percent and a difference threshold of 90 percent, as
        /// OverrideStatus interprets them.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            this.GenericQuad.UpdateData(DeviceConstants.SubParameters.ParameterF,
                new QD_TrigIOConfig
                {
                    trig1Mode = QD_TriggerModes.QD_TriDisabled,
                    trig1Polarity = QD_TrigPolarity.QD_TrigPol_High,
                    trig1SumMin = 10,
                    trig1SumMax = 90,
                    trig1DiffThreshold = 90,
                    trig2Mode = QD_TriggerModes.QD_TriDisabled,
                    trig2Polarity = QD_TrigPolarity.QD_TrigPol_High,
                    trig2SumMin = 10,
                    trig2SumMax = 90,
                    trig2DiffThreshold = 90,
                    reserved = string.Empty
                });

            this.GenericQuad.UpdateData(DeviceConstants.SubParameters.Parameter10,
                new QD_DigOutputs { digitalOutputss = 0, reserved = string.Empty });

            this.GenericQuad.UpdateData(DeviceConstants.SubParameters.Parameter1D,
                new QD_CloseLoopPosition { _x = 0, _y = 0 });

            this.GenericQuad.UpdateData(DeviceConstants.Getters.GDU_controller_time_utc_Message, DeviceAddress, (ushort)2);

            return base.InitializeSimulation(deviceID);
        }

        /// <summary>
        /// The percentage is applied to the type's maximum in int arithmetic, so the product does
        /// not overflow short. For example, 32767 * 90 / 100 = 29490, and only values below that
        /// pass.
        /// </summary>
        private bool IsLessThan(short value, short percentage)
        {
            return value < (short)(short.MaxValue * percentage / 100);
        }

        /// <summary>
        /// ushort variant: 65535 * 90 / 100 = 58981 after integer division.
        /// </summary>
        private bool IsLessThan(ushort value, short percentage)
        {
            return value < (ushort)(ushort.MaxValue * percentage / 100);
        }

        /// <summary>
        /// The comparison is strict: with 10 percent the bound is 65535 * 10 / 100 = 6553, so a sum
        /// of exactly 6553 does not pass.
        /// </summary>
        private bool IsGreaterThan(ushort value, short percentage)
        {
            return value > (ushort)(ushort.MaxValue * percentage / 100);
        }

        /// <summary>
        /// The trigger bits change only when both the trigger configuration and the digital outputs
        /// are stored. Trigger 1 drives bit 0x00100000 and trigger 2 drives bit 0x00200000. Trigger
        /// modes not listed leave their bit unchanged.
        /// </summary>
        protected override QuadStatus OverrideStatus(QuadStatus status)
        {
            var settings = this.GenericQuad.RetrieveData<QD_TrigIOConfig>(DeviceConstants.SubParameters.ParameterF);
            var dioutput = this.GenericQuad.RetrieveData<QD_DigOutputs>(DeviceConstants.SubParameters.Parameter10);

            if (settings.HasValue && dioutput.HasValue)
            {
                switch (settings.Value.trig1Mode)
                {
                    case QD_TriggerModes.QD_TriDisabled:
                        status.ClearBit(0x00100000);
                        break;
                    case QD_TriggerModes.QD_TrigOut_GPO:
                        // GPO mode mirrors bit 0 of the stored digital outputs for trigger 1, and
                        // bit 1 for trigger 2.
                        status.Set(0x00100000, ((((int)dioutput.Value.digitalOutputss) & 1) == 1));
                        break;
                    case QD_TriggerModes.QD_TrigOut_Diff:
                        // The bit is set when either axis difference falls below the threshold
                        // percentage of short.MaxValue.
                        status.Set(0x00100000, (IsLessThan(status.PosDifferenceX, settings.Value.trig1DiffThreshold) || IsLessThan(status.PosDifferenceY, settings.Value.trig1DiffThreshold)));
                        break;
                    case QD_TriggerModes.QD_TrigOut_Sum:
                        // The bit is set when the sum lies strictly inside the window. With the
                        // defaults of 10 and 90 percent, that means above 6553 and below 58981.
                        status.Set(0x00100000, (IsLessThan(status.Sum, settings.Value.trig1SumMax) && IsGreaterThan(status.Sum, settings.Value.trig1SumMin)));
                        break;
                    case QD_TriggerModes.QD_TrigOut_SumDiff:
                        // The bit is set when either the difference test or the sum-window test
                        // holds.
                        status.Set(0x00100000, IsLessThan(status.PosDifferenceX, settings.Value.trig1DiffThreshold) || IsLessThan(status.PosDifferenceY, settings.Value.trig1DiffThreshold) ||
                            (IsLessThan(status.Sum, settings.Value.trig1SumMax) && IsGreaterThan(status.Sum, settings.Value.trig1SumMin)));
                        break;
                }

                switch (settings.Value.trig2Mode)
                {
                    case QD_TriggerModes.QD_TriDisabled:
                        status.ClearBit(0x00200000);
                        break;
                    case QD_TriggerModes.QD_TrigOut_GPO:
                        status.Set(0x00200000, ((((int)dioutput.Value.digitalOutputss) & 2) == 2));
                        break;
                    case QD_TriggerModes.QD_TrigOut_Diff:
                        status.Set(0x00200000, (IsLessThan(status.PosDifferenceX, settings.Value.trig2DiffThreshold) || IsLessThan(status.PosDifferenceY, settings.Value.trig2DiffThreshold)));
                        break;
                    case QD_TriggerModes.QD_TrigOut_Sum:
                        status.Set(0x00200000, (IsLessThan(status.Sum, settings.Value.trig2SumMax) && IsGreaterThan(status.Sum, settings.Value.trig2SumMin)));
                        break;
                    case QD_TriggerModes.QD_TrigOut_SumDiff:
                        status.Set(0x00200000, IsLessThan(status.PosDifferenceX, settings.Value.trig2DiffThreshold) || IsLessThan(status.PosDifferenceY, settings.Value.trig2DiffThreshold) ||
                            (IsLessThan(status.Sum, settings.Value.trig2SumMax) && IsGreaterThan(status.Sum, settings.Value.trig2SumMin)));
                        break;
                }

            }
            return Status;
        }

        /// <summary>
        /// When a closed-loop target is stored, it becomes the current closed-loop position. In
        /// closed-loop mode its X and Y go to SetTargetOutput, together with the sum simulator's
        /// current target output. Returns true whether or not a target was stored.
        /// </summary>
        public override bool SimulateClosedLoopPosition()
        {
            var parameter = this.GenericQuad.RetrieveData<QD_CloseLoopPosition>(DeviceConstants.SubParameters.Parameter1D);

            if (parameter.HasValue)
            {
                this._CurrentClosedLoopPosition = parameter.Value;
                if (this.Status.IsClosedLoop)

                    SetTargetOutput(this._CurrentClosedLoopPosition._x, this._CurrentClosedLoopPosition._y, (ushort)this._outputSimulatorSum.CurrentSimulationData.TargetOutput);
            }
            return true;
        }
        #endregion
    }
}
