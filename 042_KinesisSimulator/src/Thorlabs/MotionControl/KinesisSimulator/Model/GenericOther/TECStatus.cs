using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// TEC status word: each bool property maps to one bit of the inherited Status, while the
    /// currents and temperatures sit beside it as separate fields.
    /// </summary>
    public class TECStatus : StatusBase
    {
        #region Constants

        /// <summary>
        /// The channel enabled bit mask.
        /// </summary>
        private const UInt32 ChannelEnabledMask = 0x00000001;

        /// <summary>
        /// The TAct mode bit mask.
        /// </summary>
        private const UInt32 IsDisplayTActMask = 0x00000010;

        /// <summary>
        /// The TSet mode bit mask.
        /// </summary>
        private const UInt32 IsDisplayTSetMask = 0x00000020;

        /// <summary>
        /// The ITec mode bit mask.
        /// </summary>
        private const UInt32 IsDisplayITecMask = 0x00000040;

        /// <summary>
        /// The TDelta mode bit mask.
        /// </summary>
        private const UInt32 IsDisplayTDeltaMask = 0x00000080;

        /// <summary>
        /// The error bit mask.
        /// </summary>
        private const UInt32 IsErrorMask = 0x40000000;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TECStatus"/> class.
        /// </summary>
        public TECStatus()
        {
            // Sets the enable bit and clears the error bit, then caps current at 1000.
            ChannelEnabled = true;
            IsError = false;
            MaxCurrent = 1000;
        }

        /// <summary>
        /// Copies only the status bits; currents, temperatures, device type and max current keep
        /// their defaults.
        /// </summary>
        public TECStatus(TECStatus status)
        {
            Status = status.Status;
        }
        #endregion

        #region Properties

        public Int16 ActualCurrent { get; set; }
        public Int16 ActualTemperature { get; set; }
        public Int16 SetTemperature { get; set; }
        public TEC_DeviceTypes DeviceType { get; set; }
        public Int16 MaxCurrent { get; set; }

        /// <summary>
        /// The four display flags are independent bits; SimulateDisplayMode sets exactly one of
        /// them at a time.
        /// </summary>
        public bool IsDisplayTAct
        {
            get { return IsSet(IsDisplayTActMask); }
            set { Set(IsDisplayTActMask, value); }
        }

        public bool IsDisplayTSet
        {
            get { return IsSet(IsDisplayTSetMask); }
            set { Set(IsDisplayTSetMask, value); }
        }

        public bool IsDisplayTDelta
        {
            get { return IsSet(IsDisplayTDeltaMask); }
            set { Set(IsDisplayTDeltaMask, value); }
        }

        public bool IsDisplayITec
        {
            get { return IsSet(IsDisplayITecMask); }
            set { Set(IsDisplayITecMask, value); }
        }

        public bool IsError
        {
            get { return IsSet(IsErrorMask); }
            set { Set(IsErrorMask, value); }
        }

        #endregion

        #region ChannelStatus       

        /// <summary>
        /// Gets or sets a value indicating whether channel is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the channel is Enabled; otherwise, <c>false</c>.
        /// </value>
        public bool ChannelEnabled
        {
            get { return IsSet(ChannelEnabledMask); }
            set { Set(ChannelEnabledMask, value); }
        }

        #endregion
    }
}
