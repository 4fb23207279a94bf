/*
 * Backs a startup about box that can run one startup action and can cancel loading.
 * SetStartupAction stores the action and turns the options on. Setting StartupOptionFired to true
 * while both options are on runs the action, then turns EnableStartupOptions off, so it does not
 * run again until SetStartupAction is called again. The cancel command disables itself and asks
 * the running App to cancel loading.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class StartupAboutBoxViewModel : AboutBoxViewModel
    {
        private bool _showStartupOptions;
        private bool _enableStartupOptions;
        private bool _startupOptionFired;
        /// <summary>
        /// Starts true so cancel works until its first use.
        /// </summary>
        private bool _isCancelEnabled=true;
        private ICommand _cancelSplashScreenCommand;
        private Action _startupAction;

        public StartupAboutBoxViewModel()
        {
            _showStartupOptions = false;
            _enableStartupOptions = false;
            _startupOptionFired = false;
        }

        public bool IsCancelEnabled
        {
            get { return _isCancelEnabled; }
            set
            {
                // Notifies only on a real change, unlike the other setters, which always notify.
                if (_isCancelEnabled != value)
                {
                    _isCancelEnabled = value;
                    this.RaisePropertyChanged(() => IsCancelEnabled);
                }
            }
        }

        public bool ShowStartupOptions
        {
            get { return _showStartupOptions; }
            set
            {
                _showStartupOptions = value;
                this.RaisePropertyChanged(() => ShowStartupOptions);
            }
        }

        public bool EnableStartupOptions
        {
            get { return _enableStartupOptions; }
            set
            {
                _enableStartupOptions = value;
                this.RaisePropertyChanged(() => EnableStartupOptions);
            }
        }

        public bool StartupOptionFired
        {
            get { return _startupOptionFired; }
            set
            {
                _startupOptionFired = value;
                this.RaisePropertyChanged(() => StartupOptionFired);
                // Change handlers run before this check and before the action.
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
            // Setting false resets the flag without running the action.
            StartupOptionFired = false;
        }

        private void OnStartupAction()
        {
            // With a null action nothing runs and the options stay enabled.
            if (_showStartupOptions && _enableStartupOptions && _startupAction!=null)
            {
                _startupAction();
                // If the action throws, this line is skipped and the options stay enabled.
                EnableStartupOptions = false;
            }
        }

        public ICommand CancelSplashScreenCommand
        {
            // Created on first access, then the same instance is returned.
            get { return _cancelSplashScreenCommand ?? (_cancelSplashScreenCommand = new RelayCommand(CancelSplashScreen)); }
        }

        private void CancelSplashScreen()
        {
            IsCancelEnabled = false;
            // If the current application is not an App, no cancel request is sent, but cancel
            // still stays disabled.
            var app = Application.Current as App;
            app?.RequestLoadCancel();
        }
    }
}
