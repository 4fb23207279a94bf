/*
 * Target entry view model offering volts, position and percent display modes; its voltage range
 * setter also keeps the volts target inside the new limits.
 */
using System;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    public sealed class TargetControlViewModel : TargetControlBaseViewModel
    {
        public TargetControlViewModel()
            : base (ControlDisplayModes.Volts | ControlDisplayModes.Position | ControlDisplayModes.Percent)
        {
        }

        public decimal MaxVoltage
        {
            get
            {
                return _modeData[ControlDisplayModes.Volts].MaximumValue;
            }
        }

        public override void SetVoltageRange(decimal minVoltage, decimal maxVoltage)
        {
            _modeData[ControlDisplayModes.Volts].MaximumValue = maxVoltage;
            _modeData[ControlDisplayModes.Volts].MinimumValue = minVoltage;

            // Clamps the target into range: with limits 0 and 75, a target of 80 becomes 75 and -5
            // becomes 0; the base method runs only after the limits and target are set.
            _modeData[ControlDisplayModes.Volts].TargetValue = Math.Max(minVoltage, Math.Min(_modeData[ControlDisplayModes.Volts].TargetValue, maxVoltage));

            base.SetVoltageRange(minVoltage, maxVoltage);
        }
   }
}
