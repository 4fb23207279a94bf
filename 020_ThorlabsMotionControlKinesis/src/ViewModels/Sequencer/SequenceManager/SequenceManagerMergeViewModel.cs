/*
 * Merge panel of the sequence manager. UpdateText requires at least two selected sequences;
 * UpdateMergeText then checks that the new sequence name is non-empty and unused. It sets
 * MergeText either to a prompt or to the reason merging is blocked, and its result becomes
 * CanMergeSequences. The merge command resets MergeDeviceSequenceFactory when one is set and then
 * shows MergeText in an OK/Cancel message box. ResolveMergeIssues asks the factory how to combine
 * two device sequences.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using System.Windows.Input;
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerMergeViewModel : SequenceManagerFunctionViewModel
    {
        string _mergeText;
        bool _canMergeSequences;
        bool _closeMergedSequences;
        private ICommand _getMergeRelayCommand;
        private TimeSpan _mergeTolerance = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Optional: when null, ResetMergeIssues does nothing and ResolveMergeIssues falls back to
        /// UseFirst.
        /// </summary>
        public IMergeDeviceSequenceFactory MergeDeviceSequenceFactory { get; set; }
        public ICommand ClickMergeRelayCommand
        {
            get
            {
                return _getMergeRelayCommand ??
                       (_getMergeRelayCommand = new RelayCommand(MergeSequences));
            }
        }

        public SequenceManagerMergeViewModel(SequenceManagerSequenceInfoViewModel functionData)
            : base(functionData, "Merge Sequences")
        { }

        public string MergeText
        {
            get { return _mergeText; }
            set
            {
                _mergeText = value;
                RaisePropertyChanged(() => MergeText);
            }
        }

        public bool CloseMergedSequences
        {
            get { return _closeMergedSequences; }
            set
            {
                _closeMergedSequences = value;
                RaisePropertyChanged(() => CloseMergedSequences);
            }
        }

        public bool CanMergeSequences
        {
            get { return _canMergeSequences; }
            set
            {
                _canMergeSequences = value;
                RaisePropertyChanged(() => CanMergeSequences);
            }
        }

        public TimeSpan MergeTolerance
        {
            get { return _mergeTolerance; }
            set
            {
                _mergeTolerance = value;
                RaisePropertyChanged(() => MergeTolerance); 
            }
        }

        private bool UpdateMergeText()
        {
            if (string.IsNullOrEmpty(_functionData.NewSequenceName))
            {
                MergeText = string.Format("Please enter a name for the new sequence");
                return false;
            }

            // Names are compared exactly and case-sensitively with ==, so a name differing only in
            // case counts as new.
            if (_functionData.SequenceCollection.SequenceViewModels.AsEnumerable().Any(item => item.SequenceName == _functionData.NewSequenceName))
            {
                MergeText = string.Format("Sequence {0} already exists", _functionData.NewSequenceName);
                return false;
            }

            // Aggregate seeds with "Merge" and adds a comma before each name, so selected
            // sequences A and B give "Merge, A, B into new sequence".
            MergeText = _functionData.SelectedSequences.Select(item => item.SequenceName).Aggregate("Merge", (i, j) => i + ", " + j) + " into new sequence";

            return true;
        }

        public override void UpdateText()
        {
            // This check comes first, so with fewer than two selections the name checks are
            // skipped and merging stays disabled.
            if (_functionData.SelectedSequences.Count < 2)
            {
                MergeText = "Please select at least two sequences to merge.";
                CanMergeSequences = false;
                return;
            }

            MergeText = "Not Yet Implemented";

            CanMergeSequences = UpdateMergeText();
        }

        private void MergeSequences()
        {
            // Runs before the prompt, so the factory is reset for each merge attempt.
            ResetMergeIssues();

            MessageBox.Show(MergeText, "Sequence Manager", MessageBoxButton.OKCancel);
        }

        private void ResetMergeIssues()
        {
            if (MergeDeviceSequenceFactory != null)
                MergeDeviceSequenceFactory.Reset();
        }

        private MergeConfictResult ResolveMergeIssues(DeviceSequenceXML first, DeviceSequenceXML second)
        {
            if (MergeDeviceSequenceFactory == null)
                return MergeConfictResult.UseFirst;

            return MergeDeviceSequenceFactory.ResolveMergeIssues(first, second);
        }
    }
}
