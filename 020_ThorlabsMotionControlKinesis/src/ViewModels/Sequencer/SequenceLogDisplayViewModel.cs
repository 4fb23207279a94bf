/*
 * View model for a log pane bound to a live event logger while a sequence runs. It persists no
 * settings, and its close command works only once CanClose is set to true.
 */
using System.Windows.Input;
using JetBrains.Annotations;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    
    public class SequenceLogDisplayViewModel : EventLogDisplayViewModel, ISequenceLog
    {
        #region Fields

        private bool _canClose;

        private ICommand _getCloseEventCommand;

        private readonly ISequenceLogManager  _owner;

        private readonly string _loggerName;
        #endregion Fields

        #region Properties

        public ICommand ClickCloseEventCommand => _getCloseEventCommand??
                                                  (_getCloseEventCommand=new RelayCommand(CloseCommand));

        /// <summary>
        /// The logger name kept here is the one later passed to the owner when closing.
        /// </summary>
        [UsedImplicitly]
        public SequenceLogDisplayViewModel(ISequenceLogManager owner, string logger) : base(logger)
        {
            _loggerName = logger;
            _owner = owner;
        }

        #endregion Properties
        public EventLogDisplayBaseViewModel BaseLogger => this;

        /// <summary>
        /// Resets CanClose and tears down any earlier logger before attaching the named one, so a
        /// repeated call replaces the previous logger. The close request still uses the name given
        /// to the constructor.
        /// </summary>
        public void Initialize(string logger, bool showID =false, bool showWindow =false)
        {
            CanClose = false;
            Uninitialize();
            _eventLogger = EventLogManager.EventLogger(logger, false);
            base.Initialize(showID,showWindow);
        }

        public override void SaveSettings()
        {
        }

        /// <summary>
        /// Does nothing while CanClose is false or when no owner was given.
        /// </summary>
        private void CloseCommand()
        {
            if (CanClose)
            {
                _owner?.CloseSequenceView(_loggerName);
            }
        }

        #region Properties

        public bool CanClose
        {
            get { return _canClose; }
            set
            {
                _canClose = value;
                RaisePropertyChanged(()=>CanClose);
            }
        }

        string ISequenceLog.LoggerName => LoggerName;
        #endregion Properties

    }
}
