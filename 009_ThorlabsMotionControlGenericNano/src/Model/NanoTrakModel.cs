namespace Thorlabs.MotionControl.GenericNanoTrakUI.Model
{
    using System;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;

    using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;
    using TIARangeModes = Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeModes;

    using NanoTrakStatusBase = Thorlabs.MotionControl.GenericNanoTrakCLI.NanoTrakStatusBase;

    /// <summary>
    /// NanoTrak Device Model.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public abstract class NanoTrakModel : NanoTrakBaseModel<NanoTrakStatus>
    {
        private readonly TIARange _minRange;
        private readonly TIARange _maxRange;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="NanoTrakModel"/> class.
        /// </summary>
        /// <param name="minRange">The minimum <see cref="TIARange"/>.</param>
        protected NanoTrakModel(TIARange minRange)
        {
            _minRange = minRange;
            // This device stops at 16, unlike the K-Cube model, which stops at 14; the lower bound
            // still comes from the derived class.
            _maxRange = TIARange.Range10mA;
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
        public void SetTIARange(TIARange range)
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
        /// Gets the device setting.
        /// </summary>
        /// <value>
        /// The device settings..
        /// </value>
        public NanoTrakDeviceSettings NanoTrakDeviceSettings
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
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the device status.
        /// </summary>
        public new NanoTrakStatus Status => base.Status;

        /// <summary>
        /// Exposes the device API.
        /// </summary>
        public IGenericNanoTrak NanoTrak => Device as IGenericNanoTrak;

        /// <summary>
        /// Returns false when two ranges up would pass the upper bound so the joystick action reports no change; otherwise it
        /// moves two ranges up in manual mode.
        /// </summary>
        private bool IncrementRange()
        {
            var parameters = NanoTrak.GetTIArangeParams();
            if ((int)Status.Reading.SelectedRange + 2 > (int)_maxRange)
            {
                return false;
            }
                
            // Manual mode is set first so the requested range is not replaced by automatic
            // ranging; the device's odd or even setting is passed through.
            SetTIARangeMode(TIARangeModes.Manual, (TIAOddOrEven)parameters.ChangeToOddOrEven);
            // A step of two keeps the same parity, e.g. 10 becomes 12 and 12 becomes 14, up to 16.
            var nextRange = Status.Reading.SelectedRange + 2;
            SetTIARange(nextRange);
            return true;
        }

        /// <summary>
        /// Returns false when two ranges down would pass the lower bound; otherwise it moves two ranges down in manual
        /// mode.
        /// </summary>
        private bool DeccrementRange()
        {
            var parameters = NanoTrak.GetTIArangeParams();
            if ((int)Status.Reading.SelectedRange - 2 < (int)_minRange)
            {
                return false;
            }
            
            SetTIARangeMode(TIARangeModes.Manual, (TIAOddOrEven)parameters.ChangeToOddOrEven);
            
            var nextRange = Status.Reading.SelectedRange - 2;
            SetTIARange(nextRange);
            return true;
        }

        /// <summary>
        /// These always report success to the joystick action once the mode request has been
        /// issued.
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

            // The base class registers its inputs first, and these actions are then bound to fire
            // buttons 1, 2 and 5 to 10 for this device.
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
