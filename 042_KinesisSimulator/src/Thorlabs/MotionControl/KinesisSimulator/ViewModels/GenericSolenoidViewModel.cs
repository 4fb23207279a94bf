/*
 * Links a solenoid device's simulator to the UI. Initialize takes the device's only simulator,
 * with no channel address, and subscribes to its status events. Uninitialize removes that
 * subscription, so it assumes Initialize has already run. Each status update is passed to the
 * dispatcher, and the enable and trigger commands become calls on the simulator.
 */
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericSolenoidViewModel : GenericChannelViewModel
    {
        private readonly SolenoidDevice _solenoid;
        private SolenoidSimulator _simulator;
        private string _actuatorName;
        private bool _isOpen;
        private bool _isEnabled;
        private bool _isTriggered;
        private bool _canTrigger;

        public GenericSolenoidViewModel(SolenoidDevice device, byte bayAddress, string channelName, string actuatorName) 
            : base(device, bayAddress, channelName)
        {
            _actuatorName = actuatorName;
            _solenoid = device;
        }

        public override void Initialize()
        {
            _simulator = _solenoid.GetSimulator();
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }

        private void GenericMotorViewModel_StatusUpdated(SolenoidStatus status)
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                IsOpen = status.IsOpen;
                // IsOpen comes from the event argument. IsEnabled, IsTriggered and CanTrigger are
                // read from the simulator when the dispatched action runs, not when the event
                // fired.
                IsEnabled = _simulator.IsEnabled;
                IsTriggered = _simulator.IsTriggered;
                CanTrigger = _simulator.CanTrigger;
            }));
        }

        public override void Uninitialize()
        {
            // The simulator is assigned only in Initialize, so calling this first would
            // dereference a null field.
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }

        private ICommand _getEnable;
        public ICommand ClickEnableCommand
        {
            // The command is created on first access and cached, so every binding gets the same
            // instance.
            get { return _getEnable ?? (_getEnable = new RelayCommand(Enable)); }
        }

        private ICommand _getTrigger;
        public ICommand ClickTriggerCommand
        {
            get { return _getTrigger ?? (_getTrigger = new RelayCommand(Trigger)); }
        }

        public string ActuatorName
        {
            get { return _actuatorName; }
            set { _actuatorName = value; RaisePropertyChanged(() => ActuatorName); }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; RaisePropertyChanged(() => IsOpen); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged(() => IsEnabled); }
        }

        public bool CanTrigger
        {
            get { return _canTrigger; }
            set { _canTrigger = value; RaisePropertyChanged(() => CanTrigger); }
        }

        public bool IsTriggered
        {
            get { return _isTriggered; }
            set { _isTriggered = value; RaisePropertyChanged(() => IsTriggered); }
        }

        private void Enable()
        {
            // A command can be clicked before Initialize has set the simulator. In that case the
            // click does nothing.
            if (_simulator != null)
            {
                _simulator.ToggleActiveState();
            }
        }

        void Trigger()
        {
            if (_simulator != null)
            {
                // The new trigger state is the opposite of the last IsTriggered value shown on
                // screen; the simulator is not asked for it.
                _simulator.SetTrigger(!IsTriggered);
            }
        }
    }
}
