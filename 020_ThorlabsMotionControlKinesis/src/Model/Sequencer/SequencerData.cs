/*
 * Holds the run-time state of one executing sequence: the current step in a SequenceQueue, loop
 * counters, the running state, run/cycle/wait stopwatches and the last state each device reported.
 * Callers load a sequence with SetSequence while idle, start it with Initialize(true), then step
 * with NextEvent/PrevEvent, pause and resume with SetPaused/Resume, and feed device reports
 * through UpdateDeviceStatus. Every state change goes through UpdateRunningState, which merges the
 * requested state with device pause states and only on real transitions starts or stops the
 * stopwatches and writes log headers. Listeners learn of changes through three events, each
 * carrying a snapshot built inside the event-args constructors. Shared fields are guarded by one
 * re-entrant lock, so public methods can call each other while holding it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequencerData : ISequenceData
    {
        /// <summary>
        /// Tracks the current step and the optional start/end step range within the queue.
        /// </summary>
        private readonly SequenceQueue.SequenceQueueIndex _index = new SequenceQueue.SequenceQueueIndex();

        /// <summary>
        /// The run watch spans the whole run, the cycle watch is restarted each loop, and the wait
        /// watch times the current wait against _waitingTime.
        /// </summary>
        private readonly Stopwatch _runStopWatch = new Stopwatch();
        private readonly Stopwatch _cycleStopWatch = new Stopwatch();
        private readonly Stopwatch _waitStopWatch = new Stopwatch();
        /// <summary>
        /// C# lock is re-entrant, so methods such as SetPaused can call SetRunState and
        /// RaiseUpdateRunState while already holding it.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly SequenceQueue _sequenceQueue= new SequenceQueue();
        private readonly DeviceRunStates _deviceRunDetails = new DeviceRunStates();

        private readonly SequenceLogger _sequenceLogger = new SequenceLogger();

        /// <summary>
        /// Initialize(false) resets the index and counters and leaves the state Idle (the enum
        /// default), so nothing is timed or logged as a transition.
        /// </summary>
        public SequencerData()
        {
            Initialize(false);
        }

        public SequenceLogger Logger => _sequenceLogger;

        private SequenceRunOptions _runOptions;
        /// <summary>
        /// _loopCounter counts cycles completed in this run. _accumulatedLoopCounter is the stored
        /// total for the sequence path, loaded when a run starts.
        /// </summary>
        private int _loopCounter;
        private int _accumulatedLoopCounter;
        private RunningState _runningState;
        private TimeSpan _waitingTime;
        /// <summary>
        /// Remaining wait time saved when a pause interrupts a Waiting step; null for any other
        /// pause.
        /// </summary>
        private TimeSpan? _pausedAtTime;
        private int _maxIndex;

        private string _sequenceName;
        private string _sequencePath;

        /// <summary>
        /// Reads the queue's step time for index into the first remaining-cycle value. The second
        /// value subtracts that item's LoopTime, for example 10 s minus 3 s gives 7 s. An index at
        /// or past the queue count leaves both values unchanged.
        /// </summary>
        private void UpdateStepTimes(int index)
        {
            if (_sequenceQueue != null && index<_sequenceQueue.Count)
            {
                _expectedRemainingCycleTime1 = _sequenceQueue.GetStepTime(index);
                var item = _sequenceQueue.GetSequenceItem(index).Item;
                _expectedRemainingCycleTime2 = item == null ? _expectedRemainingCycleTime1 : _expectedRemainingCycleTime1 - item.LoopTime;
            }
        }

        /// <summary>
        /// Only starts watches that are stopped, so resuming continues the accumulated run and
        /// cycle times. The wait watch restarts from zero, recording the new waiting time, only
        /// when a time is given and it is not already running.
        /// </summary>
        private void StartStopWatches(TimeSpan? waitingTime = null)
        {
            if(!_runStopWatch.IsRunning)
                _runStopWatch.Start();
            if (!_cycleStopWatch.IsRunning)
                _cycleStopWatch.Start();
            if(!_waitStopWatch.IsRunning && waitingTime.HasValue)
            {
                _waitingTime = waitingTime.Value;
                _waitStopWatch.Restart();
            }
        }

        /// <summary>
        /// Stopping keeps the elapsed values, so a later StartStopWatches carries on from them.
        /// </summary>
        private void StopStopWatches()
        {
            if (_runStopWatch.IsRunning)
                _runStopWatch.Stop();
            if (_cycleStopWatch.IsRunning)
                _cycleStopWatch.Stop();
            if (_waitStopWatch.IsRunning)
                _waitStopWatch.Stop();
        }

        /// <summary>
        /// With no arguments, re-evaluates the current state against device pause states, as
        /// UpdateDeviceStatus does. Side effects run only when the combined state differs from the
        /// previous one. Idle and Paused stop all watches, Pausing keeps them running, and
        /// Waiting/Working start them; Working also stops the wait watch. Leaving Paused or Pausing
        /// for Waiting or Working logs a resume and the current step.
        /// </summary>
        private void UpdateRunningState(RunningState? state= null, TimeSpan? waitingTime = null)
        {
            var currentState = _runningState;
            _runningState = GetCombinedRunningState(state);

            if (_runningState == currentState)
                return;

            switch (_runningState)
            { 
                case RunningState.Idle:
                    StopStopWatches();
                    Logger.LogDeviceHeader(_sequenceLogger.Parameters.SequenceID, "Sequence Completed");
                    break;
                case RunningState.Paused:
                    StopStopWatches();
                    Logger.LogDeviceHeader(_sequenceLogger.Parameters.SequenceID, "Sequence Paused");
                    break;
                case RunningState.Pausing:
                    Logger.LogDeviceHeader(_sequenceLogger.Parameters.SequenceID, "Sequence Pausing");
                    break;
                case RunningState.Waiting:
                case RunningState.Working:
                    if (_runningState == RunningState.Working)
                        _waitStopWatch.Stop();
                    StartStopWatches(waitingTime);
                    if (currentState == RunningState.Paused || currentState == RunningState.Pausing)
                    {
                        Logger.LogDeviceHeader(_sequenceLogger.Parameters.SequenceID, "Sequence Resumed");
                        LogCurrentStep();
                    }
                    break;
            }
        }

        /// <summary>
        /// Device states apply only once a device has reported. A requested Paused becomes Pausing
        /// while any running device still reports PauseRequested. Pausing becomes Paused once none
        /// do; a device with no entry counts as not requesting. Example: two devices, one
        /// PauseRequested, with Paused asked for gives Pausing, until that device's next report
        /// settles it.
        /// </summary>
        private RunningState GetCombinedRunningState(RunningState? state=null)
        {
            state = state ?? _runningState;
            if (_deviceRunDetails.Count > 0)
            {
                if (state == RunningState.Paused && RunningDevices.Any(item => _deviceRunDetails.GetItem(item)?.Item3 == DeviceStateMachineInt.PauseStates.PauseRequested))
                    return RunningState.Pausing;
                if (state == RunningState.Pausing && RunningDevices.All(item => _deviceRunDetails.GetItem(item)?.Item3 != DeviceStateMachineInt.PauseStates.PauseRequested))
                    return RunningState.Paused;
            }
            return state.Value;
        }

        /// <summary>
        /// Restarts run and cycle timing from zero and sets the remaining times from step 0.
        /// </summary>
        public void InitializeRunTimes()
        {
            lock (_lockObject)
            {
                _runStopWatch.Restart();
                _cycleStopWatch.Restart();
                UpdateStepTimes(0);
            }
        }

        /// <summary>
        /// Called after each completed cycle, so cycle timing and remaining times start again at
        /// step 0.
        /// </summary>
        public void ResetCycleTimes()
        {
            lock (_lockObject)
            {
                _cycleStopWatch.Restart();
                UpdateStepTimes(0);
            }
        }

        /// <summary>
        /// Set by SetSequence and read by GetCombinedRunningState when checking device pause
        /// states.
        /// </summary>
        public List<DeviceReference> RunningDevices { get; private set; }

        public SequencePausedData PauseData { get; set; }

        /// <summary>
        /// Applies the transition, logs the resulting state's display string, and raises
        /// RunStateChanged flagged as a state change, without a Process Event log entry.
        /// </summary>
        public void SetRunState(RunningState state, TimeSpan? waitingTime = null)
        {
            lock (_lockObject)
            {
                UpdateRunningState(state, waitingTime);

                LogSequenceEvent("Set Running State", new Dictionary<string, object>
                    {
                        { "Current State", _runningState.GetStringValue() }
                    });



                RaiseUpdateRunState(true, false);
            }
        }

        /// <summary>
        /// With run true, loads the stored cycle total for SequencePath and starts in Working;
        /// otherwise the state goes to Idle. An earlier running state going Idle stops the watches
        /// and logs completion.
        /// </summary>
        public void Initialize(bool run)
        {
            lock (_lockObject)
            {
                _index.Initialize(_sequenceQueue);
                _loopCounter = 0;
                _accumulatedLoopCounter = run ? SequenceDataStore.Instance.GetCycleCount(SequencePath) : 0;
            }

            // Device reports are cleared before the state is set, so the combined state is not
            // held in Pausing by stale device entries.
            _deviceRunDetails.Clear();
            SetRunState(_sequenceQueue != null && run ? RunningState.Working : RunningState.Idle);

            // An idle start has no step to time or log.
            if (_runningState == RunningState.Idle)
                return;

            InitializeRunTimes();
            LogCurrentStep();
        }

        public void SetAccumulatedLoopCounter(int counter)
        {
            lock (_lockObject)
            {
                _accumulatedLoopCounter = counter;
            }
        }

        /// <summary>
        /// Diagnostic entries are prefixed with the sequence name so runs can be told apart.
        /// </summary>
        private void LogSequenceEvent(string description, Dictionary<string, object> pars=null)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(_sequenceLogger.Parameters.SequenceID, "Sequence Event: " + _sequenceName + " - " + description, pars);
        }

        public string SequenceID => _sequenceLogger.Parameters.SequenceID;

        /// <summary>
        /// Builds a parameter set with 1-based step and loop numbers, plus the current event's log
        /// details, and raises RunStateChanged. Nothing is raised when the index has no current
        /// item. Detail names must differ from each other and from the two fixed keys, since
        /// Dictionary.Add throws on a duplicate. With report true, the set is also logged as a
        /// Process Event.
        /// </summary>
        private void RaiseUpdateRunState(bool runStateChanged, bool report)
        {
            lock (_lockObject)
            {
                SequenceEventBase sequenceEvent = CurrentEvent();
                SequenceEventTree.Item itemIndex = CurrentIndex();
                if (itemIndex == null)
                    return;

                List<SequenceEventBase.BaseLogEvent> detail = null;
                var parameters = new Dictionary<string, object>
                    {
                        {"Step Number", _index.Index + 1},
                        {"Loop Number", _loopCounter + 1}
                    };

                if (sequenceEvent != null)
                {
                    detail = sequenceEvent.LogDetail(this, itemIndex.IndexStr);
                    if(detail!=null)
                    { 
                        foreach(var logEvent in detail)
                        {
                            parameters.Add(logEvent.EventName, logEvent.EventDetail);
                        }
                    }
                }

                if (report)
                    LogSequenceEvent("Process Event", parameters);
                RunStateChanged?.Invoke(this, new RunEventArgs(this, itemIndex, detail, runStateChanged));
            }
        }

        /// <summary>
        /// Returns false without loading anything when not Idle or when the sequence has no working
        /// run options.
        /// </summary>
        public bool SetSequence(Sequence sequence, List<DeviceReference> runningDevices)
        {
            lock (_lockObject)
            {
                // The device list is stored even when the load is then refused.
                RunningDevices = runningDevices;
                if (_runningState != RunningState.Idle || sequence.WorkingRunOptions == null)
                    return false;

                // The run options are cloned, so the SetRepeat* methods change only this run's
                // copy.
                SetRunOptions(sequence.WorkingRunOptions.Clone());
                SetLogOptions(sequence.LogParameters);

                _sequenceQueue.BuildRunningSequence(sequence);

                // Custom options limit the run to the steps found for their first and last step;
                // otherwise the whole queue is used.
                if (sequence.WorkingRunOptions is CustomRunOptions customOptions)
                {
                    _index.StartStep = _sequenceQueue.FindIndex(customOptions.FirstStep, true);
                    _index.EndStep = _sequenceQueue.FindIndex(customOptions.LastStep, false);
                }
                else
                {
                    _index.StartStep = null;
                    _index.EndStep = null;
                }

                _maxIndex = _sequenceQueue.Count;

                // Step 0's time is taken as one full cycle, used to project the time of future
                // cycles.
                _expectedCycleTime = _sequenceQueue.GetStepTime(0);

                return true;
            }
        }

        /// <summary>
        /// A null manual leaves PauseData as it is, true clears it, and false stores pauseData.
        /// From Working, a non-manual pause goes straight to Paused, while manual or null goes to
        /// Pausing, which the combined-state check may settle to Paused at once. From Idle or
        /// Paused nothing changes. It returns true in every case.
        /// </summary>
        public bool SetPaused(bool? manual, SequencePausedData pauseData=null)
        {
            lock (_lockObject)
            {
                var oldState = _runningState;
                if (manual.HasValue)
                    PauseData = manual.Value ? null : pauseData;
                _pausedAtTime = null;
                switch (oldState)
                {
                    case RunningState.Working:
                        if (manual.HasValue && !manual.Value)
                            SetRunState(RunningState.Paused);
                        else
                            SetRunState(RunningState.Pausing);
                        RaiseTimerEvent();
                        RaiseRunDataUpdated();
                        break;
                    case RunningState.Pausing:
                        SetRunState(RunningState.Paused);
                        RaiseTimerEvent();
                        RaiseRunDataUpdated();
                        break;
                    case RunningState.Waiting:
                        // Saves the wait still owed, for example a 30 s wait with 12 s elapsed
                        // stores 18 s.
                        _pausedAtTime = _waitingTime - _waitStopWatch.Elapsed;
                        SetRunState(RunningState.Paused);
                        RaiseTimerEvent();
                        RaiseRunDataUpdated();
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Computed without the lock; it goes negative once the elapsed time passes the wait.
        /// </summary>
        public TimeSpan WaitTimeRemaining => _waitingTime - _waitStopWatch.Elapsed;

        /// <summary>
        /// Clears PauseData and switches Pausing or Paused to Working. It returns true only when
        /// the state was Paused; from Pausing it still switches but returns false.
        /// </summary>
        public bool Resume()
        {
            lock (_lockObject)
            {
                PauseData = null;
                switch (_runningState)
                {
                    case RunningState.Pausing:
                        SetRunState(RunningState.Working);
                        RaiseTimerEvent();
                        RaiseRunDataUpdated();
                        break;
                    case RunningState.Paused:
                        SetRunState(RunningState.Working);
                        RaiseTimerEvent();
                        RaiseRunDataUpdated();
                        return true;
                }
            }
            return false;
        }

        private void ResetPausedAtTime()
        {
            _pausedAtTime = null;
        }

        public string SequenceName
        {
            get
            {
                lock (_lockObject)
                {
                    return _sequenceName;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _sequenceName = value;
                }
            }
        }

        public string SequencePath
        {
            get
            {
                lock (_lockObject)
                {
                    return _sequencePath;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _sequencePath = value;
                }
            }
        }
        
        /// <summary>
        /// The options must be stored before the events fire, because both event-args constructors
        /// read _runOptions.
        /// </summary>
        public void SetRunOptions(SequenceRunOptions runOptions)
        {
            lock (_lockObject)
            {
                _runOptions = runOptions;
                RaiseTimerEvent();
                RaiseRunDataUpdated();
                Logger.LogSequenceEntry("Set Continuous Repeat", _runOptions.GetLoggingDetails());
            }
        }

        /// <summary>
        /// An already active log keeps its parameters; new ones apply only when not logging.
        /// </summary>
        public void SetLogOptions(SequenceLogParameters logParameters)
        {
            lock (_lockObject)
            {
                if (!Logger.IsLogging)
                    Logger.Initialize(logParameters);    
            }
        }

        /// <summary>
        /// This and the following setters modify the run options, so SetSequence or SetRunOptions
        /// must have run first. Each raises the timer and run-data events so listeners recompute
        /// remaining times.
        /// </summary>
        public void SetRepeatRun(bool repeatRun)
        {
            lock (_lockObject)
            {
               _runOptions.RepeatOptions.RepeatRun = repeatRun;
                RaiseTimerEvent();
                RaiseRunDataUpdated();
                Logger.LogSequenceEntry("Set Repeat Run Flag", new Dictionary<string, object>
                        {
                            {"RepeatRun", repeatRun}
                        });
            }
        }

        public void SetRepeatContinuously(bool repeatContinuously)
        {
            lock (_lockObject)
            {
                _runOptions.RepeatOptions.RepeatContinuously = repeatContinuously;
                RaiseTimerEvent();
                RaiseRunDataUpdated();
                Logger.LogSequenceEntry("Set Continuous Repeat", new Dictionary<string, object>
                        {
                            {"ContinuousRepeat", repeatContinuously}
                        });
            }
        }

        public void SetResetTotalCycleCount(bool resetTotalCycleCount)
        {
            lock (_lockObject)
            {
                _runOptions.RepeatOptions.ResetTotalCycleCount = resetTotalCycleCount;
                RaiseTimerEvent();
                RaiseRunDataUpdated();
                Logger.LogSequenceEntry("Set Continue From Last Cycle Count", new Dictionary<string, object>
                        {
                            {"ResetTotalCycleCount", resetTotalCycleCount}
                        });
            }
        }

        public void SetRepeatCount(int repeatCount)
        {
            lock (_lockObject)
            {
                _runOptions.RepeatOptions.RepeatCount = repeatCount;
                Logger.LogSequenceEntry("Set Repeat Count", new Dictionary<string, object>
                        {
                            {"RepeatCount", repeatCount}
                        });
                RaiseTimerEvent();
                RaiseRunDataUpdated();
            }
        }

        /// <summary>
        /// The device table has its own lock, so it is updated before the sequencer lock is taken.
        /// The state is then re-evaluated with no requested state and the update is raised as a
        /// logged Process Event.
        /// </summary>
        public void UpdateDeviceStatus(DeviceReference deviceReference, DeviceSequenceTree.Item currentItem, DeviceStateMachineInt.PauseStates pauseState)
        {
            _deviceRunDetails.Update(deviceReference, currentItem, pauseState);
            lock (_lockObject)
            {
                UpdateRunningState();
                RaiseUpdateRunState(false, true);
            }
        }

        public RunningState State => _runningState;

        /// <summary>
        /// Returns null when the index does not point at a valid step.
        /// </summary>
        public SequenceEventBase CurrentEvent()
        {
            lock (_lockObject)
            {
                if (!_index.IsValidIndex)
                    return null;

                return _sequenceQueue.GetSequenceEvent(_index.Index);
            }
        }

        public SequenceEventTree.Item CurrentIndex()
        {
            lock (_lockObject)
            {
                return _index.IndexedItem;
            }
        }

        /// <summary>
        /// Needs a valid current step, since both CurrentIndex() and CurrentEvent() are
        /// dereferenced.
        /// </summary>
        public void LogCurrentStep()
        {
            lock (_lockObject)
            {
                Logger.LogDeviceHeader(Logger.Parameters.SequenceID, $"Step {CurrentIndex().IndexStr} - {CurrentEvent().FullDescription}");
            }
        }

        /// <summary>
        /// When paused mid-wait, the first call only discards the saved wait and resets step times,
        /// so the step restarts rather than moving back; a second call then moves.
        /// </summary>
        public bool PrevEvent()
        {
            lock (_lockObject)
            {
                if (_runningState == RunningState.Paused && _pausedAtTime != null)
                {
                    ResetPausedAtTime();
                    UpdateStepTimes(_index.Index);
                    return true;
                }

                var res= PrevEventInt();

                ResetPausedAtTime();
                UpdateStepTimes(_index.Index);
                LogSequenceEvent("Sequence Step Update", new Dictionary<string, object>
                    {
                        {"Step Number", _index.Index + 1},
                        {"Loop Number", _loopCounter + 1}
                    });

                RaiseUpdateRunState(false, false);
                
                return res;
            }
        }

        /// <summary>
        /// Moves forward, clears any saved wait, refreshes remaining times and raises
        /// RunStateChanged without the state-change flag. It returns whether the run should
        /// continue.
        /// </summary>
        public bool NextEvent()
        {
            lock (_lockObject)
            {
                var res= NextEventInt();
                ResetPausedAtTime();
                UpdateStepTimes(_index.Index);
                LogSequenceEvent("Sequence Step Update", new Dictionary<string, object>
                    {
                        {"Step Number", _index.Index + 1},
                        {"Loop Number", _loopCounter + 1}
                    });
                RaiseUpdateRunState(false, false);
                
                return res;
            }
        }

        /// <summary>
        /// Stepping back inside the range returns true. At the start without repeat, it stays on
        /// the first step and returns false. With repeat, it wraps to the last step and takes one
        /// from the loop counter. Example: RepeatCount 3 at loop 1 wraps to loop 0, and 0 &lt; 3
        /// returns true.
        /// </summary>
        private bool PrevEventInt()
        {
            if(_sequenceQueue==null)
                return false;

            if (_index.Decrement())
                return true;

            var runOptions = _runOptions.RepeatOptions;
            if (!runOptions.RepeatRun)
            {
                _index.SetToStart(_index.StartStep ?? 0);
                return false;
            }
            _index.SetToEnd();
            _loopCounter--;

            if (runOptions.RepeatContinuously)
                return true;
            if (!runOptions.RepeatRun)
                return false;
            return (_loopCounter < runOptions.RepeatCount);
        }

        /// <summary>
        /// Returns false if already complete or if incrementing reports completion. Otherwise
        /// stepping past the end wraps to the first step and counts a finished cycle.
        /// </summary>
        private bool NextEventInt()
        {
            if(_sequenceQueue==null)
                return false;

            if(_index.IsComplete())
                return false;

            _index.Increment(out var complete);

            if (complete) 
                return false;

            if(_index.IsValidIndex)
                return true;

            _index.SetToStart(_index.StartStep ?? 0);

            // An empty step range gives no valid start, so the run stops without counting a cycle.
            if (!_index.IsValidIndex)
                return false;
            
            // The cycle is counted, stored, logged and retimed before the repeat check, so even a
            // non-repeating run records its one cycle.
            _loopCounter++;
            SequenceDataStore.Instance.UpdateCycleCount(SequencePath, 1);
            var runOptions = _runOptions.RepeatOptions;

            Logger.LogDeviceHeader(Logger.Parameters.SequenceID, CycleCompleteMessage());
            
            ResetCycleTimes();

            // With RepeatCount 3 the third wrap leaves the loop counter at 3, and 3 < 3 stops the
            // run after three cycles.
            if (!runOptions.RepeatRun)
                return false;
            if (runOptions.RepeatContinuously)
                return true;
            return (_loopCounter < runOptions.RepeatCount);
        }

        /// <summary>
        /// The total is added only when the stored count exceeds this run's loops. Example: stored
        /// 10, loop 2 gives "Completed Cycle 2 (Total cycle count 12)".
        /// </summary>
        public string CycleCompleteMessage()
        {
            var retStr = $"Completed Cycle {_loopCounter}";

            if(_accumulatedLoopCounter>_loopCounter)
                retStr += $" (Total cycle count {_accumulatedLoopCounter + _loopCounter})";
            return retStr;
        }

        public event EventHandler<RunDataArgs> RunDataUpdated;

        private void RaiseRunDataUpdated()
        {
            RunDataUpdated?.Invoke(this, new RunDataArgs(this));
        }

        public event EventHandler<RunEventArgs> RunStateChanged;
       
        public event EventHandler<TimerUpdateEventArgs> RunTimesUpdate;
        private TimeSpan _expectedCycleTime;
        /// <summary>
        /// The first value is the step's full remaining time, used while waiting. The second
        /// excludes the step's loop time, and the pending wait is added to it otherwise.
        /// </summary>
        private TimeSpan _expectedRemainingCycleTime1;
        private TimeSpan _expectedRemainingCycleTime2;

        public void RaiseTimerEvent()
        {
            RunTimesUpdate?.Invoke(this, new TimerUpdateEventArgs(this));
        }

        /// <summary>
        /// Snapshot of timing taken when the event is raised. In Waiting, the remaining wait comes
        /// from the wait watch, or is null if it is stopped. Paused and Pausing report only the
        /// saved wait, and their null remaining cycle time keeps the remaining run time null below.
        /// Working and Idle report the full wait still ahead plus the second remaining-cycle value.
        /// </summary>
        public class TimerUpdateEventArgs : EventArgs
        {
            public TimerUpdateEventArgs(SequencerData sequenceData)
            {
                ElapsedRunTime = sequenceData._runStopWatch.Elapsed;
                ElapsedCycleTime = sequenceData._cycleStopWatch.Elapsed;

                switch (sequenceData._runningState)
                {
                    case RunningState.Waiting:
                        ElapsedWaitTime = sequenceData._waitStopWatch.Elapsed;
                        RemainingWaitTime = sequenceData._waitStopWatch.IsRunning ? sequenceData._waitingTime - ElapsedWaitTime : (TimeSpan?)null;
                        RemainingCycleTime = sequenceData._expectedRemainingCycleTime1;
                        Waiting = true;
                        break;
                    case RunningState.Paused:
                    case RunningState.Pausing:
                        Waiting = sequenceData._runningState == RunningState.Paused && sequenceData._pausedAtTime.HasValue;
                        RemainingWaitTime = sequenceData._pausedAtTime.HasValue ? sequenceData._pausedAtTime.Value : (TimeSpan?)null;
                        RemainingCycleTime = null;
                        RemainingRunTime = null;
                        break;
                    default:
                        ElapsedWaitTime = new TimeSpan(0);
                        RemainingWaitTime = sequenceData._waitingTime;
                        RemainingCycleTime = sequenceData._expectedRemainingCycleTime2 + RemainingWaitTime;
                        Waiting = false;
                        break;
                }

                var runOptions = sequenceData._runOptions.RepeatOptions;
                if (runOptions.RepeatRun)
                {
                    if (runOptions.RepeatContinuously)
                        RemainingRunTime = null;
                    else
                    {
                        // Future cycles are whole cycles after the current one. Example: a 60 s
                        // cycle, RepeatCount 5 and loop 1 give 60 × (5 − 2) = 180 s.
                        var remFutureCycles = TimeSpan.FromSeconds(sequenceData._expectedCycleTime.TotalSeconds * (runOptions.RepeatCount - (sequenceData._loopCounter + 1)));
                        RemainingRunTime = remFutureCycles + RemainingCycleTime;
                    }
                }
                else
                {
                    RemainingRunTime = RemainingCycleTime;
                }

                RunningState = sequenceData._runningState;
            }

            public TimeSpan ElapsedRunTime { get; }
            public TimeSpan ElapsedCycleTime { get; }
            public TimeSpan ElapsedWaitTime { get; }
            public TimeSpan? RemainingRunTime { get; }
            public TimeSpan? RemainingCycleTime { get; }
            public TimeSpan? RemainingWaitTime { get; }
            public RunningState RunningState { get; }
            public bool Waiting { get; }
        }

        /// <summary>
        /// Idle is the default value, so a new instance starts Idle. The string values are what
        /// SetRunState logs; Working shows as "Running".
        /// </summary>
        public enum RunningState
        {
            [StringValue("Idle")]
            Idle,
            [StringValue("Waiting")]
            Waiting,
            [StringValue("Paused")]
            Paused,
            [StringValue("Running")]
            Working, 
            [StringValue("Pausing...")]
            Pausing,
        }

        /// <summary>
        /// Snapshot of the repeat settings; needs run options to be set.
        /// </summary>
        public class RunDataArgs : EventArgs
        {
            public RunDataArgs(SequencerData source)
            {
                var rr = source._runOptions.RepeatOptions;
                RepeatCount = rr.RepeatCount;
                RepeatContinuously = rr.RepeatContinuously;
                RepeatRun = rr.RepeatRun;
                ResetTotalCycleCount = rr.ResetTotalCycleCount;
            }

            public int RepeatCount { get; }
            public bool RepeatRun { get; }
            public bool RepeatContinuously { get; }
            public bool ResetTotalCycleCount { get; }
        }

        /// <summary>
        /// Snapshot of step position, counters and state at the moment the event is raised; Detail
        /// may be null.
        /// </summary>
        public class RunEventArgs : EventArgs
        {
            public RunEventArgs(SequencerData source, SequenceEventTree.Item itemIndex,
                List<SequenceEventBase.BaseLogEvent> detail=null, bool runningStateChanged=false)
            {
                ItemIndex = itemIndex;
                SequenceID = source.SequenceID;
                RunningStateChanged = runningStateChanged;
                RunningState = source._runningState;
                RunIndex = source._index.Index;
                MaxIndex = source._maxIndex;
                LoopCounter = source._loopCounter;
                AccumulatedCounter = source._accumulatedLoopCounter;
                Detail = detail;
            }

            public string SequenceID { get; }

            public bool RunningStateChanged { get; }
            public int RunIndex { get; }
            public int MaxIndex { get; }
            public int LoopCounter { get; }
            public int AccumulatedCounter { get; }
            public RunningState RunningState { get; }
            public SequenceEventTree.Item ItemIndex { get; }
            public List<SequenceEventBase.BaseLogEvent> Detail { get; set; }
        }

        public DeviceRunStates DeviceRunDetailsCollection => _deviceRunDetails;


        /// <summary>
        /// Per device, keeps the last reported step index, index string and pause state. It has its
        /// own lock so devices can report without the sequencer lock.
        /// </summary>
        public class DeviceRunStates
        {
            private readonly Dictionary<DeviceReference, Tuple<int, string, DeviceStateMachineInt.PauseStates>> _deviceRunDetails = new Dictionary<DeviceReference, Tuple<int, string, DeviceStateMachineInt.PauseStates>>();

            public void Update(DeviceReference deviceReference, DeviceSequenceTree.Item currentItem, DeviceStateMachineInt.PauseStates pauseState)
            {
                lock (_deviceRunDetails)
                {
                    if (!_deviceRunDetails.ContainsKey(deviceReference))
                        _deviceRunDetails.Add(deviceReference, null);
                    // A report with no current item keeps the device listed, with a null entry
                    // that still adds to Count.
                    if (currentItem == null)
                    {
                        _deviceRunDetails[deviceReference] = null;
                        return;
                    }

                    _deviceRunDetails[deviceReference] = new Tuple<int, string, DeviceStateMachineInt.PauseStates>(currentItem.Index,
                        currentItem.IndexStr, pauseState);
                }
            }

            /// <summary>
            /// Returns null both for an unknown device and for a device whose last report had no
            /// item.
            /// </summary>
            public Tuple<int, string, DeviceStateMachineInt.PauseStates> GetItem(DeviceReference deviceReference)
            {
                lock (_deviceRunDetails)
                    return _deviceRunDetails.ContainsKey(deviceReference) ? _deviceRunDetails[deviceReference] : null;
            }
            

            public void Clear()
            {
                lock(_deviceRunDetails)
                    _deviceRunDetails.Clear();
            }

            /// <summary>
            /// GetCombinedRunningState applies device pause states only when this is above zero.
            /// </summary>
            public int Count
            {
                get
                {
                    lock(_deviceRunDetails)
                        return _deviceRunDetails.Count;
                }
            }
        }
    }
}
