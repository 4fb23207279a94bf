/*
 * Hosts the sequence manager dialog. It creates one shared info view model and builds the function
 * view models that the mask allows, all sharing that instance. It selects the first function and
 * asks every function to refresh its text each time the shared data raises ContentUpdated. A merge
 * factory assigned here is passed on to merge functions, and OK only closes the dialog through the
 * close factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerViewModel : ObservableObject
    {
        /// <summary>
        /// Represents the mask that is used to decide which functions are available in the sequence manager
        /// </summary>
        [Flags]
        public enum FunctionMask
        {
            /// <summary>
            /// Shows availability of removing a device from a sequence.
            /// </summary>
            RemoveDevice = 1,

            /// <summary>
            /// Shows availability of removing devices from a sequence.
            /// </summary>
            RemoveDevices = 2,

            /// <summary>
            /// Shows availability of splitting a sequence 
            /// </summary>
            SplitSequence = 4,

            /// <summary>
            /// Shows availability of merging 2 sequences 
            /// </summary>
            MergeSequences = 8,

            /// <summary>
            /// Shows availability of replacing a device a sequence.
            /// </summary>
            ReplaceDevice = 3,

            /// <summary>
            /// All sequence manager functions should be shown
            /// </summary>
            AllFunctions = RemoveDevice | RemoveDevices | SplitSequence| MergeSequences| ReplaceDevice
        };


        /// <summary>
        /// Must be set before the OK command runs, because OK calls it without a null check.
        /// </summary>
        public  IDialogCloseFactory DialogCloseFactory { get; set; }

        private ObservableCollection<SequenceManagerFunctionViewModel> _functions;
        private SequenceManagerFunctionViewModel _selectedFunction;
        private readonly SequenceManagerSequenceInfoViewModel _data;
        private ICommand _getOKRelayCommand;
        private IMergeDeviceSequenceFactory _mergeDeviceSequenceFactory;

        public ICommand ClickOKCommand
        {
            get
            {
                if (_getOKRelayCommand == null) _getOKRelayCommand = new RelayCommand(OK);
                return _getOKRelayCommand;
            }
        }

        public SequenceManagerViewModel(SequenceCollectionViewModel sequenceCollection, FunctionMask functionMask = FunctionMask.AllFunctions)
        {
            // Every function gets this same instance, so a selection made in one function is seen
            // by all of them.
            _data = new SequenceManagerSequenceInfoViewModel(sequenceCollection);
            // The info view model's constructor has already raised ContentUpdated before this
            // subscription, so those early events reach no one here.
            _data.ContentUpdated += Data_ContentUpdated;

            var temp = new List<SequenceManagerFunctionViewModel>();
            // The order of these checks fixes the order of Functions: remove, replace, split,
            // merge.
            if ((functionMask & FunctionMask.RemoveDevice) == FunctionMask.RemoveDevice)
            {
                temp.Add(new SequenceManagerRemoveViewModel(_data));
            }
            // ReplaceDevice is 3, which is RemoveDevice plus RemoveDevices, so this test passes
            // only when both bits are set. For a mask of 2, neither remove nor replace is added;
            // for a mask of 3, both are added. AllFunctions works out to 15.
            if ((functionMask & FunctionMask.ReplaceDevice) == FunctionMask.ReplaceDevice)
            {
                temp.Add(new SequenceManagerReplaceViewModel(_data));
            }
            if ((functionMask & FunctionMask.SplitSequence) == FunctionMask.SplitSequence)
            {
                temp.Add(new SequenceManagerSplitViewModel(_data));
            }
            if ((functionMask & FunctionMask.MergeSequences) == FunctionMask.MergeSequences)
            {
                temp.Add(new SequenceManagerMergeViewModel(_data));
            }
            Functions = new ObservableCollection<SequenceManagerFunctionViewModel>(temp);
            // A mask that matches nothing leaves SelectedFunction null.
            if (temp.Count > 0) SelectedFunction = temp[0];
            // The text is computed here because the earlier ContentUpdated events were missed.
            UpdateText();
        }

        /// <summary>
        /// The merge sequence factory
        /// </summary>
        public IMergeDeviceSequenceFactory MergeDeviceSequenceFactory
        {
            get { return _mergeDeviceSequenceFactory; }
            set
            {
                //Assign to all available MergeDeviceViewModels 
                _mergeDeviceSequenceFactory = value;
                // The factory goes only to merge functions that exist now; Functions must not be
                // null when this setter runs.
                foreach (var functionViewModel in Functions)
                {
                    if (functionViewModel is SequenceManagerMergeViewModel)
                        (functionViewModel as SequenceManagerMergeViewModel).MergeDeviceSequenceFactory = value;
                }
            }
        }

        /// <summary>
        /// Every function is refreshed, not only the selected one, because they all read the same
        /// shared data.
        /// </summary>
        private void Data_ContentUpdated(object sender, EventArgs e)
        {
            UpdateText();
        }

        public ObservableCollection<SequenceManagerFunctionViewModel> Functions
        {
            get { return _functions; }
            set
            {
                _functions = value;
                RaisePropertyChanged(() => Functions);
            }
        }

        public SequenceManagerFunctionViewModel SelectedFunction
        {
            get { return _selectedFunction; }
            set
            {
                _selectedFunction = value;
                RaisePropertyChanged(() => SelectedFunction);
            }
        }

        private void UpdateText()
        {
            // The backing field is read directly; the constructor sets Functions before the first
            // call.
            foreach (var function in _functions)
            {
                function.UpdateText();
            }
        }

        private void OK()
        {
            // OK performs no function action; it only closes the dialog.
            DialogCloseFactory.CloseDialog();
        }
    }
}
