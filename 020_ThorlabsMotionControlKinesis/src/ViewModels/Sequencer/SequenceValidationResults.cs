/*
 * Collects and shows sequence validation findings. SequenceValidationResult is one finding,
 * holding the step number, device name, the offending value or function text, and a message. It is
 * filled only by its constructor. SequenceValidationResultsViewModel shows grouped findings in a
 * dialog: it wraps the list read-only, sets HasResults, and selects the first group when there is
 * one. CanCancel tells the view whether a cancel choice is offered. OK and Cancel differ only in
 * which DialogCloseFactory method they call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceValidationResult : ObservableObject
    {
        public SequenceValidationResult(int eventNo, DeviceReference deviceReference, string function, string message)
        {
            EventNo = eventNo;
            // A null device gives an empty SerialNo. The repeat and wait validators pass null
            // because they are not tied to a device.
            SerialNo = deviceReference != null ? deviceReference.Fullname : "";
            Function = function;
            Message = message;
        }

        /// <summary>
        /// The private setters mean the values are fixed once the constructor returns.
        /// </summary>
        public int EventNo { get; private set; }
        public string SerialNo { get; private set; }
        public string Function { get; private set; }
        public string Message { get; private set; }
    }

    public class SequenceValidationResultsViewModel : ObservableObject
    {
        private ReadOnlyCollection<ValidationResultsCollectionViewModel> _results;
        private string _message;
        private bool _canCancel;
        private bool _hasResults;

        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;

        public IDialogCloseFactory DialogCloseFactory { get; set; }


        public ICommand ClickOKCommand
        {
            get
            {
                return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK));
            }
        }

        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel));
            }
        }

        public SequenceValidationResultsViewModel(List<ValidationResultsCollectionViewModel> results, string message, bool canCancel)
        {
            // ReadOnlyCollection wraps the given list without copying it, so later changes to that
            // list show through. A null list throws ArgumentNullException.
            Results = new ReadOnlyCollection<ValidationResultsCollectionViewModel>(results);
            HasResults = Results.Count > 0;
            // The first group is pre-selected only when the list is non-empty, which avoids
            // indexing into an empty collection.
            if (HasResults)
            {
                Results[0].IsSelected = true;
            }

            Message = message;
            CanCancel = canCancel;
        }
        

        public ReadOnlyCollection<ValidationResultsCollectionViewModel> Results
        {
            get { return _results; }
            set
            {
                _results = value;
                RaisePropertyChanged(() => Results);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public bool CanCancel
        {
            get { return _canCancel; }
            set
            {
                _canCancel = value;
                RaisePropertyChanged(() => CanCancel);
            }
        }

        public bool HasResults
        {
            get { return _hasResults; }
            set
            {
                _hasResults = value;
                RaisePropertyChanged(() => HasResults);
            }
        }
        

        private void OK()
        {
            // DialogCloseFactory is not null-checked, so it must be assigned before either command
            // runs.
            DialogCloseFactory.CloseDialog();
        }
        
        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }
    }
}
