/*
 * Drives a dialog that tunes the device's notch filter live: changes to the center frequency and
 * the enable flag reach the device while the dialog is open. OK keeps the new frequency, while
 * Cancel restores the original one. A private controller keeps a working copy of the notch filter
 * parameters and a timer that sends the latest requested frequency at most once every 250 ms, so
 * each slider move does not reach the device separately. OK and Cancel first restore the original
 * enable state, stop the timer and send a final frequency directly, then dispose the controller
 * and close the dialog. Two frequency properties share one value, and the slider ranges switch
 * between coarse and fine.
 */
using System;
using System.Threading;
using System.Windows.Input;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class FilterTunerViewModel : BaseViewModel, IDisposable
    {
        private readonly FilterTunerController _filterTunerController;

        /// <summary>The callbacks for a dialog</summary>
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        ICommand _getOKRelayCommand;
        public ICommand ClickOKCommand
        {
            // Commands are created on first access and cached, so every read returns the same
            // instance.
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        ICommand _getCancelRelayCommand;
        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        ICommand _getResetRelayCommand;
        public ICommand ClickResetCommand
        {
            get { return _getResetRelayCommand ?? (_getResetRelayCommand = new RelayCommand(Reset)); }
        }

        public FilterTunerViewModel(KCubePositionAlignerModel device)
        {
            _filterTunerController = new FilterTunerController(device);
            // Both values come from the controller's working copy, made from parameters just read
            // from the device. _originalNotchEnabled is the flag that OK and Cancel put back.
            _notchFilterCenterFrequency = _filterTunerController.CenterFrequency();
            _originalNotchEnabled = _filterTunerController.IsNotchEnabled();
            // Setting FineTune runs SetRanges, so the dialog starts with the coarse range of 10 to
            // 10000.
            FineTune = false;
        }

        #region IDispose

        private bool disposed;

        /// <summary>
        /// Disposes the controller whether called from Dispose or from the finalizer, and the flag
        /// turns later calls into no-ops. OK or Cancel may already have disposed the controller, in
        /// which case the controller's own flag skips the second call.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                _filterTunerController.Dispose();
                disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        ~FilterTunerViewModel()
        {
            Dispose(false);
        }

        #endregion

        private void OK()
        {
            // The enable flag is restored before the timer stops; SetNotchEnabled writes to the
            // device at once when the flag differs.
            _filterTunerController.SetNotchEnabled(_originalNotchEnabled);
            _filterTunerController.ShutDown();
            // With the timer stopped, SetCenterFrequency writes directly, so a frequency requested
            // after the timer's last tick still reaches the device.
            _filterTunerController.SetCenterFrequency(_filterTunerController.CenterFrequency());
            _filterTunerController.Dispose();
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            _filterTunerController.SetNotchEnabled(_originalNotchEnabled);
            _filterTunerController.ShutDown();
            // Reset runs after ShutDown, so the original frequency is written straight to the
            // device rather than left for the timer.
            _filterTunerController.Reset();
            _filterTunerController.Dispose();
            DialogCloseFactory.CancelDialog();
        }

        private void Reset()
        {
            // While the timer runs, this only queues the original frequency, and the timer sends
            // it on its next tick. The backing field is then reloaded and both bindings are
            // refreshed.
            _filterTunerController.Reset();
            _notchFilterCenterFrequency = _filterTunerController.CenterFrequency();
            RaisePropertyChanged(() => NotchFilterCenterFrequency1);
            RaisePropertyChanged(() => NotchFilterCenterFrequency2);
        }

        private int _notchFilterCenterFrequency;

        /// <summary>
        /// Setting this property also recomputes the ranges, so in fine mode the 500-wide window
        /// moves to follow the new value.
        /// </summary>
        public int NotchFilterCenterFrequency1
        {
            get { return _notchFilterCenterFrequency; }
            set
            {
                _notchFilterCenterFrequency = value;
                _filterTunerController.SetCenterFrequency(value);
                RaisePropertyChanged(() => NotchFilterCenterFrequency1);
                RaisePropertyChanged(() => NotchFilterCenterFrequency2);
                SetRanges();
            }
        }

        /// <summary>
        /// Shares its value with NotchFilterCenterFrequency1 but leaves the ranges alone, so in
        /// fine mode changing it does not shift its own window.
        /// </summary>
        public int NotchFilterCenterFrequency2
        {
            get { return _notchFilterCenterFrequency; }
            set
            {
                _notchFilterCenterFrequency = value;
                _filterTunerController.SetCenterFrequency(value);
                RaisePropertyChanged(() => NotchFilterCenterFrequency1);
                RaisePropertyChanged(() => NotchFilterCenterFrequency2);
            }
        }

        private void SetRanges()
        {
            if (_fineTune)
            {
                // Fine mode uses a window 500 wide, starting at the value rounded down to a
                // multiple of 500. For example, 1234 gives 1000 to 1500, and 300 gives 0, raised
                // to the minimum of 10, so its window runs from 10 to 500.
                int center = (_notchFilterCenterFrequency / 500) * 500;
                RangeMin = Math.Max(center, 10);
                RangeMax = center + 500;
                SmallChange = 1;
                LargeChange = 10;
                TickFrequency = 10;
            }
            else
            {
                // Coarse mode covers the whole range that SetCenterFrequency accepts, 10 to 10000.
                RangeMax = 10000;
                RangeMin = 10;
                SmallChange = 20;
                LargeChange = 200;
                TickFrequency = 200;
            }
        }

        private int _rangeMax;

        public int RangeMax
        {
            get { return _rangeMax; }
            set
            {
                _rangeMax = value;
                RaisePropertyChanged(() => RangeMax);
            }
        }

        private int _rangeMin;

        public int RangeMin
        {
            get { return _rangeMin; }
            set
            {
                _rangeMin = value;
                RaisePropertyChanged(() => RangeMin);
            }
        }

        private int _largeChange;

        public int LargeChange
        {
            get { return _largeChange; }
            set
            {
                _largeChange = value;
                RaisePropertyChanged(() => LargeChange);
            }
        }

        private int _smallChange;

        public int SmallChange
        {
            get { return _smallChange; }
            set
            {
                _smallChange = value;
                RaisePropertyChanged(() => SmallChange);
            }
        }

        private int _tickFrequency;

        public int TickFrequency
        {
            get { return _tickFrequency; }
            set
            {
                _tickFrequency = value;
                RaisePropertyChanged(() => TickFrequency);
            }
        }


        private bool _fineTune;

        public bool FineTune
        {
            get { return _fineTune; }
            set
            {
                _fineTune = value;
                RaisePropertyChanged(() => FineTune);
                SetRanges();
            }
        }

        private bool _originalNotchEnabled;

        public bool NotchEnabled
        {
            get
            {
                return _filterTunerController.IsNotchEnabled();
            }
            set
            {
                _filterTunerController.SetNotchEnabled(value);
                RaisePropertyChanged(() => NotchEnabled);
            }
        }

        /// <summary>
        /// Owns the working notch filter parameters and the timer that forwards frequency changes.
        /// The lock on _workingParameters guards the pending frequency and the parameters between
        /// the UI thread and the timer's thread pool callback.
        /// </summary>
        private class FilterTunerController : IDisposable
        {
            private readonly KCubePositionAlignerModel _device;
            private readonly PositionAlignerNotchFilterParameters _originalPars;
            private readonly PositionAlignerNotchFilterParameters _workingParameters;
            private int _notchFilterCenterFrequency;
            private Timer _timer;

            public FilterTunerController(KCubePositionAlignerModel device)
            {
                _device = device;
                _originalPars = _device.GetNotchFilterparams();
                _workingParameters = new PositionAlignerNotchFilterParameters(_originalPars);
                _notchFilterCenterFrequency = (int)_workingParameters.NotchFilterCenterFrequency;
                // The first tick comes after 500 ms and then one every 250 ms. A tick sends the
                // parameters only when the pending frequency differs from the one last sent.
                _timer = new Timer(state =>
                    {
                        lock (_workingParameters)
                        {
                            if (_notchFilterCenterFrequency != (int)_workingParameters.NotchFilterCenterFrequency)
                            {
                                _workingParameters.NotchFilterCenterFrequency = _notchFilterCenterFrequency;
                                _device.SetNotchFilterparams(_workingParameters);
                            }
                        }
                    }, null, 500, 250);
            }

            #region IDispose

            private bool disposed;

            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    ShutDown();
                    disposed = true;
                    if (disposing)
                    {
                        GC.SuppressFinalize(this);
                    }
                }
            }

            public void Dispose()
            {
                if (!disposed)
                {
                    Dispose(true);
                }
            }

            ~FilterTunerController()
            {
                Dispose(false);
            }

            #endregion

            public void ShutDown()
            {
                if (_timer != null)
                {
                    using (ManualResetEvent waitHandle = new ManualResetEvent(false))
                    {
                        // Disposing the timer with a wait handle and then waiting on it means no
                        // callback is still running when ShutDown returns, so the direct writes
                        // that follow do not overlap a tick.
                        _timer.Dispose(waitHandle);
                        waitHandle.WaitOne();
                    }
                    // A null timer makes SetCenterFrequency write directly and turns repeated
                    // ShutDown calls into no-ops.
                    _timer = null;
                }
            }

            public void Reset()
            {
                // Uses the frequency read from the device at construction, since the working copy
                // may have changed after that.
                SetCenterFrequency((int)_originalPars.NotchFilterCenterFrequency);
            }

            public int CenterFrequency()
            {
                lock (_workingParameters)
                {
                    // Returns the requested frequency, which the timer may not have sent yet.
                    return _notchFilterCenterFrequency;
                }
            }

            public void SetCenterFrequency(int centerFrequency)
            {
                // Values outside 10 to 10000 are dropped silently, leaving the pending frequency
                // unchanged.
                if (centerFrequency < 10 || centerFrequency > 10000)
                {
                    return;
                }

                lock (_workingParameters)
                {
                    _notchFilterCenterFrequency = centerFrequency;
                }

                // This path runs only after ShutDown, once no timer tick remains to send the
                // value.
                if (_timer == null)
                {
                    if (_notchFilterCenterFrequency != (int)_workingParameters.NotchFilterCenterFrequency)
                    {
                        _workingParameters.NotchFilterCenterFrequency = _notchFilterCenterFrequency;
                        _device.SetNotchFilterparams(_workingParameters);
                    }
                }
            }

            public void SetNotchEnabled(bool enabled)
            {
                lock (_workingParameters)
                {
                    // Enable changes are written at once, and only when they differ from the
                    // working copy. The parameters sent carry the frequency last sent by the
                    // timer.
                    if (enabled != _workingParameters.NotchFilterEnabled)
                    {
                        _workingParameters.NotchFilterEnabled = enabled;
                        _device.SetNotchFilterparams(_workingParameters);
                    }
                }
            }

            public bool IsNotchEnabled()
            {
                lock (_workingParameters)
                {
                    return _workingParameters.NotchFilterEnabled;
                }
            }
        }
    }
}
