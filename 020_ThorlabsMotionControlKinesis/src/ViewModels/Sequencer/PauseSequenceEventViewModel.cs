/*
 * Drives the dialog shown when a sequence pauses: it shows the pause message and, once Start is
 * called, uses a one-second timer to repeat an alert cycle until Stop disposes it. Each tick is
 * sent through the view model dispatcher, where the named system sound plays on the first three
 * ticks of every ten and UIEffect is true only on the first. Quiet silences later ticks by
 * dropping the sound, while Resume and Cancel close the dialog through DialogCloseFactory, which
 * must be set before either command runs.
 */
using System.Threading;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class PauseSequenceEventViewModel : ObservableObject
    {
        private ICommand _getQuietRelayCommand;
        private ICommand _getResumeRelayCommand;
        private ICommand _getCloseRelayCommand;
        private string _displayText;
        private Timer _timer;
        private bool _uiEffect;
        private System.Media.SoundPlayer _systemSound;

        /// <summary>
        /// Get the Quiet command
        /// </summary>
        public ICommand ClickQuietCommand
        {
            get
            {
                if (_getQuietRelayCommand == null)
                {
                    _getQuietRelayCommand = new RelayCommand(Quiet);
                }

                return _getQuietRelayCommand;
            }
        }

        /// <summary>
        /// Get the resume command
        /// </summary>
        public ICommand ClickResumeCommand
        {
            get
            {
                if (_getResumeRelayCommand == null)
                {
                    _getResumeRelayCommand = new RelayCommand(Resume);
                }

                return _getResumeRelayCommand;
            }
        }

        /// <summary>
        /// Get the close command
        /// </summary>
        public ICommand ClickCancelCommand
        {
            get
            {
                if (_getCloseRelayCommand == null)
                {
                    _getCloseRelayCommand = new RelayCommand(Close);
                }

                return _getCloseRelayCommand;
            }
        }

        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();


        public PauseSequenceEventViewModel(SequencePausedData pauseData)
        {
            DisplayText = pauseData.Message;
            // The tick handler checks this field for null before playing, so a null sound here, or
            // one cleared by Quiet, only silences the alert.
            _systemSound = SystemSoundCollection2.GetNamedSound(pauseData.Sound);
        }

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value;
                RaisePropertyChanged(() => DisplayText);
            }
        }

        public void Start()
        {
            // Guarded so repeated Start calls keep a single timer; after Stop clears the field,
            // Start builds a new timer with a fresh TimerObject, so the cycle restarts at index 0.
            if (_timer == null)
            {
                TimerCallback tcb = (obj) =>
                {
                    var tobj = obj as TimerObject;
                    if (tobj != null)
                    {
                        //we use dispatch to do the operation on the main thread 
                        _dispatcher.Execute(() =>
                        {
                            if (tobj.SoundOff && _systemSound != null)
                            {
                                _systemSound.Play();
                            }
                            // True on the tick with Index 0 and false on the other nine, so a
                            // bound effect is on for one second in every ten.
                            UIEffect = tobj.Index == 0;
                            tobj.Next();
                        });
                    }
                };
                // The same TimerObject is passed to every tick as the state argument, so its
                // counter carries the position in the cycle; the first tick comes after one second
                // and then one per second.
                _timer = new Timer(tcb, new TimerObject(), 1000, 1000);
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        private void Quiet()
        {
            _systemSound = null;
        }

        /// <summary>
        /// Counts ticks in a cycle of ten. Trace: ticks 1 to 3 see Index 0, 1 and 2, where SoundOff
        /// is true and the sound plays; ticks 4 to 10 see 3 to 9 and stay silent; tick 11 sees
        /// Index 0 again.
        /// </summary>
        private class TimerObject
        {
            private int _counter = 0;

            public int Next()
            {
                _counter++;
                return Index;
            }
            public int Index
            {
                get { return _counter % 10; }
            }

            public bool SoundOff
            {
                get { return Index < 3; }
            }
        }

        public bool UIEffect
        {
            get { return _uiEffect; }
            set
            {
                _uiEffect = value;
                RaisePropertyChanged(() => UIEffect);
            }
        }

        private void Resume()
        {
            DialogCloseFactory.CloseDialog();
        }

        private void Close()
        {
            DialogCloseFactory.CancelDialog();
        }
    }
}
