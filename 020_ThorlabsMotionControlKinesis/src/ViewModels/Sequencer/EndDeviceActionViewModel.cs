/*
 * Represents the fixed End marker that closes a device's function list in a sequence: it works at
 * the Function level, shows the name End with empty detail and description, has no parameters to
 * show, and cannot be manipulated or viewed. Validation ignores its arguments and adds nothing to
 * the result list.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class EndDeviceActionViewModel : SequenceElementViewModel
    {


        public EndDeviceActionViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _level = LevelTypes.Function;
        }
        // This is the sequence element from which the function was created
        public DeviceSequenceViewModel Owner
        {
            // Returns null when the element owner is not a DeviceSequenceViewModel, because the
            // cast uses as.
            get { return ElementOwner as DeviceSequenceViewModel; }
        }

        // Used in views
        public string FunctionName
        {
            get { return "End"; }
        }

        public string FunctionDetail
        {
            get { return ""; }
        }

        public string Description
        {
            get { return ""; }
        }

        public bool ShowParameters
        {
            get { return false; }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect,
            List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // Clearing the flag first keeps a flag set by an earlier validation from carrying over
            // into this result.
            ClearInvalidFlag();

            return !IsInvalid;
        }

        public override bool CanManipulate
        {
            get { return false; }
        }

        public override bool CanView
        {
            get { return false; }
        }
    }
}
