/*
 * Exposes one analog input as a bindable Value and gives the view a command that asks the owner to
 * calibrate it. Connect subscribes to the control's value-change event and Disconnect removes the
 * handler. Each change is posted through the base class's dispatcher wrapper, which raises the
 * Value property change there, and the binding then reads the current value back from the control.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    internal class HidAnalogViewModel : HidNumericBaseViewModel
    {
        private readonly HidAnalog _analogCtrls;
        private readonly ICalibrationOwner _owner;
        private ICommand _getCalibrateRelayCommand;

        public HidAnalogViewModel(ICalibrationOwner owner, HidAnalog analogCtrl)
            : base(owner, analogCtrl, ControlTypes.Analog)
        {
            _owner = owner;
            _analogCtrls = analogCtrl;
        }

        public ICommand ClickCalibrateCommand
        {
            get
            {
                // Created on first read and reused, so every binding gets the same command
                // instance.
                return _getCalibrateRelayCommand ??
                       (_getCalibrateRelayCommand = new RelayCommand(Calibrate));
            }
        }

        public override void Connect()
        {
            // The Connected guard stops repeated Connect calls from adding the handler twice,
            // which would raise two property changes per input change.
            if (!Connected)
            {
                _analogCtrls.OnValueChange += AnalogCtrlOnOnAnalogCtrlChange;
                Connected = true;
            }
        }

        public override void Disconnect()
        {
            if (Connected)
            {
                Connected = false;
                _analogCtrls.OnValueChange -= AnalogCtrlOnOnAnalogCtrlChange;
            }
        }

        private void AnalogCtrlOnOnAnalogCtrlChange(object sender, decimal i)
        {
            // The value passed with the event is not used, because Value always reads the
            // control's current value when the binding asks for it.
            _wrappedDispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged(() => Value);
            });            
        }

        public decimal Value
        {
            get
            {
                return _analogCtrls.Value;
            }
        }


        private void Calibrate()
        {
            // The owner may be null, and then the command does nothing.
            if (_owner != null)
            {
                _owner.Calibrate(_analogCtrls);
            }
        }
    }
}
