/*
 * Backs the options dialog by editing a private copy of an AppConfig, so changes stay out of the
 * caller's instance until OK. Each bound property reads and writes the copy and raises change
 * notification. OK copies the edits back onto the original and closes the dialog, Cancel closes it
 * without copying, and Save writes the copy to the settings file without applying it.
 * DialogCloseFactory must be assigned before OK or Cancel runs; the view assigns it when it is
 * constructed.
 */
using System;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.TestClient.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Microsoft.Win32;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    public class OptionsViewModel : ObservableObject
    {
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        /// <summary>
        /// Each command is created on first access and then cached, so bindings get the same
        /// instance every time.
        /// </summary>
        public ICommand ClickSaveCommand
        {
            get { return _getSaveRelayCommand ?? (_getSaveRelayCommand = new RelayCommand(Save)); }
        }

        public ICommand ClickOKCommand
        {
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        public ICommand ClickBrowseCommand
        {
            get { return _getBrowseRelayCommand ?? (_getBrowseRelayCommand = new RelayCommand(Browse)); }
        }

        public OptionsViewModel(AppConfig config)
        {
            _original = config;            
            _copy = new AppConfig(config);            
        }

        private void OK()
        {
            // The original is updated in place, so every holder of that reference sees the new
            // values after OK.
            _original.Copy(_copy);
            DialogCloseFactory.CloseDialog();
        }

        private void Save()
        {
            // This writes the edited copy, not the original. Saving and then cancelling leaves the
            // file holding values the caller's config never received.
            AppConfig.SaveXML(App.SettingPath(App.ApplicationName + ".Config"), _copy);
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }

        private void Browse()
        {
            // The dialog opens with a file name of a single quote. After a folder is chosen, every
            // backslash-quote pair is stripped, so a result of X:\Results\' becomes X:\Results.
            var dialog = new SaveFileDialog()
            {
                Title = "Browse to location for all test results",
                FileName = "'"
            };

            bool result = dialog.ShowDialog() ?? false;

            if (result)
            {
                ResultsDirectory = dialog.FileName.Replace(@"\'", "");
            }
        }

        /// <summary>
        /// Exposes DisplayLogOutput under a different name for binding.
        /// </summary>
        public bool ShowOutputPanel
        {
            get { return _copy.DisplayLogOutput; }
            set
            {
                _copy.DisplayLogOutput = value;
                RaisePropertyChanged(()=> ShowOutputPanel);
            }
        }

        public bool KeepErrorsOnTop
        {
            get { return _copy.KeepErrorsOnTop; }
            set
            {
                _copy.KeepErrorsOnTop = value;
                RaisePropertyChanged(() => KeepErrorsOnTop);
            }
        }

        public bool LogDiagnostics
        {
            get { return _copy.LogDiagnostics; }
            set
            {
                _copy.LogDiagnostics = value;
                RaisePropertyChanged(() => LogDiagnostics);
            }
        }

        public bool LogInfo
        {
            get { return _copy.LogInfo; }
            set
            {
                _copy.LogInfo = value;
                RaisePropertyChanged(() => LogInfo);
            }
        }

        public bool LogTiming
        {
            get { return _copy.LogTiming; }
            set
            {
                _copy.LogTiming = value;
                RaisePropertyChanged(() => LogTiming);
            }
        }

        public string ResultsDirectory
        {
            get { return _copy.ResultsDirectory; }
            set
            {
                _copy.ResultsDirectory = value;
                RaisePropertyChanged(() => ResultsDirectory);
            }
        }

        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;
        private ICommand _getSaveRelayCommand;
        private ICommand _getBrowseRelayCommand;
        /// <summary>
        /// Holds the working values that the dialog edits; it is only pushed to _original by OK.
        /// </summary>
        private readonly AppConfig _copy;
        private readonly AppConfig _original;
    }
}
