/*
 * Controls the target input for a piezo, allowing Position and Percentage modes, and keeps the
 * mode consistent with whether a travel range is known.
 */
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public sealed class TargetControlViewModel : TargetControlBaseViewModel
    {
        #region Fields

        private bool _usesPosition;

        #endregion

        public TargetControlViewModel() : base(ControlDisplayModes.Position | ControlDisplayModes.Percentage)
        {
        }

        #region Methods

        public override void SetMode(ControlDisplayModes mode)
        {
            if (mode == ControlDisplayModes.Position && _usesPosition)
                mode = ControlDisplayModes.Percentage;

            base.SetMode(mode);
        }

        /// <summary>
        /// A maxPosition above zero turns Position mode into Percentage, while zero or less turns
        /// Percentage back into Position. SetMode then applies the same swap to any Position
        /// request while the range stays above zero.
        /// </summary>
        public override void SetPositionRange(decimal maxPosition)
        {
            MaxPosition = maxPosition;
            _usesPosition = maxPosition > 0;

            if (Mode == ControlDisplayModes.Percentage && !_usesPosition)
                Mode = ControlDisplayModes.Position;

            if (Mode == ControlDisplayModes.Position && _usesPosition)
                Mode = ControlDisplayModes.Percentage;

            base.SetPositionRange(maxPosition);
        }

        public decimal MaxPosition { get; private set; }
        #endregion
    }
}
