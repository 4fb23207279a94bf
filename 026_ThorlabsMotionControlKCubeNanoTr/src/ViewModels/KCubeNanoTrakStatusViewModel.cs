/*
 * Presents a K-Cube NanoTrak's status and keeps its range selector and IO1 (SMA) reading text in
 * step with the device. Each status snapshot passed to UpdateStatus feeds rolling averages for
 * circle position and readings, drives the bar from the relative reading, and moves the range
 * selector without echoing the change back. When the user picks a range, the change arrives
 * through the selector's ItemSelectedEvent and is sent to the model with SetTIARange, but only
 * while connected. SetDisplayModes sets the IO1 units, the unit label and the feedback source, and
 * UpdateDisplay then formats the reading from those values.
 */
using System;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public class KCubeNanoTrakStatusViewModel : NanoTrakStatusBaseViewModel<KCubeNanoTrakModel, KCubeNanoTrakStatus>
    {
        /// <summary>
        /// Shared range selector. It stays null when the view model is built from a status alone,
        /// so Range, RangeIndex and RangeLimit only work after the first constructor.
        /// </summary>
        private readonly KCubeRangeViewModel _range;

        private HighVoltageIOSettingsSettings.FeedbackSources _feedbackSource;
        private HighVoltageIOSettingsSettings.IO1Units _IO1Units;
        private bool _isScanning;
        private string _io1ModeUnits;

        public KCubeNanoTrakStatusViewModel(ConnectionState connectionState, KCubeNanoTrakModel nanoTrak, KCubeRangeViewModel range)
            : base(connectionState, nanoTrak)
        {
            _range = range;

            // Subscribing here is what lets a user's range pick reach the device.
            _range.ItemSelectedEvent += RangeOnItemSelectedEvent;
        }

        public KCubeNanoTrakStatusViewModel(KCubeNanoTrakStatus status)
            : base(status)
        {
        }

        protected override int RangeIndex
        {
            get
            {
                return Range.RangeIndex;
            }
        }

        protected override string RangeLimit
        {
            get
            {
                return Range.RangeLimit;
            }
        }

        public KCubeRangeViewModel Range
        {
            get
            {
                return _range;
            }
        }

        /// <summary>
        /// _valid is refreshed for every snapshot, but the rest runs only when the snapshot is
        /// valid and differs from the current Status.
        /// </summary>
        public override void UpdateStatus(KCubeNanoTrakStatus status)
        {
            _valid = status.Valid;

            if (!status.Equals(Status) && status.Valid)
            {
                // Both flags compare against the previous Status, so they must be computed before
                // Status is replaced below.
                bool changeStatus = status.Status != (Status.Status);
                bool clearReading = status.Reading.SelectedRange != Status.Reading.SelectedRange;

                Status = status;

                // While IsSliderBusy is true, the device's circle diameter is not pushed to the
                // slider.
                if (!IsSliderBusy)
                {
                    SetCircleDiameter(status.CircleDiameter, false);
                }

                // setValue is false, so following the device's range does not raise
                // ItemSelectedEvent and send SetTIARange straight back.
                Range.SetSelectedItem((GenericNanoTrakCLI.ControlParameters.KTIARangeParameters.KTIARange)Status.Reading.SelectedRange, false);

                XPositionRollingAverage.AddValue(Status.CirclePosition.HPosition);
                YPositionRollingAverage.AddValue(Status.CirclePosition.VPosition);
                AbsoluteReadingRollingAverage.AddValue(Status.Reading.AbsoluteReading);
                // After a range change the relative average restarts, so readings taken on the old
                // range are not averaged with new ones.
                if (clearReading)
                {
                    RelativeReadingRollingAverage.Reset();
                }

                RelativeReadingRollingAverage.AddValue(Status.Reading.RelativeReading);
                // The average is scaled down by 100, e.g. an average of 45 sets the bar to 0.45.
                Bar.SetBarValue(RelativeReadingRollingAverage.Average / 100);
                UpdateStatus(changeStatus);
            }
        }

        #region RangeManagement

        private void RangeOnItemSelectedEvent(object sender, KCubeRangeViewModel.SelectedRangeEventArgs selectedRangeEventArgs)
        {
            // Without a model or connection, a range pick only changes the selector's own state.
            if (null != _nanoTrak && Connected)
            {
                _nanoTrak.SetTIARange(selectedRangeEventArgs.SelectedItem);
            }
        }

        #endregion

        #region Feedback Sources

        public HighVoltageIOSettingsSettings.FeedbackSources FeedbackSource
        {
            get
            {
                return _feedbackSource;
            }

            set
            {
                _feedbackSource = value;

                // IsTIAFeedback and IsIO1Feedback are derived from the source, so they are
                // re-announced with it.
                RaisePropertyChanged(() => FeedbackSource);
                RaisePropertyChanged(() => IsTIAFeedback);
                RaisePropertyChanged(() => IsIO1Feedback);
                UpdateDisplay();
            }
        }

        public bool IsTIAFeedback
        {
            get
            {
                return _feedbackSource == HighVoltageIOSettingsSettings.FeedbackSources.TIABoard;
            }
        }

        public bool IsIO1Feedback
        {
            get
            {
                // Any source other than TIABoard counts as IO1 feedback, so this is always the
                // inverse of IsTIAFeedback.
                return _feedbackSource != HighVoltageIOSettingsSettings.FeedbackSources.TIABoard;
            }
        }

        public void SetDisplayModes(HighVoltageIOSettingsSettings.FeedbackSources feedbackSource, IOBaseSettings.PowerInputUnits inputUnits, HighVoltageIOSettingsSettings.IO1Units smaUnits, string smaUnitUnits, double userIO1Factor)
        {
            // Each setter below calls UpdateDisplay, so the display refreshes before
            // SmaPercentageFactor is set. Feedback sources not listed in the switch leave the
            // factor unchanged.
            SetDisplayModes(inputUnits, userIO1Factor);

            IO1Mode = smaUnits;
            IO1ModeUnits = smaUnitUnits;
            FeedbackSource = feedbackSource;

            switch (FeedbackSource)
            {
                case HighVoltageIOSettingsSettings.FeedbackSources.IO1_0_150VBNC:
                    // Percent display is reading / factor * 100, so with 5.0 a reading of 2.5
                    // shows 50 %.
                    SmaPercentageFactor = 5.0;
                    break;

                case HighVoltageIOSettingsSettings.FeedbackSources.TIABoard:
                    SmaPercentageFactor = 1.0;
                    break;
            }
        }


        public HighVoltageIOSettingsSettings.IO1Units IO1Mode
        {
            get
            {
                return _IO1Units;
            }

            set
            {
                _IO1Units = value;

                RaisePropertyChanged(() => IO1Mode);
                RaisePropertyChanged(() => IsVoltage);
                RaisePropertyChanged(() => IsPercentage);
                RaisePropertyChanged(() => IsUser);
                UpdateDisplay();
            }
        }

        public string IO1ModeUnits
        {
            get
            {
                return _io1ModeUnits;
            }

            set
            {
                _io1ModeUnits = value;
                RaisePropertyChanged(() => IO1ModeUnits);
            }
        }

        /// <summary>
        /// Works like a radio button: assigning false does nothing, and assigning true switches
        /// IO1Mode, whose setter re-announces all three flags.
        /// </summary>
        public bool IsVoltage
        {
            get
            {
                return _IO1Units == HighVoltageIOSettingsSettings.IO1Units.Volts;
            }

            set
            {
                if (value)
                {
                    IO1Mode = HighVoltageIOSettingsSettings.IO1Units.Volts;
                }
            }
        }

        public bool IsPercentage
        {
            get
            {
                return _IO1Units == HighVoltageIOSettingsSettings.IO1Units.Percent;
            }

            set
            {
                if (value)
                {
                    IO1Mode = HighVoltageIOSettingsSettings.IO1Units.Percent;
                }
            }
        }

        public bool IsUser
        {
            get
            {
                return _IO1Units == HighVoltageIOSettingsSettings.IO1Units.User;
            }

            set
            {
                if (value)
                {
                    IO1Mode = HighVoltageIOSettingsSettings.IO1Units.User;
                }
            }
        }

        public override bool UpdateDisplay()
        {
            // When the base call returns true, this method returns true at once and leaves the IO1
            // strings untouched.
            if (base.UpdateDisplay())
            {
                return true;
            }

            switch (_IO1Units)
            {
                case HighVoltageIOSettingsSettings.IO1Units.Volts:
                    SMAReadingStr = String.Format("{0:0.0000000} V", AbsoluteReading);
                    break;

                case HighVoltageIOSettingsSettings.IO1Units.Percent:
                    SMAReadingStr = String.Format("{0:0.0000000} %", AbsoluteReading / SmaPercentageFactor * 100);
                    break;

                case HighVoltageIOSettingsSettings.IO1Units.User:
                    // User mode scales by SmaUserFactor instead of 100, e.g. reading 1.0, factor
                    // 5.0 and user factor 10 give "2.000" plus the IO1ModeUnits label.
                    SMAReadingStr = String.Format("{0:0.000} {1}", AbsoluteReading / SmaPercentageFactor * SmaUserFactor, IO1ModeUnits);
                    break;
            }

            // While scanning, SMAReadingStr is still computed, but the absolute reading text and
            // the tooltip are replaced by scan messages.
            if (IsScanning)
            {
                AbsoluteReadingStr = "Scanning";
                SMATooltip = "Device is performing a scan";
            }
            else
            {
                SMATooltip = String.Format("IO1 Reading: {0}", SMAReadingStr);
            }

            return false;
        }

        public bool IsScanning
        {
            get
            {
                return _isScanning;
            }

            set
            {
                _isScanning = value;
                RaisePropertyChanged(() => IsScanning);
                // Refreshing here makes the scan text appear or clear as soon as the flag changes.
                UpdateDisplay();
            }
        }
        #endregion
    }
}
