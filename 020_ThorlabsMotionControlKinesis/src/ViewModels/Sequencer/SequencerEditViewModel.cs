/*
 * Drives the sequence editor dialog through cached relay commands for running, cancelling and
 * moving or editing elements. Edit and move commands find the current element from the sequencer's
 * selected tree item, treating the header as the whole sequence. Each is forwarded only when that
 * element's matching Can flag allows it, except Back, which has no flag. Both run commands refuse
 * when the sequence reports a step-count error. Otherwise they ask the sequence model to build run
 * options. Plain run closes the dialog at once; the options path first shows a run-options dialog
 * through StartRunfactory. The content pane width is read from UserSequencerOptions at
 * construction and written back through SetContentWidth.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequencerEditViewModel : ObservableObject
    {
        private readonly SequencerViewModel _sequencer;
        /// <summary>
        /// This reference is taken from the sequencer once, in the constructor, and
        /// SequenceViewModel returns this cached copy.
        /// </summary>
        private readonly SequenceViewModel _sequence;
        private ICommand _getStartRunRelayCommand;
        private ICommand _getStartRunOptionRelayCommand;
        private ICommand _getCancelRelayCommand;
        private ICommand _getPrevCommand;
        private ICommand _getNextCommand;
        private ICommand _getBackCommand;
        private ICommand _getDeleteCommand;
        private ICommand _getCutCommand;
        private ICommand _getCopyCommand;
        private ICommand _getPasteCommand;
        private double _contentWidth;


        /// <summary>
        /// Each command is created on first access and reused after that.
        /// </summary>
        public ICommand ClickStartRunCommand
        {
            get
            {
                return _getStartRunRelayCommand ?? (_getStartRunRelayCommand = new RelayCommand(StartRun));
            }
        }

        public ICommand ClickStartRunOptionsCommand
        {
            get
            {
                return _getStartRunOptionRelayCommand ?? (_getStartRunOptionRelayCommand = new RelayCommand(StartRunOptions));
            }
        }


        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel));
            }
        }

        public ICommand ClickPrevCommand
        {
            get
            {
                return _getPrevCommand ?? (_getPrevCommand = new RelayCommand(PrevCmd));
            }
        }

        public ICommand ClickNextCommand
        {
            get
            {
                return _getNextCommand ?? (_getNextCommand = new RelayCommand(NextCmd));
            }
        }

        public ICommand ClickDeleteCommand
        {
            get
            {
                return _getDeleteCommand ?? (_getDeleteCommand = new RelayCommand(DeleteCmd));
            }
        }

        public ICommand ClickBackCommand
        {
            get
            {
                return _getBackCommand ?? (_getBackCommand = new RelayCommand(BackCmd));
            }
        }


        public ICommand ClickCutCommand
        {
            get
            {
                return _getCutCommand ?? (_getCutCommand = new RelayCommand(CutCmd));
            }
        }
        public ICommand ClickCopyCommand
        {
            get
            {
                return _getCopyCommand ?? (_getCopyCommand = new RelayCommand(CopyCmd));
            }
        }
        public ICommand ClickPasteCommand
        {
            get
            {
                return _getPasteCommand ?? (_getPasteCommand = new RelayCommand(PasteCmd));
            }
        }



        /// <summary>
        /// DialogCloseFactory is used without a null check by the run and cancel paths, so it must
        /// be set first. StartRunfactory is null-checked.
        /// </summary>
        public IDialogCloseFactory DialogCloseFactory { get; set; }
        public IStartRunFactory StartRunfactory { get; set; }


        public SequencerEditViewModel(SequencerViewModel sequencer)
        {
            _sequencer = sequencer;
            _sequence = sequencer.SequenceViewModel;
            var pane = UserSequencerOptions.Instance.ContentPaneWidth;
            // A stored width below 250 is replaced by 450. For example, 0 gives 450 and 300 stays
            // 300.
            ContentWidth = pane < 250 ? 450 : pane;
        }

        public SequenceViewModel SequenceViewModel
        {
            get { return _sequence; }
        }

        public SequencerViewModel SequencerViewModel
        {
            get { return _sequencer; }
        }

        
        private void StartRun()
        {
            // The step-count error stops the run before any run options are built, and the dialog
            // stays open.
            if (SequenceViewModel.TotalStepCountError)
            {
                MessageBox.Show("Maximum number of sequence steps exceeded" + Environment.NewLine + "Reduce the number of repeat steps", "Run Sequence Error");
                return;
            }

            // The value returned here is not used, and the dialog is closed straight after.
            _sequence.Sequence.MakeRunOptions(false);
            DialogCloseFactory.CloseDialog();
        }

        private void StartRunOptions()
        {
            if (SequenceViewModel.TotalStepCountError)
            {
                MessageBox.Show("Maximum number of sequence steps exceeded" + Environment.NewLine + "Reduce the number of repeat steps", "Run Sequence Error");
                return;
            }

            // If the result is not a CustomRunOptions, the "as" cast gives null and nothing else
            // happens.
            var runOptions = _sequence.Sequence.MakeRunOptions(true) as Model.Sequencer.CustomRunOptions;
            if (runOptions != null)
            {
                var runOptionsVM = new SequenceRunOptionsViewModel(runOptions);
                // The editor closes only if the factory is set and the run-options box returns
                // true. If the user cancels that box, the editor stays open.
                if (StartRunfactory != null && StartRunfactory.ShowStartRunBox(runOptionsVM))
                {
                    DialogCloseFactory.CloseDialog();
                }
            }
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }

        /// <summary>
        /// Returns null when there is no sequencer or nothing is selected. A header selection maps
        /// to the sequence view model, so commands act on the whole sequence. Any other selection
        /// is returned as it is.
        /// </summary>
        private SequenceElementViewModel GetCurrentSequenceElement()
        {
            if (_sequencer == null ||_sequencer.SelectedTreeItem == null)
            {
                return null;
            }

            var selected = _sequencer.SelectedTreeItem;
            if (selected is SequenceHeaderViewModel)
            {
                return _sequencer.SequenceViewModel;
            }

            return selected;
        }

        private void PrevCmd()
        {
            var element = GetCurrentSequenceElement();
            // CanDoPrev is checked before the command runs, and the command is executed with a
            // null parameter. NextCmd follows the same pattern with CanDoNext.
            if (element != null && element.CanDoPrev)
            {
                element.ClickPrevElementCommand.Execute(null);
            }
        }

        private void NextCmd()
        {
            var element = GetCurrentSequenceElement();
            if (element != null && element.CanDoNext)
            {
                element.ClickNextElementCommand.Execute(null);
            }
        }

        private void DeleteCmd()
        {
            var element = GetCurrentSequenceElement();
            // Delete and Cut are both gated on CanRemove, while Copy and Paste use their own
            // flags.
            if (element != null && element.CanRemove)
            {
                element.RemoveSelected();
            }
        }

        private void BackCmd()
        {
            var element = GetCurrentSequenceElement();
            // Unlike the other edit commands, Back checks no Can flag and runs whenever an element
            // is found.
            if (element != null)
            {
                element.ClickUpElementCommand.Execute(null);
            }
        }

        private void CutCmd()
        {
            var element = GetCurrentSequenceElement();
            if (element != null && element.CanRemove)
            {
                element.CutCmd();
            }
        }

        private void CopyCmd()
        {
            var element = GetCurrentSequenceElement();
            if (element != null && element.CanCopy)
            {
                element.CopyCmd();
            }
        }

        private void PasteCmd()
        {
            var element = GetCurrentSequenceElement();
            if (element != null && element.CanPaste)
            {
                element.PasteCmd();
            }
        }


        public double ContentWidth
        {
            get { return _contentWidth; }
            set
            {
                _contentWidth = value;
                RaisePropertyChanged(() => ContentWidth);
            }
        }

        public void SetContentWidth(double width)
        {
            // Only the stored option is updated here. ContentWidth is left unchanged, so the new
            // value is read back only when a new editor is constructed.
            UserSequencerOptions.Instance.ContentPaneWidth = width;
        }
    }
}
