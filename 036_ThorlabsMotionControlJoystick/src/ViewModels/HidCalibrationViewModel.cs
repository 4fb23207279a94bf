using System;
using System.Windows.Input;
using System.Windows.Threading;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// Calibration dialog for one analog axis: while connected it reads the axis's device value,
    /// records the lowest and highest values seen, and on OK applies them as the axis's limits,
    /// keeping its other calibration values.
    /// </summary>
    internal class HidCalibrationViewModel : ObservableObject
    {
        private readonly HidAnalog _analogCtrl;
        private readonly DispatcherTimer _timer;
        private int _minValue;
        private int _maxValue;
        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;

        public HidCalibrationViewModel(string controller, HidAnalog analogCtrl)
        {
            Controller = controller;
            _analogCtrl = analogCtrl;
            _minValue = analogCtrl.DeviceValue;
            _maxValue = analogCtrl.DeviceValue;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            _timer.Tick += (sender, args) => ReadDeviceValue();
        }

        public IDialogCloseFactory DialogCloseFactory
        {
            get; set;
        }

        public string Controller { get; }

        public string Name
        {
            get { return _analogCtrl.Name; }
        }

        public int DeviceValue
        {
            get { return _analogCtrl.DeviceValue; }
        }

        public int MinValue
        {
            get { return _minValue; }
        }

        public int MaxValue
        {
            get { return _maxValue; }
        }

        public int CenterValue
        {
            get { return (_minValue + _maxValue) / 2; }
        }

        public ICommand ClickOKCommand
        {
            get
            {
                return _getOKRelayCommand ??
                       (_getOKRelayCommand = new RelayCommand(OK, () => _maxValue - _minValue > 1));
            }
        }

        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ??
                       (_getCancelRelayCommand = new RelayCommand(Cancel));
            }
        }

        public void Connect()
        {
            _timer.Start();
        }

        public void Disconnect()
        {
            _timer.Stop();
        }

        private void ReadDeviceValue()
        {
            var value = _analogCtrl.DeviceValue;
            RaisePropertyChanged(() => DeviceValue);
            if (value >= _minValue && value <= _maxValue)
            {
                return;
            }

            _minValue = Math.Min(_minValue, value);
            _maxValue = Math.Max(_maxValue, value);
            RaisePropertyChanged(() => MinValue);
            RaisePropertyChanged(() => MaxValue);
            RaisePropertyChanged(() => CenterValue);
            CommandManager.InvalidateRequerySuggested();
        }

        private void OK()
        {
            // The center lies strictly between the limits, so the axis scales are never divided by
            // zero.
            _analogCtrl.SetCalibrationValues(_minValue, _maxValue, CenterValue, _analogCtrl.DeadZone,
                _analogCtrl.Resolution, _analogCtrl.InvertSense, _analogCtrl.Damping, _analogCtrl.CustomBanding);
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }
    }
}
