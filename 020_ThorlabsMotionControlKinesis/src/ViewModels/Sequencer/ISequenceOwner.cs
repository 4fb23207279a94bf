namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using DeviceManagerCLI;
    using static DeviceManagerCLI.GenericDeviceHolder;
    using Tools.Logging;

    /// <summary>
    /// Closes the log view with the given logger name.
    /// </summary>
    public interface ISequenceLogManager
    {
        void CloseSequenceView(string loggerName);
    }

    /// <summary>
    /// Manager side of a sequence: naming, saving, device availability and validation dialogs.
    /// </summary>
    public interface ISequenceOwner
    {
        /// <summary>
        /// Removes the sequence.
        /// </summary>
        /// <param name="sequenceID">The sequence identifier to remove.</param>
        void RemoveSequence(Guid sequenceID);

        /// <summary>
        /// Edits the given sequence.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        void EditSequence(SequencerViewModel viewModel);

        /// <summary>
        /// Shows the sequence run options.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns></returns>
        bool RunSequenceOptions(SequencerViewModel viewModel);
        
        /// <summary>
        /// Makes the sequence name unique.
        /// </summary>
        /// <param name="name">The name to check for.</param>
        /// <param name="currentName">Name of the current sequence.</param>
        /// <returns>string</returns>
        string MakeUniqueName(string name, string currentName);

        /// <summary>
        /// Called when [sequence was saved].
        /// </summary>
        /// <param name="sequencePath">The sequence path.</param>
        void SequenceSaved(string sequencePath);
        
        /// <summary>
        /// Determines whether [is unique name] [the specified name].
        /// </summary>
        /// <param name="name">The sequence name to check</param>
        /// <param name="currentName">Name of the current sequence.</param>
        /// <returns>
        ///   <c>true</c> if [is unique name] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        bool IsUniqueName(string name, string currentName);

        /// <summary>
        /// Gets the available devices.
        /// </summary>
        /// <returns></returns>
        Dictionary<DeviceReference, GenericDevice> AvailableDevices();

        /// <summary>
        /// Sets the availability of a device in the SequenceManager
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="available">if set to <c>true</c> [available].</param>
        void SetDeviceAvailability(DeviceReference serialNo, bool available);

        /// <summary>
        /// Records whether the sequence with this ID is running.
        /// </summary>
        void UpdateRunningState(string sequenceID, bool running);

        /// <summary>
        /// Shows validation results; canCancel lets the user stop, and the result reports whether
        /// to go on.
        /// </summary>
        bool ShowSequenceValidationResults(List<ValidationResultsCollectionViewModel> results, string message, bool canCancel);
        
        /// <summary>
        /// Same as above, but for a plain message and title.
        /// </summary>
        bool ShowSequenceValidationResults(string message, string title, bool canCancel);
    }

    /// <summary>
    /// A sequence log view that may be closed.
    /// </summary>
    public interface ISequenceLog
    {
        ICommand ClickCloseEventCommand { get; }
        
        bool CanClose { get; }

        string LoggerName { get; }

        Tools.WPF.UI.ViewModels.EventLogDisplayBaseViewModel BaseLogger { get; }
    }
}
