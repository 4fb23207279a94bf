/*
 * Presents the state of a running sequence to WPF bindings. Connect subscribes to three events on
 * an ISequenceData source. Run-state events refresh the position, loop counters, state flags and
 * step log lists. Run-data events refresh the repeat settings, and timer events turn elapsed and
 * remaining times into text. Step-forward and step-back availability is recomputed after both
 * state and repeat-data events, using the last running state received. Public repeat and sequence
 * setters write through to the connected source, while the private Internal setters only store
 * values coming from it; Disconnect removes the handlers and drops the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Displays sequence data during a run
    /// </summary>
    public class RunningSequenceViewModel : ObservableObject
    {
        /// <summary>
        /// Threshold above which FormatTime switches from hh:mm:ss to a days-plus-hours:minutes
        /// layout.
        /// </summary>
        static readonly TimeSpan Time_24Hours = new TimeSpan(24,0,0);
        /// <summary>
        /// OnlyRaises when the final running state is set
        /// </summary>
        public event EventHandler<SequencerData.RunEventArgs> RunStateChanged;
        private string _elapsedRunTime;
        private string _elapsedCycleTime;
        private string _elapsedWaitTime;
        private string _remainingRunTime;
        private string _remainingCycleTime;
        private string _remainingWaitTime;
        private bool _waiting;

        private string _runState;

        private bool _repeatRun;
        private bool _repeatContinuously;
        private int _repeatCount;

        private int _loopCounter;
        private int _accumulatedLoopCounter;
        private int _runIndex;
        private string _runIndexStr;
        private int _maxIndex;
        private bool _running;
        private bool _runPaused;
        private bool _runPausing;
        private bool _resetTotalCycleCount;

        /// <summary>
        /// Last running state received from a run-state event; it is not exposed and is read only
        /// by UpdateStepOptions.
        /// </summary>
        private SequencerData.RunningState _runningState;

        private bool _canStepForward;
        private bool _canStepBack;

        private string _sequenceName;
        private string _sequencePath;
        private ObservableCollection<SequenceSimpleStepViewModel> _stepDetails;
        private ObservableCollection<SequenceDeviceStepViewModel> _stepDeviceDetails;

        /// <summary>
        /// Connected data source; null before Connect and after Disconnect, in which case the
        /// write-through setters only change local fields and UpdateRunTimes blanks every time
        /// string.
        /// </summary>
        private ISequenceData _sequenceData;

        /// <summary>
        /// Receives repeat settings from the source and stores them through the Internal setters,
        /// so the values are not written back to the source that just sent them.
        /// </summary>
        private void SequenceDataOnRunDataUpdated(object sender, SequencerData.RunDataArgs eventArgs)
        {
            RepeatRunInternal = eventArgs.RepeatRun;
            RepeatContinuouslyInternal = eventArgs.RepeatContinuously;
            RepeatCountInternal = eventArgs.RepeatCount;
            ResetTotalCycleCountInternal = eventArgs.ResetTotalCycleCount;

            // ShowRepeatContinuously, ShowRepeatCount and MaxLoopCounter are computed from the
            // fields set above and have no setters of their own, so their change notices must be
            // raised here by hand.
            RaisePropertyChanged(() => ShowRepeatContinuously);
            RaisePropertyChanged(() => ShowRepeatCount);
            RaisePropertyChanged(() => ResetTotalCycleCount);
            RaisePropertyChanged(() => MaxLoopCounter);
            // Step bounds depend on RepeatRun, RepeatContinuously and RepeatCount, so they are
            // recomputed whenever those values change.
            UpdateStepOptions();
        }

        private void SequenceDataRunStateChanged(object sender, SequencerData.RunEventArgs runEventArgs)
        {
            RunIndex = runEventArgs.RunIndex + 1;                           //Counter starts at 1, most of our maths works at zero so convert ready for output
            RunIndexStr = runEventArgs.ItemIndex.IndexStr;
            MaxIndex = runEventArgs.MaxIndex;
            LoopCounter = runEventArgs.LoopCounter;
            // The displayed total adds the current pass to the cycles already accumulated; for
            // example an accumulated count of 4 with LoopCounter 2 shows 6.
            AccumulatedLoopCounter = runEventArgs.AccumulatedCounter + runEventArgs.LoopCounter;

            // Stored before UpdateStepOptions runs at the end of this handler, which reads it.
            _runningState = runEventArgs.RunningState;

            // Any state other than Idle counts as running; UpdateRunTimes uses this flag to decide
            // whether to show times at all.
            Running = runEventArgs.RunningState != SequencerData.RunningState.Idle;
            // Pausing is treated as already paused for display, while RunPausing singles out the
            // transition on its own.
            RunPaused = runEventArgs.RunningState == SequencerData.RunningState.Paused || runEventArgs.RunningState == SequencerData.RunningState.Pausing;
            RunPausing = runEventArgs.RunningState == SequencerData.RunningState.Pausing;

            // A null detail list gives empty collections rather than null, so bound lists are
            // simply cleared.
            if (runEventArgs.Detail == null)
            {
                StepDetails = new ObservableCollection<SequenceSimpleStepViewModel>(new List<SequenceSimpleStepViewModel>());
                StepDeviceDetails = new ObservableCollection<SequenceDeviceStepViewModel>(new List<SequenceDeviceStepViewModel>());
            }
            else
            {
                // Both collections are rebuilt from scratch on every event; OfType keeps only
                // simple log events here and only device log events on the next line, and any
                // other event type in Detail is not shown.
                StepDetails = new ObservableCollection<SequenceSimpleStepViewModel>(runEventArgs.Detail.OfType<SequenceEventBase.SimpleLogEvent>().AsEnumerable().Select(item=>new SequenceSimpleStepViewModel(item)).ToList());
                StepDeviceDetails = new ObservableCollection<SequenceDeviceStepViewModel>(runEventArgs.Detail.OfType<SequenceEvent.LogDeviceEvent>().AsEnumerable().Select(item => new SequenceDeviceStepViewModel(item)).ToList());
            }
            
            // The public event is forwarded only when the source flags that the running state
            // itself changed, not on every position or counter update.
            if (runEventArgs.RunningStateChanged)       
            {
                RunStateChanged?.Invoke(this, runEventArgs);
            }
            UpdateStepOptions();
        }

        /// <summary>
        /// Stores the source and, if it is not null, attaches the three handlers; Disconnect
        /// removes the same handler methods, so the two should be called in pairs.
        /// </summary>
        public void Connect(ISequenceData sequenceData)
        {
            _sequenceData = sequenceData;
            if (_sequenceData != null)
            {
                _sequenceData.RunStateChanged += SequenceDataRunStateChanged;
                _sequenceData.RunDataUpdated += SequenceDataOnRunDataUpdated;
                _sequenceData.RunTimesUpdate += SequenceDataRunTimesUpdate;
            }
        }

        /// <summary>
        /// Forwards timer events to the public UpdateRunTimes, which can also be called directly.
        /// </summary>
        private void SequenceDataRunTimesUpdate(object sender, SequencerData.TimerUpdateEventArgs e)
        {
            UpdateRunTimes(e);
        }

        /// <summary>
        /// Detaches the handlers and clears the source, after which setters no longer write through
        /// and UpdateRunTimes shows the idle state.
        /// </summary>
        public void Disconnect()
        {
            if (_sequenceData != null)
            {
                _sequenceData.RunStateChanged -= SequenceDataRunStateChanged;
                _sequenceData.RunDataUpdated -= SequenceDataOnRunDataUpdated;
                _sequenceData.RunTimesUpdate -= SequenceDataRunTimesUpdate;
                _sequenceData = null;
            }
        }

        /// <summary>
        /// Produces a rough label for a remaining time: one hour or more gives "&gt; N hours", one
        /// minute or more gives minutes rounded down to a multiple of five, and anything shorter
        /// gives "&lt; 1 min".
        /// </summary>
        private string EstimatedTimeString(TimeSpan timeSpan)
        {
            var hours = (int)timeSpan.TotalHours;
            if (hours > 0)
            {
                // Whole hours are truncated, so 2 h 50 min gives "> 2 hours"; because hours is
                // positive here, the "<= 1" test only matches exactly 1.
                return hours<=1 ? $"> 1 hour" : $"> {hours} hours";
            }
            var mins = (int)timeSpan.TotalMinutes;
            if (mins > 0)
            {
                // Integer division truncates, so 7 minutes becomes 5 and gives "> 5 mins"; 1 to 4
                // minutes become 0 and fall to "> 1 min" below.
                mins = ((mins / 5) * 5);                    //round to multiple of 5 minutes
                if (mins <= 0)
                    return $"> 1 min";
                return $"> {mins} mins";
            }
            else
            {
                return "< 1 min";
            }
        }

        /// <summary>
        /// Stepping is offered only while the run is Waiting or Paused; in every other state both
        /// directions are turned off.
        /// </summary>
        private void UpdateStepOptions()
        {
            if (_runningState == SequencerData.RunningState.Waiting || _runningState == SequencerData.RunningState.Paused)
            {
                if (RepeatRun)
                {
                    // A continuous repeat has no first or last pass, so both directions stay
                    // available.
                    if (RepeatContinuously)
                    {
                        CanStepForward = true;
                        CanStepBack = true;
                    }
                    else
                    {
                        // Forward is allowed until the last step of the last pass; with RunIndex
                        // 3, MaxIndex 3, LoopCounter 0 and RepeatCount 2, the index test fails but
                        // 0 < 1 holds, so stepping moves on into the next pass.
                        CanStepForward = (RunIndex < MaxIndex) || (LoopCounter < RepeatCount - 1);
                        // Back is allowed unless the run is on the first step of the first pass,
                        // where RunIndex is 1 and LoopCounter is 0.
                        CanStepBack = (RunIndex > 1) || (LoopCounter > 0);
                    }
                }
                else
                {
                    // These bounds match the repeat branch above, which also compares against
                    // MaxIndex and 1.
                    CanStepForward = RunIndex < MaxIndex;
                    CanStepBack = RunIndex > 1;
                }
            }
            else
            {
                CanStepForward = false;
                CanStepBack = false;
            }
        }

        /// <summary>
        /// Converts timer data into the display strings; it relies on Running having been set by an
        /// earlier run-state event.
        /// </summary>
        public void UpdateRunTimes(SequencerData.TimerUpdateEventArgs timeParams)
        {
            // When not running, without timer data or without a source, every time string is
            // cleared and the state text shows Idle.
            if (!Running || timeParams == null || _sequenceData == null)
            {
                ElapsedRunTime = "";
                ElapsedCycleTime = "";
                ElapsedWaitTime = "";
                RemainingRunTime = "";
                RemainingCycleTime = "";
                RemainingWaitTime = "";
                RunState = SequencerData.RunningState.Idle.GetStringValue();
                Waiting = false;
            }
            else
            {
                ElapsedRunTime = FormatTime(timeParams.ElapsedRunTime);
                ElapsedCycleTime = FormatTime(timeParams.ElapsedCycleTime);
                ElapsedWaitTime = FormatTime(timeParams.ElapsedWaitTime);

                // A missing remaining run time reads "Paused" while paused and otherwise
                // "Continuous", since an unbounded repeat has no end to estimate.
                RemainingRunTime = timeParams.RemainingRunTime == null ? (RunPaused ? "Paused" : "Continuous") : EstimatedTimeString(timeParams.RemainingRunTime.Value);
                // A missing remaining cycle or wait time is always shown as "Paused".
                RemainingCycleTime = timeParams.RemainingCycleTime == null ? "Paused" : EstimatedTimeString(timeParams.RemainingCycleTime.Value);
                RemainingWaitTime = timeParams.RemainingWaitTime?.ToString(@"hh\:mm\:ss") ?? "Paused";

                // Waiting is copied straight from the timer data rather than derived from the
                // running state.
                Waiting = timeParams.Waiting;   

                // The state text comes from the timer event, so it can update between run-state
                // events.
                RunState = timeParams.RunningState.GetStringValue();
            }
        }

        /// <summary>
        /// Exact elapsed time: up to 24 hours as hh:mm:ss, beyond that as days plus hours and
        /// minutes, so 1 day 2 h 3 min 4 s shows "1d 02:03".
        /// </summary>
        private static string FormatTime(TimeSpan time)
        {
            if (time > Time_24Hours)
            {
                return $"{time.Days}d {time.Hours:00}:{time.Minutes:00}";
            }
            return time.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// Set only by UpdateStepOptions; the setter raises a change notice even when the value is
        /// unchanged, as every setter in this class does.
        /// </summary>
        public bool CanStepForward
        {
            get => _canStepForward;
            private set
            {
                _canStepForward = value; 
                RaisePropertyChanged(() => CanStepForward);
            }
        }

        public bool CanStepBack
        {
            get => _canStepBack;
            private set
            {
                _canStepBack = value;
                RaisePropertyChanged(() => CanStepBack);
            }
        }

        /// <summary>
        /// Also pushes the name to the connected source when there is one, so the view and the
        /// source keep the same name.
        /// </summary>
        public string SequenceName
        {
            get => _sequenceName;
            set
            {
                _sequenceName = value;
                if (_sequenceData != null)
                {
                    _sequenceData.SequenceName = value;
                }
                RaisePropertyChanged(()=>SequenceName);
            }
        }

        public string SequencePath
        {
            get => _sequencePath;
            set
            {
                _sequencePath = value;
                if (_sequenceData != null)
                {
                    _sequenceData.SequencePath = value;
                }

                RaisePropertyChanged(() => SequencePath);
            }
        }


        public bool Running
        {
            get => _running;
            private set
            {
                _running = value;
                RaisePropertyChanged(()=>Running);
            }
        }

        public bool RunPaused
        {
            get => _runPaused;
            private set
            {
                _runPaused = value;
                RaisePropertyChanged(() => RunPaused);
            }
        }

        public bool RunPausing
        {
            get => _runPausing;
            private set
            {
                _runPausing = value;
                RaisePropertyChanged(() => RunPausing);
            }
        }

        public int LoopCounter
        {
            get => _loopCounter;
            private set
            {
                _loopCounter = value;
                RaisePropertyChanged(() => LoopCounter);
            }
        }

        public int AccumulatedLoopCounter
        {
            get => _accumulatedLoopCounter;
            private set
            {
                _accumulatedLoopCounter = value;
                RaisePropertyChanged(() => AccumulatedLoopCounter);
            }
        }

        public int RunIndex
        {
            get => _runIndex;
            private set
            {
                _runIndex = value;
                RaisePropertyChanged(()=>RunIndex);
            }
        }

        public string RunIndexStr
        {
            get => _runIndexStr;
            private set
            {
                _runIndexStr = value;
                RaisePropertyChanged(() => RunIndexStr);
            }
        }

        public int MaxIndex
        {
            get => _maxIndex;
            private set
            {
                _maxIndex = value;
                RaisePropertyChanged(()=>MaxIndex);
            }
        }

        /// <summary>
        /// Exposes the same field as RepeatCount under a second name; its change notice is raised
        /// only by the run-data handler.
        /// </summary>
        public int MaxLoopCounter => _repeatCount;     // same variable


        /// <summary>
        /// User-facing setter that stores the value and forwards it to the source; values coming
        /// back from the source use RepeatRunInternal instead.
        /// </summary>
        public bool RepeatRun
        {
            get => _repeatRun;
            set
            {
                _repeatRun = value;

                _sequenceData?.SetRepeatRun(value);

                RaisePropertyChanged(()=>RepeatRun);
            }
        }

        /// <summary>
        /// Write-only counterpart used by the run-data handler; it raises the public RepeatRun
        /// notice so bindings refresh without calling SetRepeatRun.
        /// </summary>
        private bool RepeatRunInternal
        {
            set
            {
                _repeatRun = value;
                RaisePropertyChanged(()=>RepeatRun);
            }
        }

        public bool RepeatContinuously
        {
            get => _repeatContinuously;
            set
            {
                _repeatContinuously = value;

                _sequenceData?.SetRepeatContinuously(value);

                RaisePropertyChanged(()=>RepeatContinuously);
            }
        }

        public bool ResetTotalCycleCount
        {
            get => _resetTotalCycleCount;
            set
            {
                _resetTotalCycleCount = value;

                _sequenceData?.SetResetTotalCycleCount(value);

                RaisePropertyChanged(()=>ResetTotalCycleCount);
            }
        }

        public ObservableCollection<SequenceSimpleStepViewModel> StepDetails
        {
            get => _stepDetails;
            set
            {
                _stepDetails = value;
                RaisePropertyChanged(() => StepDetails);
            }
        }

        public ObservableCollection<SequenceDeviceStepViewModel> StepDeviceDetails
        {
            get => _stepDeviceDetails;
            set
            {
                _stepDeviceDetails = value;
                RaisePropertyChanged(() => StepDeviceDetails);
            }
        }

        private bool RepeatContinuouslyInternal
        {
            set
            {
                _repeatContinuously = value;
                RaisePropertyChanged(()=>RepeatContinuously);
            }
        }

        private bool ResetTotalCycleCountInternal
        {
            set
            {
                _resetTotalCycleCount = value;
                RaisePropertyChanged(()=>ResetTotalCycleCount);
            }
        }

        /// <summary>
        /// The continuous-repeat option is meaningful only while repeating is enabled.
        /// </summary>
        public bool ShowRepeatContinuously => _repeatRun;

        public int RepeatCount
        {
            get => _repeatCount;
            set
            {
                _repeatCount = value;

                _sequenceData?.SetRepeatCount(value);

                RaisePropertyChanged(()=>RepeatCount);
            }
        }

        private int RepeatCountInternal
        {
            set
            {
                _repeatCount = value;
                RaisePropertyChanged(()=>RepeatCount);
            }
        }

        /// <summary>
        /// A repeat count is shown only when connected and repeating a fixed number of times, not
        /// continuously.
        /// </summary>
        public bool ShowRepeatCount => _sequenceData != null && (_repeatRun && !_repeatContinuously);

        /// <summary>
        /// Holds the display text from GetStringValue of a running state, set by UpdateRunTimes.
        /// </summary>
        public string RunState
        {
            get => _runState;
            set
            {
                _runState = value;
                RaisePropertyChanged(() => RunState);
            }
        }

        public bool Waiting
        {
            get => _waiting;
            set
            {
                _waiting = value;
                RaisePropertyChanged(()=>Waiting);
            }
        }

        public string ElapsedRunTime
        {
            get => _elapsedRunTime;
            set
            {
                _elapsedRunTime = value;
                RaisePropertyChanged(()=>ElapsedRunTime);
            }
        }

        public string ElapsedCycleTime
        {
            get => _elapsedCycleTime;
            set
            {
                _elapsedCycleTime = value;
                RaisePropertyChanged(()=>ElapsedCycleTime);
            }
        }

        public string ElapsedWaitTime
        {
            get => _elapsedWaitTime;
            set
            {
                _elapsedWaitTime = value;
                RaisePropertyChanged(()=>ElapsedWaitTime);
            }
        }

        public string RemainingRunTime
        {
            get => _remainingRunTime;
            set
            {
                _remainingRunTime = value;
                RaisePropertyChanged(()=>RemainingRunTime);
            }
        }

        public string RemainingCycleTime
        {
            get => _remainingCycleTime;
            set
            {
                _remainingCycleTime = value;
                RaisePropertyChanged(()=>RemainingCycleTime);
            }
        }

        public string RemainingWaitTime
        {
            get => _remainingWaitTime;
            set
            {
                _remainingWaitTime = value;
                RaisePropertyChanged(()=>RemainingWaitTime);
            }
        }
    }
   

}
