/*
 * Adjusts the jog step view model for the case where a travel range is known and the display is in
 * Position mode. There the jog step is shown and edited as a distance, while the device keeps it
 * as a percentage of travel. Initialize must run first, because Update and UpdateStr do nothing
 * until the stored model exists and is connected. SetMaxPosition stores the range and refreshes.
 * Each override otherwise defers to the base behaviour.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class KCubeExtJogParamsViewModel : ExtJogParamsViewModel
    {
        #region Fields

        private GenericPiezoModel _genericPiezoModel;

        #endregion

        public override void Initialize(GenericPiezoModel genericPiezoModel, PiezoConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _genericPiezoModel = genericPiezoModel;
            base.Initialize(genericPiezoModel, deviceConfiguration, createSettingsFactory);
        }

        public decimal MaxPosition { get; private set; }

        #region Methods

        /// <summary>
        /// Converts an edited distance back to the device's percentage: 1.5 of MaxPosition 30 gives
        /// 5.00, and the result is kept between 0.01 and 100.
        /// </summary>
        private decimal ToPercentage(decimal position)
        {
            var percentage = position * 100 / MaxPosition;
            // Round to specified decimal places.
            decimal percentageRounded = Math.Round(percentage, 2, MidpointRounding.AwayFromZero);

            // Ensure percentage only occurs between 0.01 M and 100.0M otherwise error occurs.
            return Math.Min(Math.Max(percentageRounded, 0.01M), 100.0M);
        }

        /// <summary>
        /// 10 percent of MaxPosition 30 gives 3.00. Results are rounded to two places and kept
        /// between 0.01 and MaxPosition.
        /// </summary>
        private decimal FromPercentage(decimal percentage)
        {
            var position = percentage * MaxPosition / 100;
            // Round to specified decimal places.
            decimal positionRounded = Math.Round(position, 2, MidpointRounding.AwayFromZero);

            // Ensure position only occurs between 0.01M and the maximum position otherwise error occurs.
            return Math.Min(Math.Max(positionRounded, 0.01M), MaxPosition);
        }

        public void SetMaxPosition(decimal maxPosition)
        {
            MaxPosition = maxPosition;
            Update();
        }

        /// <summary>
        /// In position mode the step may range from 0.005 up to the full travel.
        /// </summary>
        protected override void SetStepRange()
        {
            if (CurrentMode == ControlDisplayModes.Position && MaxPosition > 0)
            {
                MaxStepSize = MaxPosition;
                MinStepSize = 0.005M;
            }
            else
            {
                base.SetStepRange();
            }
        }

        public override void Update()
        {
            if (_genericPiezoModel == null || !_genericPiezoModel.IsConnected)
                return;

            // Reads the device's jog steps and converts their PercentageStepSize to a distance
            // before it becomes the step size. The text is then rebuilt from a fresh read.
            if (CurrentMode == ControlDisplayModes.Position && MaxPosition > 0)
            {
                CurrentSteps = _genericPiezoModel.GetJogSteps();
                SetJogStepSize(FromPercentage(CurrentSteps.PercentageStepSize));
                UpdateStr();
            }
            else
            {
                base.Update();
            }
        }

        protected override void UpdateStr()
        {
            if (_genericPiezoModel == null || !_genericPiezoModel.IsConnected)
                return;

            if (CurrentMode == ControlDisplayModes.Position && MaxPosition > 0)
            {
                 CurrentSteps = _genericPiezoModel.GetJogSteps();

                 JogStepStr = $"{FromPercentage(CurrentSteps.PercentageStepSize)} {PositionUnits}";
                 Units = PositionUnits;
             }
             else
             {
                base.UpdateStr();
             }
        }

        /// <summary>
        /// Sends the edited distance to the device as a percentage, reusing the CurrentSteps last
        /// read by Update or UpdateStr for the other jog values.
        /// </summary>
        protected override void UpdateStepSize()
        {
            if (CurrentMode == ControlDisplayModes.Position && MaxPosition > 0)
            {
                CurrentSteps.PercentageStepSize = ToPercentage(StepSize);
                _genericPiezoModel.SetJogSteps(CurrentSteps);
            }
            else
            {
                base.UpdateStepSize();
            }

        }

        protected override void UpdateSettings(PiezoDeviceSettings currentSettings)
        {
            if (CurrentMode == ControlDisplayModes.Position && MaxPosition > 0)
            {
                // The percentage is written into the settings only when they exist and the device
                // is connected, but the step size is applied either way.
                if (currentSettings != null && _genericPiezoModel.IsConnected)
                {
                    currentSettings.Control.PercentageStepSize = ToPercentage(StepSize);
                }

                SetJogStepSize(StepSize);
            }
            else
            {
                base.UpdateSettings(currentSettings);
            }
        }

        #endregion
    }
}
