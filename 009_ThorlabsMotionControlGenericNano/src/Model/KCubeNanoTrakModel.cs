namespace Thorlabs.MotionControl.GenericNanoTrakUI.Model
{
    using System;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;

    using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KTIARangeParameters;

    using NanoTrakStatusBase = Thorlabs.MotionControl.GenericNanoTrakCLI.NanoTrakStatusBase;

    /// <summary>
    /// NanoTrak Device Model.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public abstract class KCubeNanoTrakModel : NanoTrakBaseModel<KCubeNanoTrakStatus>
    {
        private readonly KTIARange _minRange;
        private readonly KTIARange _maxRange;

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeNanoTrakModel"/> class.
        /// </summary>
        /// <param name="minRange">The minimum <see cref="KTIARange"/>.</param>
        protected KCubeNanoTrakModel(KTIARange minRange)
        {
            _minRange = minRange;
            // The upper bound is fixed here while the lower bound comes from the derived class, so
            // stepping is limited to minRange..14 on this device.
            _maxRange = KTIARange.Range12;
        }

        /// <summary>
        /// Gets the base device.
        /// </summary>
        /// <value>
        /// The base device.
        /// </value>
        public override IGenericDeviceCLI BaseDevice => Device;

        /// <summary>
        /// Sets the device TIA amplification range.
        /// </summary>
        /// <param name="range">The range to set.</param>
        public void SetTIARange(KTIARange range)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                NanoTrak.SetTIARange(range);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Gets the current TIA range.
        /// </summary>
        public KTIARange GetTIARange()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return NanoTrak.GetTIArange();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                // On a device error the exception is reported and a fixed fallback range is
                // returned instead, so callers always get a value and never see the exception.
                return KTIARange.Range1;
            }
        }

        /// <summary>
        /// Gets the device setting.
        /// </summary>
        /// <value>
        /// The device settings..
        /// </value>
        public KCubeNanoTrakDeviceSettings NanoTrakDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return NanoTrak.NanoTrakDeviceSettings;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    // Callers must handle null, which is what they get when the device check fails
                    // and the error has been reported.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the device status.
        /// </summary>
        public new KCubeNanoTrakStatus Status => base.Status;

        /// <summary>
        /// Exposes the device API.
        /// </summary>
        public IGenericKCubeNanoTrak NanoTrak => Device as IGenericKCubeNanoTrak;

        /// <summary>
        /// Returning false tells the joystick action that nothing changed because a step would
        /// pass the upper bound.
        /// </summary>
        private bool IncrementRange()
        {
            var parameters = NanoTrak.GetTIArangeParams();
            if ((int)Status.Reading.SelectedRange + 2 > (int)_maxRange)
            {
                return false;
            }
            // Manual ranging is forced before stepping, keeping the odd or even preference the
            // device already holds, so that automatic ranging does not override the step.
            SetTIARangeMode(TIARangeModes.Manual, parameters.ChangeToOddOrEven);

            // Ranges move two at a time so the parity is kept, e.g. 6 steps to 8, then 10, and so
            // on up to the bound.
            var nextRange = (KTIARange)Status.Reading.SelectedRange + 2;
            SetTIARange(nextRange);
            return true;
        }

        /// <summary>
        /// Mirrors IncrementRange: returns false when a step would pass the lower
        /// bound, otherwise switches to manual and steps down by two.
        /// </summary>
        private bool DeccrementRange()
        {
            var parameters = NanoTrak.GetTIArangeParams();
            if ((int)Status.Reading.SelectedRange - 2 < (int)_minRange)
            {
                return false;
            }
            SetTIARangeMode(TIARangeModes.Manual, parameters.ChangeToOddOrEven);

            var nextRange = (KTIARange)Status.Reading.SelectedRange - 2;
            SetTIARange(nextRange);
            return true;
        }

        /// <summary>
        /// The joystick actions expect a bool result, so these wrappers always return true once the
        /// mode call has been made.
        /// </summary>
        private bool SetRangeModeEx(TIARangeModes rangeMode)
        {
            SetTIARangeMode(rangeMode);
            return true;
        }

        private bool SetModeEx(NanoTrakStatusBase.OperatingModes operatingMode)
        {
            SetMode(operatingMode);
            return true;
        }

        /// <inheritdoc />
        public override void PopulateHidInputs(string deviceID)
        {
            base.PopulateHidInputs(deviceID);

            // The base registrations run first and these actions are added to the shared action
            // manager; each one is bound to a fixed fire button by name.
            var hidActions = Joystick.Model.ActionManager.HidActionManager.Instance();

            // Add In Actions
            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Auto Ranging", () =>
            {
                return SetRangeModeEx(TIARangeModes.Auto);
            }), "Fire 5");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Manual Ranging", () =>
            {
                return SetRangeModeEx(TIARangeModes.Manual);
            }), "Fire 6");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Increment Range", IncrementRange), "Fire 1");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Decrement Range", DeccrementRange), "Fire 2");

            //Operating Modes
            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Tracking", () =>
            {
                return SetModeEx(NanoTrakStatusBase.OperatingModes.Tracking);
            }), "Fire 7");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Latched", () =>
            {
                return SetModeEx(NanoTrakStatusBase.OperatingModes.Latched);
            }), "Fire 8");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Horizontal Tracking", () =>
            {
                return SetModeEx(NanoTrakStatusBase.OperatingModes.HorizontalTracking);
            }), "Fire 9");

            hidActions.AddAction(new Joystick.Model.ActionManager.FireAction(deviceID, "Set Vertical Tracking", () =>
            {
                return SetModeEx(NanoTrakStatusBase.OperatingModes.VerticalTracking);
            }), "Fire 10");
        }
    }
}
