/*
 * Base for one preset entry that moves a polarizer's paddles to stored positions. It tracks the
 * model's busy flag through an event handler, which the Model setter moves from the old model to
 * the new one; Uninitialize clears the model to detach it. Subclasses decide CanApply and Apply,
 * and ApplyPosition builds the paddle-to-position map from the preset and sends it in one call.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public abstract class PresetBaseViewModel : ObservableObject
    {
        protected IPolarizer _model;
        protected int _paddleCount;
        protected PolarizerPreset _preset;

        protected PresetBaseViewModel(IPolarizer model, PolarizerPreset preset)
        {
            // Assigned through the property so the busy handler is attached before the paddle
            // count is read; a null model makes that read throw.
            this.Model = model;
            _preset = preset;
            _paddleCount = _model.GetPaddleCount();
        }

        public void Uninitialize()
        {
            this.Model = null;
        }

        private void OnIsModelBusyChanged(PolarizerModel polarizerModel)
        {
            this.IsModelBusy = polarizerModel.IsModelBusy;
        }

        protected IPolarizer Model
        {
            get { return _model; }
            private set
            {
                if (_model != value)
                {
                    if (_model != null)
                    {
                        _model.IsModelBusyChanged -= OnIsModelBusyChanged;
                    }

                    _model = value;

                    if (_model != null)
                    {
                        _model.IsModelBusyChanged += OnIsModelBusyChanged;
                    }
                }
            }
        }

        private bool _isModelBusy;
        public bool IsModelBusy
        {
            get { return _isModelBusy; }
            set
            {
                if (_isModelBusy != value)
                {
                    _isModelBusy = value;
                    // Notifies only on a real change, so repeated busy events carrying the same
                    // value raise nothing.
                    RaisePropertyChanged("IsModelBusy");
                }
            }
        }

        public abstract bool CanApply { get; }
        protected abstract void Apply();

        private ICommand _getApplyCommand;
        public ICommand ClickApplyCommand { get { return _getApplyCommand ?? (_getApplyCommand = new RelayCommand(Apply)); } }

        protected void ApplyPosition()
        {
            if (CanApply == false)
            {
                return;
            }

            Dictionary<PolarizerPaddles, decimal> pos = new Dictionary<PolarizerPaddles, decimal>()
            {
                { PolarizerPaddles.Paddle1, _preset.Paddle1 },
                { PolarizerPaddles.Paddle2, _preset.Paddle2 },
            };

            // Paddle 3 is included only when the preset has more than two paddles, so a two-paddle
            // preset gives a map with two entries.
            if (_preset.PaddleCount > 2)
            {
                pos[PolarizerPaddles.Paddle3] = _preset.Paddle3;
            }

            _model.MoveToPositions(pos);
        }

        public virtual string DisplayName { get { return _preset.PresetName; } }

        public string PositionsStr { get { return _preset.PositionsStr; } }
    }
}
