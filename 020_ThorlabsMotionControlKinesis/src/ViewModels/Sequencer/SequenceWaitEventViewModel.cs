/*
 * Wraps a wait step of a sequence for the editor, passing edits of the wait time, name and
 * description to the model. Each edit raises change notifications and marks the element modified.
 * The display text is the wait time in TimeSpan's general short format and is rebuilt whenever the
 * time changes. Editor bounds of zero to 24 hours are exposed. Validation rejects any wait that is
 * not above zero or is over 24 hours.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class SequenceWaitEventViewModel : SequenceEventBaseViewModel
    {
        private readonly SequenceWaitEvent _sequenceEvent;

        public SequenceWaitEventViewModel(SequenceWaitEvent sequenceEvent, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) 
            : base(sequenceOwner, sequenceElementOwner, topLevel, "Wait", false)
        {
            _sequenceEvent = sequenceEvent;
            // A null or empty model name falls back to "Wait" for display.
            DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Wait" : _sequenceEvent.Name;
            DisplayText = WaitTimeString;
            // The modified flag is cleared after the display values are set up.
            CreateViewModels();
        }

        private void CreateViewModels()
        {
            ClearModifiedFlag();
        }

        public override SequenceEventBase SequenceEvent
        {
            get { return _sequenceEvent; }
        }

        public string WaitTimeString
        {
            get
            {
                // The "g" format drops leading zero days and is culture-sensitive. For example, 90
                // seconds gives "0:01:30".
                return _sequenceEvent.WaitTime.ToString("g");
            }
        }

        public TimeSpan WaitTime
        {
            get { return _sequenceEvent.WaitTime; }
            // Both WaitTime and WaitTimeString are raised because the string is derived from the
            // time. There is no equality check, so every assignment marks the element modified.
            set
            {
                _sequenceEvent.WaitTime = value;
                RaisePropertyChanged(() => WaitTime);
                RaisePropertyChanged(() => WaitTimeString);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayText = WaitTimeString;
            }
        }

        public TimeSpan MinimumWaitTime 
        {
            get
            {
                return new TimeSpan(0, 0, 0);
            }
        }

        public TimeSpan MaximumWaitTime
        {
            get
            {
                // 24 hours equals the 86,400,000 ms upper limit used in ValidateElement.
                return new TimeSpan(24, 0, 0);
            }
        }

        public string Description
        {
            get
            {
                return _sequenceEvent.Description ?? "";
            }
            set
            {
                _sequenceEvent.Description = value;
                RaisePropertyChanged(() => Description);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public string Name
        {
            get
            {
                return _sequenceEvent.Name ?? "Unnamed";
            }
            set
            {
                _sequenceEvent.Name = value;
                RaisePropertyChanged(() => Name);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Wait" : _sequenceEvent.Name;
            }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            ClearInvalidFlag();
            // 86,400,000 ms is 24 hours. Exactly 24 hours passes, 24 hours plus 1 ms fails, and
            // zero or negative fails. autoCorrect is not used.
            if (_sequenceEvent.WaitTime.TotalMilliseconds <= 0 || _sequenceEvent.WaitTime.TotalMilliseconds > 86400000d)
            {
                // The reported value uses the default TimeSpan format, not the "g" format used for
                // display.
                results.Add(new SequenceValidationResult(eventNo, null, _sequenceEvent.WaitTime.ToString(), "Invalid Wait Time"));
                MarkAsInvalid(InvalidType.Invalid, false);
            }
            return !IsInvalid;
        }
    }
}
