/*
 * Holds the choice for one missing device in a sequence repair: the target, a view model for it,
 * and a dictionary of candidate devices, each with its own view model. The constructor classifies
 * the target by candidate count and preselects a candidate, and each later change of selection
 * asks the owner to recompute the overall result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{

    public class RepairSequenceItemViewModel : ObservableObject
    {
        private readonly IRepairSequenceOwner _owner;
        private DeviceDefinition _selectedOption;

        public RepairSequenceItemViewModel(IRepairSequenceOwner owner, DeviceDefinition target, List<DeviceDefinition> options)
        {
            Target = target;
            TargetVM = DeviceReferenceViewModel.GetDeviceReferenceViewModel(target.DeviceReference, false);
            // ToDictionary throws if the same candidate appears twice in options.
            Options = options.ToDictionary(item => item, item => DeviceReferenceViewModel.GetDeviceReferenceViewModel(item.DeviceReference, true));

            // Zero candidates make the target Unsolvable with nothing selected; one makes it
            // AutoSolved; two or more make it ManualSolved. In the last two cases the first key in
            // the dictionary's enumeration order is preselected.
            switch (Options.Count)
            {
                case 0:
                {
                    Result = RepairSequenceViewModel.RepairResults.Unsolvable;
                    SelectedOption = null;
                    break;
                }
                case 1:
                {
                    Result = RepairSequenceViewModel.RepairResults.AutoSolved;
                    SelectedOption = Options.FirstOrDefault().Key;
                    break;
                }
                default:
                {
                    Result = RepairSequenceViewModel.RepairResults.ManualSolved;
                    SelectedOption = Options.FirstOrDefault().Key;
                    break;
                }
            }

            // Assigned only after the initial selection, so the SelectedOption setter runs with a
            // null owner and does not call UpdateResult while the owner is still building its list
            // of items.
            _owner = owner;
        }

        public DeviceReferenceViewModel TargetVM { get; }

        public DeviceDefinition Target { get; }

        public Dictionary<DeviceDefinition, DeviceReferenceViewModel> Options { get; }

        public RepairSequenceViewModel.RepairResults Result { get; }

        public DeviceDefinition SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                _selectedOption = value;
                RaisePropertyChanged(() => SelectedOption);
                _owner?.UpdateResult();
            }
        }
    }
}
