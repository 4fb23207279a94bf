/*
 * Extends the about box model for the startup splash screen with a status message, an optional
 * one-shot startup action and a cancel command. SetStartupAction stores the action and shows and
 * enables the startup option; setting StartupOptionFired to true then runs the action once, after
 * which the option is disabled, so further firing does nothing until SetStartupAction is called
 * again. The cancel command clears its enabled flag and asks the running App to cancel loading.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// ViewMode for the splash screen, includes extra startup options.
    /// </summary>
    public class SplashScreenViewModel: AboutBoxViewModel
    {
        private bool _showStartupOptions;
        private string _displayStatusMessage;
        private bool _enableStartupOptions;
        private bool _startupOptionFired;
        private ICommand _cancelSplashScreenCommand;
        private bool _isCancelEnabled = true;
        private Action _startupAction;


        public SplashScreenViewModel() : base()
        {
            _showStartupOptions = false;
            _enableStartupOptions = false;
            _startupOptionFired = false;
        }

        /// <summary>
        /// Message to display during startups.
        /// </summary>
        public string DisplayStatusMessage
        {
            get { return _displayStatusMessage; }
            set
            {
                // Only a real change raises a notification here, as in IsCancelEnabled and
                // EnableStartupOptions; ShowStartupOptions and StartupOptionFired notify on every
                // set.
                if (_displayStatusMessage != value)
                {
                    _displayStatusMessage = value;
                    RaisePropertyChanged(() => DisplayStatusMessage);
                }
            }
        }

        /// <summary>
        /// Set/Get if the Cancel command is enabled
        /// </summary>
        public bool IsCancelEnabled
        {
            get { return _isCancelEnabled; }
            set
            {
                if (_isCancelEnabled != value)
                {
                    _isCancelEnabled = value;
                    RaisePropertyChanged(() => IsCancelEnabled);
                }
            }
        }

        /// <summary>
        /// Get/set if a startup option is visible
        /// </summary>
        public bool ShowStartupOptions
        {
            get { return _showStartupOptions; }
            set
            {
                _showStartupOptions = value;
                RaisePropertyChanged(() => ShowStartupOptions);
            }
        }

        [Bindable(true)]
        public bool IsTopmost
        {
            // Always true; there is no setter, so it never raises a change.
            get { return true; }
        }

        /// <summary>
        /// Get/set if the startup option is enabled
        /// </summary>
        public bool EnableStartupOptions
        {
            get { return _enableStartupOptions; }
            set
            {
                if (_enableStartupOptions != value)
                {
                    _enableStartupOptions = value;
                    RaisePropertyChanged(() => EnableStartupOptions);
                }
            }
        }

        /// <summary>
        /// Get/set if the startup option has been fired, running the startup action
        /// </summary>
        public bool StartupOptionFired
        {
            get { return _startupOptionFired; }
            set
            {
                _startupOptionFired = value;
                RaisePropertyChanged(() => StartupOptionFired);
                //Do the Action
                if ((_enableStartupOptions && _showStartupOptions) && value)
                {
                    OnStartupAction();
                }
            }
        }

        public void SetStartupAction(Action startupAction)
        {
            _startupAction = startupAction;
            ShowStartupOptions = true;
            EnableStartupOptions = true;
            // Resetting to false comes after enabling, and a false value never triggers the
            // action, so registering an action does not run it.
            StartupOptionFired = false;
        }

        private void OnStartupAction()
        {
            // The checks are repeated because this method also needs a stored action;
            // EnableStartupOptions is cleared only after the action returns, so an exception from
            // the action leaves the option enabled.
            if (_showStartupOptions && _enableStartupOptions && _startupAction != null)
            {
                _startupAction();
                EnableStartupOptions = false;
            }
        }

        /// <summary>
        /// Get the Cancel command
        /// </summary>
        public ICommand CancelSplashScreenCommand
        {
            get
            {
                if (_cancelSplashScreenCommand == null)
                {
                    _cancelSplashScreenCommand = new RelayCommand(CancelSplashScreen);
                }

                return _cancelSplashScreenCommand;
            }
        }

        /// <summary>
        /// On ACtion for the canceling of the splash screen
        /// </summary>
        private void CancelSplashScreen()
        {
            // Cleared before the request and left false afterwards; if the current application is
            // not an App, nothing is requested and only this flag changes.
            this.IsCancelEnabled = false;
            var app = Application.Current as App;
            app?.RequestLoadCancel();
        }
    }
}
