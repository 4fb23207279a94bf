/*
 * Works out which available device replaces each missing device in a sequence. A view model tries
 * to build the solutions, and the repair dialog opens only when that attempt fails. The view
 * model's solution, save choice and result then go back to the caller.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    /// <summary>
    /// Works out the replacements for missing devices, asking the user only when a device has
    /// several candidates.
    /// </summary>
    public class RepairSequenceFactory : IRepairSequenceFactory
    {
        private readonly Window _window;

        public RepairSequenceFactory(Window window)
        {
            _window = window;
        }

        public RepairSequenceViewModel.RepairResults RepairSequence(List<DeviceDefinition> missingDevices, List<DeviceDefinition> availableDevices,
            out Dictionary<DeviceDefinition, DeviceDefinition> result, out bool save)
        {
            var viewModel = new RepairSequenceViewModel(missingDevices, availableDevices);
            // When BuildSolutions returns true, no dialog opens, so result, save and the return
            // value come straight from the automatic build.
            if (!viewModel.BuildSolutions())
            {
                new RepairSequenceView(_window, viewModel).ShowDialog();
            }
            result = viewModel.Solution;
            save = viewModel.SaveSolution;
            return viewModel.Result;
        }
    }
}
