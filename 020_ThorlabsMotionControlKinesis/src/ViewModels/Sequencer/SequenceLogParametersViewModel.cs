/*
 * Binds the logging options of a sequence to the view, reading and writing each value straight
 * through to the SequenceLogParameters model. Each setter for a sequence option changes the model
 * only when the value differs, then notifies the view and asks the owning sequence to mark itself
 * modified. Options that affect the log file name also recompute SequenceExampleFilename, the
 * file-name part of the model's SequenceLogFilename. Changes made directly on the model arrive
 * through SequenceLogParametersChanged and refresh the path and example name without marking the
 * sequence modified.
 */
using System;
using System.IO;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{

    public class SequenceLogParametersViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// May be null, since every MarkAsModified call on it is null-conditional.
        /// </summary>
        private readonly ISequenceViewModel _owner;
        private readonly SequenceLogParameters _logParameters;

        /// <summary>
        /// Cached file-name part of the model's generated log file name, kept current by the
        /// setters and by the model change event.
        /// </summary>
        private string _sequenceExampleFilename;

        private ICommand _getBrowseFileCommand ;

        /// <summary>
        /// Folder browsing window selector
        /// </summary>
        

        // ReSharper disable once InconsistentNaming
        public IFolderBrowserFactory FolderBrowserFactory;

        private bool _showOptions;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        public ICommand ClickBrowseFileCommand => _getBrowseFileCommand ??
                                                  (_getBrowseFileCommand = new RelayCommand(BrowseFile));

        /// <summary>
        /// Subscribes to the model's change event and fills in the example name at once, so the
        /// view shows a file name before any option is touched.
        /// </summary>
        public SequenceLogParametersViewModel(SequenceLogParameters logParameters, ISequenceViewModel owner)
        {
            _owner = owner;
            _logParameters = logParameters;
            _logParameters.SequenceLogParametersChanged+=LogParameters_SequenceLogParametersChanged;
            // Path.GetFileName strips the folder, so a generated path such as C:\logs\run.log is
            // shown as run.log.
            SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
            _showOptions = UserSequencerOptions.Instance.ShowLoggingOptions;
        }

        private void LogParameters_SequenceLogParametersChanged(object sender, EventArgs e)
        {
            // Only the path and example name are refreshed; the flag properties raise no
            // notification from this handler.
            RaisePropertyChanged(()=>SequenceLogPath);
            SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
        }

        /// <summary>
        /// Persisted to the shared user options instead of the sequence. Toggling it neither marks
        /// the sequence modified nor checks for an unchanged value.
        /// </summary>
        public bool ShowOptions
        {
            get { return _showOptions; }
            set
            {
                _showOptions = value;
                UserSequencerOptions.Instance.ShowLoggingOptions = value;
                RaisePropertyChanged(()=>ShowOptions);
            }
        }

        public string SequenceLogPath
        {
            get { return _logParameters.SequenceLogPath; }
            set
            {
                // The equality check stops re-entering the same path from marking the sequence
                // modified.
                if (_logParameters.SequenceLogPath != value)
                {
                    _logParameters.SequenceLogPath = value;
                    RaisePropertyChanged(() => SequenceLogPath);
                    // The owner is marked after the view is notified, so the sequence's modified
                    // flag follows the new path.
                    _owner?.MarkAsModified();
                }
            }
        }

        private void BrowseFile()
        {
            // FolderBrowserFactory must be assigned before this runs. The result goes through the
            // SequenceLogPath setter, so picking the current folder again changes nothing.
            SequenceLogPath = FolderBrowserFactory.GetFolder(SequenceLogPath, "Select Log Output Folder", true);
        }

        public string SequenceExampleFilename
        {
            get { return _sequenceExampleFilename; }
            set
            {
                _sequenceExampleFilename = value;
                RaisePropertyChanged(() => SequenceExampleFilename);
            }
        }
             
        public bool DeviceAttribute
        {
            get { return _logParameters.DeviceAttribute; }
            set
            {
                if (_logParameters.DeviceAttribute != value)
                {
                    _logParameters.DeviceAttribute = value;
                    RaisePropertyChanged(() => DeviceAttribute);
                    // This is one of four setters that recompute the example name, along with
                    // DateAttribute, IncrementAttribute and AppendSequenceLog.
                    SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool DateAttribute
        {
            get { return _logParameters.DateAttribute; }
            
            set
            {
                if (_logParameters.DateAttribute != value)
                {
                    _logParameters.DateAttribute = value;
                    RaisePropertyChanged(() => DateAttribute);
                    SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool IncrementAttribute
        {
            get { return _logParameters.IncrementAttribute; }

            set
            {
                if (_logParameters.IncrementAttribute != value)
                {
                    _logParameters.IncrementAttribute = value;
                    RaisePropertyChanged(() => IncrementAttribute);
                    SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool LogInfoToMainLog
        {
            get { return _logParameters.LogInfoToMainLog; }

            set
            {
                if (_logParameters.LogInfoToMainLog != value)
                {
                    // This and the other event options leave the example name alone and only mark
                    // the owner modified.
                    _logParameters.LogInfoToMainLog = value;
                    RaisePropertyChanged(() => LogInfoToMainLog);
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool EnableSequenceLog
        {
            get { return _logParameters.EnableSequenceLog; }

            set
            {
                if (_logParameters.EnableSequenceLog != value)
                {
                    _logParameters.EnableSequenceLog = value;
                    RaisePropertyChanged(() => EnableSequenceLog);
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool AppendSequenceLog
        {
            get { return _logParameters.AppendSequenceLog; }

            set
            {
                if (_logParameters.AppendSequenceLog != value)
                {
                    _logParameters.AppendSequenceLog = value;
                    RaisePropertyChanged(() => AppendSequenceLog);
                    // The append option also refreshes the example name after updating the model.
                    SequenceExampleFilename = Path.GetFileName(_logParameters.SequenceLogFilename());
                    _owner?.MarkAsModified();
                }
            }
        }

        /// <summary>
        /// This and the event and comment options below follow the same pattern: change only on a
        /// different value, notify, then mark the owner modified.
        /// </summary>
        public bool LogSequenceEvents
        {
            get { return _logParameters.LogSequenceEvents; }

            set
            {
                if (_logParameters.LogSequenceEvents != value)
                {
                    _logParameters.LogSequenceEvents = value;
                    RaisePropertyChanged(() => LogSequenceEvents);
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool LogDeviceEvents
        {
            get { return _logParameters.LogDeviceEvents; }

            set
            {
                if (_logParameters.LogDeviceEvents != value)
                {
                    _logParameters.LogDeviceEvents = value;
                    RaisePropertyChanged(() => LogDeviceEvents);
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool LogComments
        {
            get { return _logParameters.LogComments; }

            set
            {
                if (_logParameters.LogComments != value)
                {
                    _logParameters.LogComments = value;
                    RaisePropertyChanged(() => LogComments);
                    _owner?.MarkAsModified();
                }
            }
        }

        public bool LogHeader
        {
            get { return _logParameters.LogHeader; }

            set
            {
                if (_logParameters.LogHeader != value)
                {
                    _logParameters.LogHeader = value;
                    RaisePropertyChanged(() => LogHeader);
                    _owner?.MarkAsModified();
                }
            }
        }

        #endregion Properties
    }
}
