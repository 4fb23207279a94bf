namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    using System;
    using System.Collections.Generic;
    using DeviceManagerCLI;

    /// <summary>
    /// Run state, timing and logging for one sequence run.
    /// </summary>
    public interface ISequenceData
    {
        event EventHandler<SequencerData.RunDataArgs> RunDataUpdated;

        event EventHandler<SequencerData.RunEventArgs> RunStateChanged;

        event EventHandler<SequencerData.TimerUpdateEventArgs> RunTimesUpdate;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        SequenceLogger Logger { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        SequencerData.RunningState State { get; }

        /// <summary>
        /// Sets the accumulated loop counter.
        /// </summary>
        /// <param name="counter">The counter.</param>
        void SetAccumulatedLoopCounter(int counter);

        /// <summary>
        /// These setters mirror the repeat options stored in SequenceXML.
        /// </summary>
        void SetRepeatRun(bool repeatRun);

        void SetRepeatContinuously(bool repeatContinuously);

        void SetResetTotalCycleCount(bool resetTotalCycleCount);

        void SetRepeatCount(int repeatCount);
        
        string SequenceName
        {
            get;
            set;
        }

        string SequencePath
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the cycle complete message containing all the run data.
        /// </summary>
        /// <returns></returns>
        string CycleCompleteMessage();


        /// <summary>
        /// Data describing the current pause step.
        /// </summary>
        SequencePausedData PauseData { get; }

        /// <summary>
        /// Gets a list of the devices that were used inthis sequence
        /// </summary>
        /// <value>
        /// The running devices reference list .
        /// </value>
        List<DeviceReference> RunningDevices { get; }
    }
}
