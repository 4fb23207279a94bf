/*
 * Holds the validation results of one named sequence for display, together with a selection flag.
 * Each setter raises a property change, so bound views refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class ValidationResultsCollectionViewModel : ObservableObject
    {
        public ValidationResultsCollectionViewModel(string sequenceName, List<SequenceValidationResult> results)
        {
            SequenceName = sequenceName;
            // ReadOnlyCollection wraps the given list rather than copying it. Later changes to
            // that list therefore show through without a change notification. UpdateResults
            // replaces the wrapper instead, and that does notify.
            Results = new ReadOnlyCollection<SequenceValidationResult>(results);
        }

        public void UpdateResults(List<SequenceValidationResult> results)
        {
            Results = new ReadOnlyCollection<SequenceValidationResult>(results);
        }

        private bool _isSelected;

        public bool IsSelected 
        {
            get { return _isSelected;}
            set
            {
                // RaisePropertyChanged is called on every set, including a set with an unchanged
                // value.
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        private string _sequenceName;

        public string SequenceName
        {
            get { return _sequenceName;  }
            set
            {
                _sequenceName = value;
                RaisePropertyChanged(() => SequenceName);
            }
        }
        
        private ReadOnlyCollection<SequenceValidationResult> _results;
        public ReadOnlyCollection<SequenceValidationResult> Results
        {
            get { return _results; }
            set { 
                _results = value;
                RaisePropertyChanged(() => Results);
            }
        }
    }
}
