/*
 * Status for the position readout encoder: a position plus two status-word flags, channel enabled
 * and active, which the default constructor sets.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class PositionReadoutEncoderStatus : StatusBase
    {
        #region Fields

        private const uint IsActuatorFittedtMask = 0x0001;
        private const uint ChannelEnabledMask = 0x80000000;
        private const uint ActiveMask = 0x20000000;
        #endregion Fields

        #region Constructors

        public PositionReadoutEncoderStatus()
        {
            ChannelEnabled = true;
            IsActive = true;
        }

        /// <summary>
        /// Copies Position and the whole status word, so the copy keeps the source's flags rather
        /// than the defaults set by the default constructor.
        /// </summary>
        public PositionReadoutEncoderStatus(PositionReadoutEncoderStatus source)
        {
            Position = source.Position;
            Status = source.Status;
        }

        #endregion Constructors

        #region Properties

        public bool ChannelEnabled
        {
            get => IsSet(ChannelEnabledMask);
            set => Set(ChannelEnabledMask, value);
        }


        public bool IsActive
        {
            get => IsSet(ActiveMask);
            set => Set(ActiveMask, value);
        }

        public int Position { get; set; }

        #endregion Properties
    }
}
