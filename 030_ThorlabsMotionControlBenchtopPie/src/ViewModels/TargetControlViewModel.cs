using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    /// <summary>
    /// The TargetControlViewModel contains the Voltage and Position control and associated GUI logic.
    /// </summary>
    public sealed class TargetControlViewModel : TargetControlBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TargetControlViewModel" /> class.
        /// </summary>
        public TargetControlViewModel()
            : base (ControlDisplayModes.PositionOutput)
        {
        }

        /// <summary>
        /// The ceiling of the voltage control, read from the voltage mode data held by the base
        /// class.
        /// </summary>
        public decimal MaxVoltage => _modeData[ControlDisplayModes.Voltage].MaximumValue;
    }
}
