/*
 * Opens the sequence editor and the run-options box as modal dialogs owned by the window given at
 * construction, and turns each dialog's result into a bool.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    public class EditSequenceFactory : IEditSequenceFactory, IStartRunFactory
    {
        private readonly Window _window;
        public EditSequenceFactory(Window window)
        {
            _window = window;
        }

        public bool EditSequence(SequencerEditViewModel sequenceViewModel)
        {
            try
            {
                EditSequenceView editSequenceView = new EditSequenceView(_window, sequenceViewModel);
                bool? result = editSequenceView.ShowDialog();
                // Any result other than true, including null, is returned as false, the same as a
                // cancel.
                return result.GetValueOrDefault(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool ShowStartRunBox(SequenceRunOptionsViewModel viewModel)
        {
            SequenceRunOptionsView repeatBoxView = new SequenceRunOptionsView(_window, viewModel);
            // Returns true only when the options dialog was accepted; null or false both give
            // false.
            return repeatBoxView.ShowDialog().GetValueOrDefault(false);
        }
    }
}
