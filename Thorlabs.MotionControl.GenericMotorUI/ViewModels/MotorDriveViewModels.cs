/*
 * Four small view models that drive the same GenericAdvancedMotorModel. MotorDriveViewModel
 * reaches the model and the position controller through its owning display view model, so it
 * always sees the owner's current controller. The jog and drive-array parameter view models hold a
 * parameter object read by Refresh, change it through their properties and write it back with
 * their Set command. Until Refresh has run while connected, their values read as zero and edits
 * are ignored. The velocity controller turns jog buttons into jog moves and arrow keys into a
 * continuous move that lasts while the key is held.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Home, move to the target and stop for the motor drive view.
    /// </summary>
    public class MotorDriveViewModel : ObservableObject
    {
        /// <summary>
        /// Kept instead of the model itself, so that a position controller assigned to the owner
        /// later is still found.
        /// </summary>
        private readonly AdvancedMotorDisplayViewModel _owner;
        private ICommand _homeCommand, _moveCommand, _stopCommand;

        public MotorDriveViewModel(AdvancedMotorDisplayViewModel owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Reads the owner's controller on each access; no change is raised here when the owner
        /// replaces it.
        /// </summary>
        public PositionControlViewModel PositionController => _owner.PositionController;

        /// <summary>
        /// Home and MoveTo are both called with null as their second argument.
        /// </summary>
        public ICommand ClickHomeCommand => _homeCommand ?? (_homeCommand = new RelayCommand(() => _owner.MotorModel.Home(null)));

        public ICommand ClickMoveCommand => _moveCommand ?? (_moveCommand = new RelayCommand(Move));

        /// <summary>
        /// Goes through the owner, so the owner's stop handling runs after StopImmediate.
        /// </summary>
        public ICommand ClickStopCommand => _stopCommand ?? (_stopCommand = new RelayCommand(_owner.StopPressed));

        private void Move()
        {
            var target = _owner.PositionController;
            // Does nothing without a controller or when the controller refuses its target through
            // CanApplyTarget.
            if (target != null && target.CanApplyTarget)
            {
                _owner.MotorModel.MoveTo(target.TargetPosition, null);
            }
        }
    }

    /// <summary>
    /// Jog step and velocity as held by the device; Set writes them back.
    /// </summary>
    public class ExtJogParamsViewModel : ObservableObject
    {
        private readonly GenericAdvancedMotorModel _model;
        /// <summary>
        /// Null until the first Refresh while connected; meanwhile the getter returns 0 and the
        /// setter drops the value.
        /// </summary>
        private JogParameters _jogParameters;
        private ICommand _setCommand;

        public ExtJogParamsViewModel(GenericAdvancedMotorModel model)
        {
            _model = model;
        }

        public decimal StepSize
        {
            get { return _jogParameters?.StepSize ?? 0; }
            // An edit changes only the held object and sets Modified; the device is unchanged
            // until Set runs.
            set { if (_jogParameters != null) { _jogParameters.StepSize = value; Modified = true; RaisePropertyChanged(() => StepSize); } }
        }

        /// <summary>
        /// Set and Refresh both clear it.
        /// </summary>
        public bool Modified { get; private set; }

        public ICommand ClickSetCommand => _setCommand ?? (_setCommand = new RelayCommand(Set));

        private void Set()
        {
            if (_jogParameters != null)
            {
                // The whole parameter object is written, including any fields this view model does
                // not show.
                _model.SetJogParams(_jogParameters);
                Modified = false;
            }
        }

        public void Refresh()
        {
            // While disconnected, the earlier object and the Modified flag are kept.
            if (_model.IsConnected)
            {
                // Replacing the object discards any edits not yet sent with Set.
                _jogParameters = _model.GetJogParams();
                Modified = false;
                RaisePropertyChanged(() => StepSize);
            }
        }
    }

    /// <summary>
    /// Velocity and acceleration used by the drive buttons.
    /// </summary>
    public class ExtDriveArrayParamsViewModel : ObservableObject
    {
        private readonly GenericAdvancedMotorModel _model;
        /// <summary>
        /// Follows the same rule as the jog parameters: null until a connected Refresh, reading 0
        /// and ignoring edits until then.
        /// </summary>
        private VelocityParameters _velocityParameters;
        private ICommand _setCommand;

        public ExtDriveArrayParamsViewModel(GenericAdvancedMotorModel model)
        {
            _model = model;
        }

        public decimal MaxVelocity
        {
            get { return _velocityParameters?.MaxVelocity ?? 0; }
            set { if (_velocityParameters != null) { _velocityParameters.MaxVelocity = value; RaisePropertyChanged(() => MaxVelocity); } }
        }

        public decimal Acceleration
        {
            get { return _velocityParameters?.Acceleration ?? 0; }
            set { if (_velocityParameters != null) { _velocityParameters.Acceleration = value; RaisePropertyChanged(() => Acceleration); } }
        }

        /// <summary>
        /// Unlike the jog parameters, no Modified flag is kept; the command writes whatever the
        /// object holds.
        /// </summary>
        public ICommand ClickSetCommand => _setCommand ?? (_setCommand = new RelayCommand(() => { if (_velocityParameters != null) _model.SetVelocityParams(_velocityParameters); }));

        public void Refresh()
        {
            if (_model.IsConnected)
            {
                _velocityParameters = _model.GetVelocityParams();
                RaisePropertyChanged(() => MaxVelocity);
                RaisePropertyChanged(() => Acceleration);
            }
        }
    }

    /// <summary>
    /// Jog buttons and the arrow keys: a held arrow key drives the motor, releasing it stops.
    /// </summary>
    public class ButtonArrayVelocityControllerViewModel : ObservableObject
    {
        private readonly GenericAdvancedMotorModel _model;
        private ICommand _forwardCommand, _reverseCommand;
        /// <summary>
        /// The arrow key that started the current continuous move, or null when none; only one key
        /// drives the motor at a time.
        /// </summary>
        private Key? _keyDown;

        public ButtonArrayVelocityControllerViewModel(GenericAdvancedMotorModel model)
        {
            _model = model;
        }

        public ICommand ClickJogForwardCommand => _forwardCommand ?? (_forwardCommand = new RelayCommand(() => _model.MoveJog(MotorDirection.Forward, null)));

        public ICommand ClickJogReverseCommand => _reverseCommand ?? (_reverseCommand = new RelayCommand(() => _model.MoveJog(MotorDirection.Backward, null)));

        public void ProcessKeyPress(KeyEventArgs keyEventArgs)
        {
            var key = keyEventArgs.Key;
            // Other keys are left unhandled so they reach other handlers.
            if (key != Key.Left && key != Key.Right && key != Key.Up && key != Key.Down)
            {
                return;
            }
            // Key repeats and a second arrow key do not start another move while one is stored.
            // Example: Right down starts forward and stores Right; Left down is ignored; Left up
            // is ignored because it is not the stored key; Right up stops and clears.
            if (keyEventArgs.IsDown && _keyDown == null)
            {
                _keyDown = key;
                // Right and Up move forward; Left and Down move backward.
                _model.MoveContinuous(key == Key.Right || key == Key.Up ? MotorDirection.Forward : MotorDirection.Backward);
            }
            else if (keyEventArgs.IsUp && _keyDown == key)
            {
                _keyDown = null;
                _model.StopImmediate();
            }
            // Every arrow key event is marked handled, including ignored repeats, which stops
            // further routed handling of it.
            keyEventArgs.Handled = true;
        }
    }
}
