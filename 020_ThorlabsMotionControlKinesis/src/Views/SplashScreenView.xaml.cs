#region Using Directives

using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using Thorlabs.MotionControl.Kinesis.ViewModels;

using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

#endregion // Using Directives

namespace Thorlabs.MotionControl.Kinesis.Views
{
    /// <summary>
    /// Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView : IDisposable
    {
        #region Fields

        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();

        private System.Threading.Timer _timer = null;

        private bool disposed = false;
        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Builds the splash window over the given view model. In the designer only the markup is
        /// loaded. At run time any failure while loading the markup is swallowed, so the window
        /// still opens with the view model bound.
        /// </summary>
        public SplashScreenView(SplashScreenViewModel splashScreenViewModel)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
            }
            else
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception)
                {
                    //Carry On
                }

                DataContext = splashScreenViewModel;
            }
        }

        /// <summary>
        /// Finalizer path: only the fade timer is released, and finalization is not suppressed a
        /// second time.
        /// </summary>
        ~SplashScreenView()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal for readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Releases the fade timer at most once, guarded by the disposed flag. When disposing is
        /// true the object also leaves the finalization queue.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                // Note disposing has been done.
                disposed = true;

                // This object will be cleaned up by the Dispose method.
                // Therefore, you should call GC.SupressFinalize to
                // take this object off the finalization queue 
                // and prevent finalization code for this object
                // from executing a second time.
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            if (!disposed)
            {
                Dispose(true);
            }            
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Marshals itself onto the window's dispatcher when called from another thread. A data
        /// context that is not an AboutBoxViewModel closes the window at once. Otherwise a timer
        /// fires every 50 ms to step the fade.
        /// </summary>
        public void FadeAndClose()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(FadeAndClose));
                return;
            }

            var aboutBoxViewModel = DataContext as AboutBoxViewModel;

            if (aboutBoxViewModel == null)
            {
                Close();
                return;
            }

            // At 0.05 opacity per 50 ms tick, a window starting at opacity 1.0 reaches zero after
            // about 20 ticks, which is roughly one second.
            _timer = new System.Threading.Timer(OnTimerCallback, aboutBoxViewModel, 50, 50);
        }

        /// <summary>
        /// Determines if the mouse is over a control.
        /// </summary>
        /// <returns>True if the mouse is over a control else false.</returns>
        private bool IsMouseOverAControl()
        {
            return uiCancelButton.IsMouseOver ||
                   uiIgnoreStartupSettings.IsMouseOver;
        }

        /// <summary>
        /// Queues the close through the view-model dispatcher, so it may run after this method
        /// returns. The timer is disposed first so that no later tick calls Close on a closed
        /// window.
        /// </summary>
        public void CloseNow()
        {
            //Using the viewmodel dispatcher to avoid 'Cross-thread operation not valid' exceptions.
            //These happen if this method is called from a different thread that the window was created on.
            _dispatcher.BeginInvoke(() => {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                Close();
                });
            
            
        }

       
        
        /// <summary>
        /// Runs on the UI thread because it sets a bound view-model property. Nothing happens if
        /// the data context is not a SplashScreenViewModel.
        /// </summary>
        public void SetInitStatusMessage(string newMessage)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string>(SetInitStatusMessage),newMessage);
                return;
            }
            var vm = DataContext as SplashScreenViewModel;
            if (vm != null)
            {
                vm.DisplayStatusMessage = newMessage;
            }
        }

        /// <summary>
        /// Same thread rule and null handling as SetInitStatusMessage.
        /// </summary>
        public void SetEnableStartupOptions(bool value)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<bool>(SetEnableStartupOptions), value);
                return;
            }
            var vm = DataContext as SplashScreenViewModel;
            if (vm != null)
            {
                vm.EnableStartupOptions = value;
            }
        }



        #endregion // Methods

        #region Event Handlers/ Overrides

        #region Window Movement/ resize

        /// <summary>
        /// Runs on a thread-pool thread, so all work is passed to the view-model dispatcher. The
        /// state is the view model captured when the timer started, not the current data context.
        /// </summary>
        private void OnTimerCallback(object state)
        {
            _dispatcher.Execute(() =>
            {
                var fadeAway = state as AboutBoxViewModel;


                if (fadeAway == null)
                {
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                    Close();
                    return;
                }

                // Opacity drops by 0.05 per tick. Floating-point steps may not land exactly on
                // zero, hence the <= test below.
                fadeAway.WindowOpacity = fadeAway.WindowOpacity - 0.05;

                if (fadeAway.WindowOpacity <= 0)
                {
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                    Close();
                }
            });
        }



        /// <summary>
        /// Lets the borderless window be dragged with the left button, except when over the
        /// buttons, so their clicks are not swallowed by DragMove.
        /// </summary>
        private void OnWindowMouseMove(object sender, MouseEventArgs e)
        {
            if (IsMouseOverAControl())
            {
                return;
            }

            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        } 
        #endregion // Window Movement/ resize

        #endregion // Event Handlers/ Overrides
    }
}
