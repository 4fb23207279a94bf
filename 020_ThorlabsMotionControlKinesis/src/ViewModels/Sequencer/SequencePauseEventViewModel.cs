/*
 * Edits a pause event, passing Message, Sound, Name and Description through to the underlying
 * SequencePauseEvent and marking the element modified on each change. The display text is a
 * shortened form of the message, and the display name falls back to "Pause". The constructor loads
 * the names of the system sounds and replaces a stored sound that is not in that list with
 * "[None]". A command plays the chosen sound. Validation adds no results and only clears the
 * invalid flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class SequencePauseEventViewModel : SequenceEventBaseViewModel
    {
        #region Fields

        private readonly SequencePauseEvent _sequenceEvent;

        #endregion
        #region Command

        private ICommand _getTestCommand;
        public ICommand ClickTestCommand { get { return _getTestCommand ?? (_getTestCommand = new RelayCommand(TestSound)); } }

        #endregion

        #region Constructor

        public SequencePauseEventViewModel(SequencePauseEvent sequenceEvent, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel, "Wait", false)
        {
            _sequenceEvent = sequenceEvent;
            DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Pause" : _sequenceEvent.Name;
            DisplayText = DisplayMessageUpdate(_sequenceEvent.Message);
            // Clears the modified flag so a freshly built event starts unmodified.
            CreateViewModels();
            Sounds = SystemSoundCollection2.SystemSoundsByName(true);
            // Runs after the modified flag was cleared. Because the Sound setter marks the element
            // modified, an event whose stored sound is not in the list starts out modified.
            if (Sounds.Contains(Sound) != true)
            {
                Sound = "[None]";
            }
        }

        #endregion

        #region methods

        private void CreateViewModels()
        {
            ClearModifiedFlag();
        }

        private void TestSound()
        {
            // Plays whichever name is selected, including the "[None]" replacement.
            SystemSoundCollection2.PlayNamedSound(Sound);
        }

        #endregion

        #region Properties

        public override SequenceEventBase SequenceEvent
        {
            get { return _sequenceEvent; }
        }

        public string Message
        {
            get { return _sequenceEvent.Message; }
            set
            {
                _sequenceEvent.Message = value;
                RaisePropertyChanged(() => Message);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayText = DisplayMessageUpdate(_sequenceEvent.Message);
            }
        }

        public string Sound
        {
            get { return _sequenceEvent.Sound; }
            set
            {
                _sequenceEvent.Sound = value;
                RaisePropertyChanged(() => Sound);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public List<string> Sounds { get; }

        /// <summary>
        /// Empty or null messages show "Pause Sequence". Messages of 20 or more characters keep
        /// their first 18, trimmed, plus "...". Example: a 25-character message shows 18 characters
        /// followed by "...", while a 19-character message is shown in full.
        /// </summary>
        private string DisplayMessageUpdate(string message)
        {
            if (string.IsNullOrEmpty(message)) return "Pause Sequence";
            if (message.Length >= 20) return message.Substring(0,18).Trim() + "...";
            return message;
        }

        public string Description
        {
            get { return _sequenceEvent.Description ?? ""; }
            set
            {
                _sequenceEvent.Description = value;
                RaisePropertyChanged(() => Description);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public string Name
        {
            get { return _sequenceEvent.Name ?? "Unnamed"; }
            set
            {
                _sequenceEvent.Name = value;
                RaisePropertyChanged(() => Name);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Pause" : _sequenceEvent.Name;
            }
        }
        
        #endregion

        #region Validation

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // No pause setting is checked, so nothing is added to results after the flag is
            // cleared.
            ClearInvalidFlag();
            return !IsInvalid;
        }
        #endregion

    }
}
