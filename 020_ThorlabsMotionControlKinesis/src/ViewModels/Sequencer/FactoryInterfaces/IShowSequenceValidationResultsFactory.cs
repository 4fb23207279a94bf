/*
 * Shows sequence validation results, either as view-model collections with a message or as a
 * message with a title. Both forms take canCancel and return a boolean.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    public interface IShowSequenceValidationResultsFactory
    {
        bool ShowResults(List<ValidationResultsCollectionViewModel> results, string message, bool canCancel);

        bool ShowResults(string message, string title, bool canCancel);

    }
}
