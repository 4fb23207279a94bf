/*
 * Turns each NanoTrak status snapshot into display state. UpdateStatus takes only valid, changed
 * snapshots. It moves the circle diameter unless the slider is busy and mirrors the device's range
 * in the shared range selector. It also feeds positions and readings into rolling averages, and
 * the relative average drives the bar. Choosing a range in that selector reaches
 * RangeOnItemSelectedEvent, which sends the TIA range to the device while connected.
 * SetDisplayModes sets the SMA unit, the base display modes and the feedback source, then the
 * percentage factor that UpdateDisplay uses to format the SMA reading.
 */
using System;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    public class NanoTrakStatusViewModel : NanoTrakStatusBaseViewModel<NanoTrakModel, NanoTrakStatus>
    {
        /// <summary>
        /// Only the first constructor sets this, so Range, RangeIndex, RangeLimit and UpdateStatus
        /// need an instance built with a connection and a range selector.
        /// </summary>
        private readonly RangeViewModel _range;
        private IOSettingsSettings.FeedbackSources _feedbackSource;
        private IOSettingsSettings.SMAUnits _smaUnits;

        public NanoTrakStatusViewModel(ConnectionState connectionState, NanoTrakModel nanoTrak, RangeViewModel range) : base(connectionState, nanoTrak)
        {
            _range = range;
            // The subscription lets a range picked in the selector reach the device through
            // SetTIARange.
            _range.ItemSelectedEvent += RangeOnItemSelectedEvent;
        }

        /// <summary>
        /// Builds a status-only instance with no range selector and no event subscription.
        /// </summary>
        public NanoTrakStatusViewModel(NanoTrakStatus status) : base(status)
        {
        }

        public RangeViewModel Range
        {
            get { return _range; }
        }

        protected override int RangeIndex
        {
            get { return Range.RangeIndex; }
        }

        protected override string RangeLimit
        {
            get { return Range.RangeLimit; }
        }

        public IOSettingsSettings.SMAUnits SMAMode
        {
            get { return _smaUnits; }
            // Raises changes for all three unit flags so that each bound radio button refreshes,
            // then reformats the SMA reading in the new unit.
            set
            {
                _smaUnits = value;
                RaisePropertyChanged(() => SMAMode);
                RaisePropertyChanged(()=>IsVoltage);
                RaisePropertyChanged(() => IsPercentage);
                RaisePropertyChanged(() => IsUser);
                UpdateDisplay();
            }
        }

        public bool IsVoltage
        {
            get { return _smaUnits == IOSettingsSettings.SMAUnits.Voltage; }
            // Setting false is ignored; the newly checked button's setter changes the mode, which
            // clears this flag.
            set { if (value) { SMAMode = IOSettingsSettings.SMAUnits.Voltage; } }
        }

        public bool IsPercentage
        {
            get { return _smaUnits == IOSettingsSettings.SMAUnits.FullRange; }
            set { if (value) { SMAMode = IOSettingsSettings.SMAUnits.FullRange; } }
        }

        public bool IsUser
        {
            get { return _smaUnits == IOSettingsSettings.SMAUnits.UserDefined; }
            set { if (value) { SMAMode = IOSettingsSettings.SMAUnits.UserDefined; } }
        }

        public override void UpdateStatus(NanoTrakStatus status)
        {
            // Validity is stored even for invalid snapshots, but only valid snapshots that differ
            // from the current one reach the rest of this method.
            _valid = status.Valid;
            if (status.Equals(Status) == false && status.Valid)
            {
                // Both flags must be taken before Status is replaced, because they compare against
                // the previous snapshot.
                bool connectionChanged = status.Status != Status.Status;
                bool rangeChanged = status.Reading.SelectedRange != Status.Reading.SelectedRange;

                Status = status;
                if (IsSliderBusy == false)
                {
                    SetCircleDiameter(status.CircleDiameter, false);
                }
                // Passing false selects the matching element without raising ItemSelectedEvent, so
                // a device report is not sent back to the device as a new range.
                Range.SetSelectedItem(Status.Reading.SelectedRange, false);
                XPositionRollingAverage.AddValue(Status.CirclePosition.HPosition);
                YPositionRollingAverage.AddValue(Status.CirclePosition.VPosition);
                AbsoluteReadingRollingAverage.AddValue(Status.Reading.AbsoluteReading);
                // The relative average starts again on a range change, so readings taken under the
                // old range are not mixed with the new ones.
                if (rangeChanged)
                {
                    RelativeReadingRollingAverage.Reset();
                }

                RelativeReadingRollingAverage.AddValue(Status.Reading.RelativeReading);
                // The bar takes the relative average divided by 100, so an average of 50 sets it
                // to 0.5.
                Bar.SetBarValue((RelativeReadingRollingAverage.Average) / 100.0);

                RaisePropertyChanged(() => ChannelsEnabled);
                RaisePropertyChanged(() => ChannelsDisabled);
                base.UpdateStatus(connectionChanged);
            }
        }

        /// <summary>
        /// Whether the channels are enabled, for the enable LED; setting it true enables them, as
        /// setting Latch or Tracking sets that mode.
        /// </summary>
        public bool ChannelsEnabled
        {
            get { return Status.ChannelAEnabled; }
            // Channel A's enabled flag drives both LEDs. Setting this false does nothing;
            // disabling goes through ChannelsDisabled.
            set { if (value && _nanoTrak != null && Connected) { _nanoTrak.EnableDevice(); } }
        }

        /// <summary>
        /// Whether the channels are disabled, for the disable LED; setting it true disables them.
        /// </summary>
        public bool ChannelsDisabled
        {
            get { return !Status.ChannelAEnabled; }
            set { if (value && _nanoTrak != null && Connected) { _nanoTrak.DisableDevice(); } }
        }

        private void RangeOnItemSelectedEvent(object sender, RangeViewModel.SelectedRangeEventArgs selectedRangeEventArgs)
        {
            // Selections made with no device or while disconnected only change the display.
            if (_nanoTrak != null && Connected)
            {
                _nanoTrak.SetTIARange(selectedRangeEventArgs.SelectedItem);
            }
        }


        public IOSettingsSettings.FeedbackSources FeedbackSource
        {
            get { return _feedbackSource; }
            set
            {
                _feedbackSource = value;
                RaisePropertyChanged(() => FeedbackSource);
                RaisePropertyChanged(() => IsTIAFeedback);
                RaisePropertyChanged(() => IsSMAFeedback);
                UpdateDisplay();
            }
        }

        public bool IsTIAFeedback {  get { return _feedbackSource == IOSettingsSettings.FeedbackSources.TIA; } }
        /// <summary>
        /// Every source other than TIA counts as SMA feedback, including each BNC range.
        /// </summary>
        public bool IsSMAFeedback { get { return _feedbackSource != IOSettingsSettings.FeedbackSources.TIA; } }

        /// <summary>
        /// The feedback source is applied after the unit and base modes. SmaPercentageFactor is set
        /// last, after the FeedbackSource setter has already redrawn the display.
        /// </summary>
        public void SetDisplayModes(IOSettingsSettings.FeedbackSources feedbackSource, IOBaseSettings.PowerInputUnits inputUnits, IOSettingsSettings.SMAUnits smaUnits, double userSMAFactor)
        {
            SMAMode = smaUnits;
            SetDisplayModes(inputUnits, userSMAFactor);
            FeedbackSource = feedbackSource;

            // The factor is the source's full-scale voltage: BNC_5V gives 5, and TIA and BNC_1V
            // both give 1. A source not listed here keeps the previous factor.
            switch (FeedbackSource)
            {
                case IOSettingsSettings.FeedbackSources.TIA:
                    SmaPercentageFactor = 1;
                    break;
                case IOSettingsSettings.FeedbackSources.BNC_10V:
                    SmaPercentageFactor = 10;
                    break;
                case IOSettingsSettings.FeedbackSources.BNC_5V:
                    SmaPercentageFactor = 5;
                    break;
                case IOSettingsSettings.FeedbackSources.BNC_2V:
                    SmaPercentageFactor = 2;
                    break;
                case IOSettingsSettings.FeedbackSources.BNC_1V:
                    SmaPercentageFactor = 1;
                    break;
            }
        }


        public override bool UpdateDisplay()
        {
            // A true result from the base means it has handled the display, so the SMA text is
            // left unchanged and true is passed on.
            if (base.UpdateDisplay())
            {
                return true;
            }

            switch (_smaUnits)
            {
                case IOSettingsSettings.SMAUnits.Voltage :
                    SMAReadingStr = String.Format("{0:0.0000000} V", AbsoluteReading);
                    break;
                case IOSettingsSettings.SMAUnits.FullRange :
                    // A reading of 2.5 with a factor of 5 gives 2.5 / 5 * 100 = 50 %.
                    SMAReadingStr = String.Format("{0:0.0000000} %", AbsoluteReading/SmaPercentageFactor*100);
                    break;
                case IOSettingsSettings.SMAUnits.UserDefined :
                    // A reading of 2.5, a factor of 5 and a user factor of 10 give 2.5 / 5 * 10,
                    // shown as "5.000 User".
                    SMAReadingStr = String.Format("{0:0.000} User", AbsoluteReading / SmaPercentageFactor * SmaUserFactor);
                    break;
            }
            SMATooltip = String.Format("SMA Reading: {0}", SMAReadingStr);
            return false;
        }
    }
}
