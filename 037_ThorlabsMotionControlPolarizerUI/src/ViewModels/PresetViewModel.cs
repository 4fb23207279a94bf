namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    using System.Windows.Input;

    using Thorlabs.MotionControl.PolarizerUI.Model;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.PolarizerCLI;

    /// <summary>
    /// ViewModel for the User Preset contained in a <see cref="PresetsSetCollection"/>
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.PolarizerUI.ViewModels.PresetBaseViewModel" />
    public class PresetViewModel : PresetBaseViewModel
    {
        /// <summary>
        /// The backing field for the command representing the 'Set' button (<see cref="ClickSetCommand"/>) 
        /// </summary>
        private ICommand _getSetCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PresetViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="preset">The preset.</param>
        public PresetViewModel(IPolarizer model, PolarizerPreset preset) 
            : base(model, preset)
        {
        }

        /// <summary>
        /// Gets the <see cref="ICommand"/> instance for the 'Set' button around the Position controls.
        /// </summary>
        public ICommand ClickSetCommand
        {
            get
            {
                // The command is created on first read and then reused, so every binding to it
                // shares one instance.
                return _getSetCommand ?? (_getSetCommand = new RelayCommand(SetPosition));
            }
        }

        /// <summary>
        /// Sets the position with the current actuator values.
        /// </summary>
        private void SetPosition()
        {
            // Reads the live actuator positions into the preset; nothing moves, only the stored
            // angles change.
            _preset.Paddle1 = _model.Position(PolarizerPaddles.Paddle1);
            _preset.Paddle2 = _model.Position(PolarizerPaddles.Paddle2);
            // A third paddle is read only when the preset says it has one, so on a two-paddle
            // device Paddle3 keeps whatever value it already held.
            if(_preset.PaddleCount > 2)
            {
                _preset.Paddle3 = _model.Position(PolarizerPaddles.Paddle3);
            }
            // Both notifications are needed because storing positions can change whether the
            // preset is applicable and what text is shown for it.
            this.RaisePropertyChanged(() => CanApply);
            this.RaisePropertyChanged(() => PositionsStr);
        }

        /// <summary>
        /// Gets the name shown to the user to identify the Preset.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // A missing preset or a PresetId of 0 falls back to the base name; any other id
                // gives a name such as "User Preset 3".
                if (_preset == null || _preset.PresetId == 0)
                {
                    return base.DisplayName;
                }

                return "User Preset " + _preset.PresetId;
            }
        }

        /// <summary>
        /// Applies this instance to the <see cref="Device"/>.
        /// </summary>
        protected override void Apply()
        {
            // Apply does nothing when the preset reports it cannot be applied, so the command can
            // be invoked without checking first.
            if (CanApply)
            {
                ApplyPosition();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be applied to the <see cref="Device" />.
        /// </summary>
        public override bool CanApply
        {
            get
            {
                return _preset.CanApply;
            }
        }

    }

}
