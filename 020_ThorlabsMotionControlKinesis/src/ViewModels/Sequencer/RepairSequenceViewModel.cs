/*
 * Works out how devices missing from a sequence can be replaced by available ones. BuildSolutions
 * creates one RepairSequenceItemViewModel per missing device, with the candidates from
 * FindCompatibleDevices, then classifies the whole set; afterwards every selection change in an
 * item calls back into UpdateResult. Solution maps each missing device to its chosen replacement
 * and is rebuilt only when all chosen replacements are distinct. The Repair and Cancel commands
 * set the final Result and close the dialog through DialogCloseFactory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{

    public class RepairSequenceViewModel : ObservableObject, IRepairSequenceOwner
    {
        private List<RepairSequenceItemViewModel> _optionViewModels;
        private readonly List<DeviceDefinition> _availableDevices;
        private bool _isSolved;
        private bool _saveSolution;
        private RepairResults _result;

        private ICommand _getCancelRelayCommand;
        private ICommand _getRepairRelayCommand;

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        /// <summary>
        /// Get the Repair command
        /// </summary>
        public ICommand ClickRepairCommand
        {
            get
            {
                if (_getCancelRelayCommand == null)
                {
                    _getCancelRelayCommand = new RelayCommand(Repair);
                }

                return _getCancelRelayCommand;
            }
        }

        /// <summary>
        /// Get the Cancel command
        /// </summary>
        public ICommand ClickCancelCommand
        {
            get
            {
                if (_getRepairRelayCommand == null)
                {
                    _getRepairRelayCommand = new RelayCommand(Cancel);
                }

                return _getRepairRelayCommand;
            }
        }

        public RepairSequenceViewModel(List<DeviceDefinition> missingDevices, List<DeviceDefinition> availableDevices)
        {
            MissingDevices = missingDevices;

            _availableDevices = availableDevices;

            // Until a solution is found, each missing device maps to null. ToDictionary throws if
            // missingDevices holds the same definition twice.
            Solution = missingDevices.ToDictionary(item => item, item => (DeviceDefinition)null);
            _result = RepairResults.Unsolvable;
            _isSolved = false;
        }

        public enum RepairResults
        {
            Cancelled,
            Unsolvable,
            AutoSolved,
            ManualSolved
        }


        /// <summary>
        /// A candidate needs a device prefix compatible with the target's; when the target names an
        /// actuator, the candidate's actuator must also be among the actuator names that the
        /// settings details list for the target's actuator settings ID. With no actuator named,
        /// prefix compatibility alone decides.
        /// </summary>
        public static List<DeviceDefinition> FindCompatibleDevices(DeviceDefinition target, List<DeviceDefinition> source)
        {
            string targetActuatorId = DeviceSettingsManagerExt.SettingsIDFromDeviceID((uint)target.DevicePrefix, target.Actuator);

            if (string.IsNullOrEmpty(target.Actuator))
            {
                return source
                    .Where(item => DeviceManager.AreDevicesCompatible(target.DevicePrefix, item.DevicePrefix))
                    .ToList();
            }

            var matchingDevices = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection((uint)target.DevicePrefix, null, targetActuatorId, null, true).Select(item => item.ActuatorName).ToList();

            return source.Where(item => DeviceManager.AreDevicesCompatible(target.DevicePrefix, item.DevicePrefix) && matchingDevices.Contains(item.Actuator)).ToList();

        }

        public bool BuildSolutions()
        {
            // With nothing missing, the result is AutoSolved with an empty Solution and no item
            // view models are built, so OptionViewModels stays null.
            if (MissingDevices.Count == 0)
            {
                Solution = new Dictionary<DeviceDefinition, DeviceDefinition>();
                _result = RepairResults.AutoSolved;
                return true;
            }

            var solutions = new List<RepairSequenceItemViewModel>();

            foreach (var target in MissingDevices)
            {
                solutions.Add(new RepairSequenceItemViewModel(this, target, FindCompatibleDevices(target, _availableDevices)));
            }

            OptionViewModels = solutions;

            InitialUpdateResult();

            // Returns false only for ManualSolved, which arises when no target is unsolvable and
            // not every target was auto-solved; Unsolvable and AutoSolved both return true.
            return _result == RepairResults.Unsolvable || _result == RepairResults.AutoSolved;
        }


        private bool IsSolutionSolved()
        {
            // Every item must have a selected option here. Devices are compared by full name, so
            // two targets mapped to the same replacement count once: three items choosing A, B and
            // A give 2 distinct names against 3 items, which is not solved.
            int distinctCount = OptionViewModels.Select(item => item.SelectedOption.DeviceReference.Fullname).Distinct().Count();

            return distinctCount == OptionViewModels.Count;
        }

        private void InitialUpdateResult()
        {
            // This check comes first because an Unsolvable item has no selected option for
            // IsSolutionSolved to read. More missing devices than available ones also rules out a
            // distinct assignment.
            if (OptionViewModels.Any(item => item.Result == RepairResults.Unsolvable) || OptionViewModels.Count > _availableDevices.Count)
            {
                _result = RepairResults.Unsolvable;
                IsSolved = false;
                return;
            }

            // When every target had exactly one candidate, the result stays automatic only if
            // those candidates all differ; two targets whose sole candidate is the same device
            // give Unsolvable.
            if (OptionViewModels.All(item => item.Result == RepairResults.AutoSolved))
            {
                if (IsSolutionSolved())
                {
                    _result = RepairResults.AutoSolved;
                    Solution = OptionViewModels.ToDictionary(item => item.Target, item => item.SelectedOption);
                    IsSolved = true;
                }
                else
                {
                    _result = RepairResults.Unsolvable;
                    IsSolved = false;
                }
                return;
            }

            UpdateResult();
        }

        public void UpdateResult()
        {
            // A call from a selection change always reports ManualSolved, even when the first
            // classification was AutoSolved; Solution keeps its last value while selections
            // collide.
            _result = RepairResults.ManualSolved;
            IsSolved = IsSolutionSolved();
            if (IsSolved)
            {
                Solution = OptionViewModels.ToDictionary(item => item.Target, item => item.SelectedOption);
            }
        }

        public List<RepairSequenceItemViewModel> OptionViewModels
        {
            get { return _optionViewModels; }
            set
            {
                _optionViewModels = value;
                RaisePropertyChanged(() => OptionViewModels);
            }
        }

        public List<DeviceDefinition> MissingDevices { get; }

        public Dictionary<DeviceDefinition, DeviceDefinition> Solution { get; set; }

        public RepairResults Result => _result;

        public bool IsSolved
        {
            get { return _isSolved; }
            set
            {
                _isSolved = value;
                RaisePropertyChanged(() => IsSolved);
            }
        }

        public bool SaveSolution
        {
            get { return _saveSolution; }
            set
            {
                _saveSolution = value;
                RaisePropertyChanged(() => SaveSolution);
            }
        }


        /// <summary>
        /// Repair records ManualSolved whatever the earlier classification was, and Cancel records
        /// Cancelled; both need DialogCloseFactory to be set.
        /// </summary>
        private void Repair()
        {
            _result = RepairResults.ManualSolved;
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            _result = RepairResults.Cancelled;
            DialogCloseFactory.CancelDialog();
        }
    }
}
