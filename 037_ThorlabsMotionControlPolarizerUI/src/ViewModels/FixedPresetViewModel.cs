namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    using System;
    using System.Collections.Generic;

    using Thorlabs.MotionControl.PolarizerCLI;
    using Thorlabs.MotionControl.Tools.Common;

    using Thorlabs.MotionControl.PolarizerUI.Model;

    /// <summary>
    /// ViewModel for the Fixed Presets of a <see cref="PresetsSetCollection"/>
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.PolarizerUI.ViewModels.PresetBaseViewModel" />
    public class FixedPresetViewModel : PresetBaseViewModel
    {
        /// <summary>
        /// Types of Fixed Positions supported by this module
        /// </summary>
        public enum FixedPositionTypes
        {
            /// <summary>
            /// Home Position (Paddle Angles = 0°)
            /// </summary>
            [StringValue("Home")]
            HomePositions = 0,

            /// <summary>
            /// This is a fixed place in the device where the light source won't be shining through. 
            /// At this position, the light is fully blocked. (Paddle Angles = -90°)
            /// </summary>
            [StringValue("Loading")]
            ZeroPositions,

            /// <summary>
            /// Midpoint position (Paddle Angles = 45°)
            /// </summary>
            [StringValue("Mid Point")]
            MidPointPositions,

            /// <summary>
            /// Last known position.
            /// </summary>
            [StringValue("Last Known")]
            LastUsedPosition
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedPresetViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="preset">The preset.</param>
        /// <param name="fixedPositionType">The <see cref="FixedPositionTypes"/> of this instance.</param>
        public FixedPresetViewModel(IPolarizer model, PolarizerPreset preset, FixedPositionTypes fixedPositionType)
            : base(model, preset)
        {
            FixedPositionType = fixedPositionType;
        }

        /// <summary>
        /// Gets the name shown to the user to identify the Preset.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The name comes from the StringValue attribute on the enum member, so renaming a
                // label means editing the attribute rather than this getter.
                return FixedPositionType.GetStringValue();
            }
        }

        /// <summary>
        /// Gets the type of the fixed position.
        /// </summary>
        /// <value>
        /// The type of the fixed position.
        /// </value>
        public FixedPositionTypes FixedPositionType { get; }

        /// <summary>
        /// Applies this instance to the <see cref="Device" />.
        /// </summary>
        protected override void Apply()
        {
            switch (FixedPositionType)
            {
                // Home does not move to stored angles; it homes each paddle through the model,
                // while the other fixed types go to the angles held in the preset.
                case FixedPositionTypes.HomePositions:
                    // Paddles 1 and 2 are always homed; Paddle3 is added only when the device
                    // reports more than two paddles.
                    var paddles = new List<PolarizerPaddles> { PolarizerPaddles.Paddle1, PolarizerPaddles.Paddle2 };
                    if (_paddleCount > 2)
                    {
                        paddles.Add(PolarizerPaddles.Paddle3);
                    }
                    _model.HomeAll(paddles);
                    break;
                case FixedPositionTypes.MidPointPositions:
                case FixedPositionTypes.ZeroPositions:
                case FixedPositionTypes.LastUsedPosition:
                    ApplyPosition();
                    break;
                // An enum value with no case of its own is ignored, so a new fixed type does
                // nothing until a case is added here.
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be applied to the <see cref="Device" />.
        /// </summary>
        public override bool CanApply
        {
            get 
            { 
                // Fixed presets can always be applied, unlike user presets, which defer to the
                // preset's own CanApply.
                return true;
            }
        }

        /// <summary>
        /// Updates the preset with a single parameter that affects all the paddles.
        /// </summary>
        /// <param name="position">The position.</param>
        public void UpdatePositions(Decimal position)
        {
            // All three paddles are written even on a two-paddle device; only Apply decides how
            // many of them are used.
            _preset.Paddle1 = position;
            _preset.Paddle2 = position;
            _preset.Paddle3 = position;
            this.RaisePropertyChanged(() => CanApply);
            this.RaisePropertyChanged(() => PositionsStr);
        }

        /// <summary>
        /// Updates the preset values and Raises the property changed events for the viewmodels.
        /// </summary>
        /// <param name="position1">The position of Paddle1.</param>
        /// <param name="position2">The position of Paddle2.</param>
        /// <param name="position3">The position of Paddle3.</param>
        public void UpdatePositions(Decimal position1, Decimal position2, Decimal position3)
        {
            _preset.Paddle1 = position1;
            _preset.Paddle2 = position2;
            _preset.Paddle3 = position3;
            this.RaisePropertyChanged(() => CanApply);
            this.RaisePropertyChanged(() => PositionsStr);
        }

        /// <summary>
        /// Updates the preset for the given paddle with the given position.
        /// </summary>
        /// <param name="paddle">The paddle.</param>
        /// <param name="position">The position.</param>
        public void UpdatePositions(PolarizerPaddles paddle, Decimal position)
        {
            // A paddle value that matches none of these cases leaves the preset unchanged, but the
            // notifications below are still raised.
            switch (paddle)
            {
                case PolarizerPaddles.Paddle1:
                    _preset.Paddle1 = position;
                    break;
                case PolarizerPaddles.Paddle2:
                    _preset.Paddle2 = position;
                    break;
                case PolarizerPaddles.Paddle3:
                    _preset.Paddle3 = position;
                    break;
            }
            this.RaisePropertyChanged(() => CanApply);
            this.RaisePropertyChanged(() => PositionsStr);
        }

    }
}
