/*
 * Collects lines for a modal log dialog into DisplayItems, then asks DisplayErrorLoggerFactory to
 * show a dialog bound to this view model. DisplayMessage adds an optional one-shot header, a
 * caller's detail and the logger's recorded errors. The DisplayError overloads may first record a
 * new error, then list every recorded error. The logger is picked once in the constructor and
 * shared by all calls. DisplayErrorLoggerFactory must be set before any display call, and
 * DialogCloseFactory before the OK command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class CommonEventLogDisplayViewModel : ObservableObject, IEventLoggerDisplay
    {
        /// <summary>
        /// Lines for the top of the next DisplayMessage only; DisplayMessage sets it back to null
        /// once used.
        /// </summary>
        IList<string> _header;
        private readonly EventLogger _eventLogger;
        ICommand _getOKCommand;
        ICommand _getCopyClipboardCommand;

        ObservableCollection<EventLogViewModelItem> _displayContent;

        private string _title;
        private string _message;

        /// <summary>
        /// Wraps text or logger entries into TextViewModel lines of one color and weight.
        /// </summary>
        class EventLogDisplayContent : ObservableCollection<EventLogViewModelItem>
        {
            public void AddTextItem(string text, Color color, FontWeight style = default(FontWeight))
            {
                Add(new TextViewModel(text, style, color));
            }

            public void AddTextItem(IEnumerable<EventLoggerEntry> item, Color color, FontWeight style = default(FontWeight))
            {
                foreach (var i in item)
                {
                    Add(new TextViewModel(i.ToString(), style, color));
                }
            }
        }

        public CommonEventLogDisplayViewModel(string logger = null)
        {
            // A null or empty name selects the default logger.
            _eventLogger = string.IsNullOrEmpty(logger) ? EventLogManager.DefaultLogger : EventLogManager.EventLogger(logger, false);
            Title = "Message Display";

            // DisplayItems holds these two fixed lines until a display call replaces the
            // collection.
            var test = new ObservableCollection<EventLogViewModelItem>
            {
                new TextViewModel("Label Contents"),
                new TextViewModel("Text Box item")
            };

            DisplayItems = test;
        }

        public void DisplayEventLog(string title)
        {
            // Lists the errors without the red "Errors Detected" line. With ClearOnDisplay set,
            // DisplayMessage has already cleared the log before the check below.
            DisplayMessage(title, null, true, false);
            if(_eventLogger.Settings.ClearOnDisplay) _eventLogger.ClearEventLog();
        }

        public void DisplayEventLog()
        {
            // Nothing is shown when no errors are recorded.
            if (_eventLogger.ErrorsRecorded)
            {
                DisplayEventLog("Errors raised during process");
            }
        }

        /// <summary>
        /// Blocks go header, detail, errors, each after a blank line except an unflagged error
        /// list. Example: detail "Done", one recorded error and default flags give a blank line,
        /// "Done", a blank line, red "Errors Detected", then the error in red normal weight.
        /// </summary>
        public void DisplayMessage(string title, string detail = null, bool includeErrors=true, bool flagErrors=true)
        {
            var item = new EventLogDisplayContent();
            if (_header != null)
            {
                item.AddTextItem("", Colors.Black);
                item.AddTextItem(_header.Select(x=>new EventLoggerEntry(null, x, EventCatagory.Information)), Colors.Black);
                _header = null;
            }

            if (!string.IsNullOrEmpty(detail))
            {
                item.AddTextItem("", Colors.Black);
                item.AddTextItem(detail, Colors.Black);
            }

            if (_eventLogger.ErrorsRecorded && includeErrors)
            {
                if (flagErrors)
                {
                    item.AddTextItem(@"", Colors.Black);
                    item.AddTextItem(@"Errors Detected", Colors.Red);
                }

                item.AddTextItem(_eventLogger.ErrorList, Colors.Red, FontWeights.Normal);
            }
            // Assigning a new collection raises one DisplayItems change for the whole list.
            DisplayItems = item;
            DisplayErrorLoggerFactory.DisplayErrorLogger(this, title);
            // Clearing comes after the dialog call, so the shown lines were built from the full
            // log.
            if (_eventLogger.Settings.ClearOnDisplay) _eventLogger.ClearEventLog(); 
        }

        /// <summary>
        /// A given exception is recorded first under id "$240010", so it appears in the list. Clears
        /// afterwards when ClearOnDisplay is set.
        /// </summary>
        public void DisplayError(string functionName, Exception ex, Dictionary<string, object> pars = null, string details = null)
        {
            var item = new EventLogDisplayContent();
            if (ex != null)
            {
                _eventLogger.RecordError(Logging.EventGroupId(10), functionName, ex, pars, details);
            }
            // Errors recorded earlier and not yet cleared are listed too, not only the new one.
            if (_eventLogger.ErrorsRecorded)
            {
                item.AddTextItem(_eventLogger.ErrorList, Colors.Red, FontWeights.Normal);
            }
            DisplayItems = item;
            DisplayErrorLoggerFactory.DisplayErrorLogger(this, @"Errors Detected");
            if (_eventLogger.Settings.ClearOnDisplay) _eventLogger.ClearEventLog();
        }

        public void DisplayError(string functionName, string error = null, Dictionary<string, object> pars = null, string details = null)
        {
            var item = new EventLogDisplayContent();
            // An empty or null error records nothing, yet the dialog still opens, possibly with an
            // empty list.
            if (!string.IsNullOrEmpty(error))
            {
                _eventLogger.RecordError(Logging.EventGroupId(10), functionName, error, pars, details);
            }
            if (_eventLogger.ErrorsRecorded)
            {
                item.AddTextItem(_eventLogger.ErrorList, Colors.Red, FontWeights.Normal);
            }
            DisplayItems = item;
            // This overload has no ClearOnDisplay step, so its errors stay in the log.
            DisplayErrorLoggerFactory.DisplayErrorLogger(this, "Errors Detected");
        }

        
        public IDialogCloseFactory DialogCloseFactory { get; set; }
        public IDisplayErrorLoggerFactory DisplayErrorLoggerFactory { get; set; }

        public ICommand ClickOKCommand
        {
            // Both commands are built on first read and reused afterwards.
            get { return _getOKCommand ?? (_getOKCommand = new RelayCommand(OK)); }
        }

        public ICommand ClickCopyCommand
        {
            get { return _getCopyClipboardCommand ?? (_getCopyClipboardCommand = new RelayCommand(CopyToClipboard)); }
        }

        private void OK()
        {
            // DialogCloseFactory is set by the window's constructor; closing reports a true dialog
            // result.
            DialogCloseFactory.CloseDialog();
        }

        private void CopyToClipboard()
        {
            var b = new StringBuilder();
            // Copies every current line's TextItem followed by a newline, whatever its color or
            // type.
            foreach (var t in _displayContent)
            {
                b.Append(t.TextItem + Environment.NewLine);
            }
            Clipboard.SetDataObject(b.ToString());
            MessageBox.Show("Copied to clipboard");
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public ObservableCollection<EventLogViewModelItem> DisplayItems
        {
            get { return _displayContent; }
            set
            {
                _displayContent = value;
                RaisePropertyChanged(() => DisplayItems);
            }
        }

        public void HyperlinkClick(string linkText)
        {
            if (string.IsNullOrEmpty(linkText)) return;

            // Text holding a newline is read as program and argument: "tool.exe", newline,
            // "log.txt" starts tool.exe with argument log.txt. Parts after the second are ignored;
            // text without a newline is started as it stands.
            var parts = Regex.Split(linkText, Environment.NewLine);

            if (parts.Length == 1)
            {
                Process.Start(linkText);
            }
            else
            {
                Process.Start(parts[0], parts[1]);
            }
        }
    }
}
