/*
 * Formats a strain gauge reading for display and maps the status word's bits to mode and state
 * flags. UpdateStatus replaces the snapshot only when it differs, notifies the dependent
 * properties and rebuilds the display text. A change of connection state also rebuilds the text
 * through the StateChanged handler. Selecting a mode through IsPositionMode, IsVoltageMode or
 * IsForceMode asks the device to switch. The getters keep reporting the old status bits until a
 * new snapshot arrives. The constructor that takes only a status has no device and no connection
 * state, so the text always shows the reading and mode selections do nothing.
 */
using System;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class StrainGaugeStatusViewModel : ObservableObject
    {
        /// <summary>
        /// Bit masks tested against the status word. IsInError is true when the first mask's bit is
        /// clear; the other flags are true when their bit is set.
        /// </summary>
        private const uint OperatingModeBits = 1u;
        private const uint ZeroBit = 16u;
        private const uint ZeroingBit = 32u;
        private const uint PositionModeBit = 4096u;
        private const uint VoltageModeBit = 8192u;
        private const uint ForceModeBit = 16384u;

        private  readonly StrainGaugeModel _strainGauge;

        private IStrainGaugeStatus _status;

        private string _display;

        private string _displayToolTip;

        private readonly ConnectionState _connectionState;

        public StrainGaugeStatusViewModel(StrainGaugeModel strainGauge, ConnectionState connectionState)
        {
            _connectionState = connectionState;
            // With this handler the display switches to the connection text, or back to the
            // reading, whenever the connection changes.
            _connectionState.StateChanged += (e, k) => SetDisplay();
            // A default status gives SetDisplay and the getters a snapshot before the first
            // update.
            _status = new KCubeStrainGaugeStatus();
            _strainGauge = strainGauge;
        }


        public StrainGaugeStatusViewModel(KCubeStrainGaugeStatus status) 
        {
            _status = status;
        }

        public virtual void UpdateStatus(IStrainGaugeStatus status)
        {
            if (!status.Equals(_status))
            {
                _status = status;
                RaisePropertyChanged(()=>Status);
                RaisePropertyChanged(()=>ReadingMode);
                RaisePropertyChanged(()=>Reading);
                RaisePropertyChanged(()=>IsPositionMode);
                RaisePropertyChanged(()=>IsVoltageMode);
                RaisePropertyChanged(()=>IsForceMode);
                RaisePropertyChanged(()=>IsInError);
                RaisePropertyChanged(()=>IsZeroed);
                RaisePropertyChanged(()=>IsZeroing);
                RaisePropertyChanged(()=>DisplayMode);
                // Keep this call last as it will ensure DisplayUnit is refreshed after other
                // property changes
                SetDisplay();
            }
        }

        public void SetDisplay()
        {
            // With no connection state supplied, the reading is always formatted.
            if (_connectionState != null && !_connectionState.Connected)
            {
                Display = _connectionState.ConnectionText;
            }
            else
            {
                // Example: a reading of 12.3456 in position mode gives 12.346 followed by the
                // micro prefix and metre symbol, with the tooltip "Position = " plus that text. A
                // mode outside the three cases gets no unit and an empty header.
                string displayText = _status.Reading.ToString("0.000");
                string toolTipHdr = string.Empty;
                switch (_status.ReadingMode)
                {
                    case DisplayModeSettings.TSGDisplayModes.Position:
                        displayText += SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Micro) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Meter);
                        toolTipHdr = "Position";
                        break;
                    case DisplayModeSettings.TSGDisplayModes.Voltage:
                        displayText += SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Volt);
                        toolTipHdr = "Voltage";
                        break;
                    case DisplayModeSettings.TSGDisplayModes.Force:
                        displayText += SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Newton);
                        toolTipHdr = "Force";
                        break;
                }
                Display = displayText;
                DisplayToolTip = toolTipHdr + " = " + Display;
            }
        }

        public ConnectionState State
        {
            get { return _connectionState; }
        }
        
        public string Display
        {
            get { return _display; }
            set
            {
                _display = value;
                RaisePropertyChanged(() => Display);
            }
        }

        public string DisplayToolTip
        {
            get { return _displayToolTip; }
            set
            {
                // Only the tooltip skips unchanged values; Display notifies on every assignment.
                if (_displayToolTip != value)
                {
                    _displayToolTip = value;
                    RaisePropertyChanged(() => DisplayToolTip);
                }
            }
        }


        public int ReadingMode
        {
            // Taken from the snapshot's ReadingMode field, which UpdateDisplayMode compares
            // against. DisplayMode is derived from the status bits instead.
            get { return (int)_status.ReadingMode; }
        }

        public uint Status
        {
            get { return _status.Status; }
        }

        public decimal Reading
        {
            get { return _status.Reading; }
        }

        public bool IsInError
        {
            get { return ((_status.Status & OperatingModeBits) == 0); }
        }

        public bool IsZeroed
        {
            get { return ((_status.Status & ZeroBit) == ZeroBit); }
        }

        public bool IsZeroing
        {
            get { return ((_status.Status & ZeroingBit) == ZeroingBit); }
        }

        public bool IsActive
        {
            get { return true; }
        }

        private void UpdateDisplayMode(DisplayModeSettings.TSGDisplayModes mode)
        {
            // The device call is skipped when the mode already matches ReadingMode, when there is
            // no strain gauge, or while disconnected. With no strain gauge, the connection state
            // is never read.
            if ((_status.ReadingMode != mode) && (_strainGauge != null) && _connectionState.Connected )
            {
                _strainGauge.Device.SetDisplayMode(mode);
            }
        }

        public DisplayModeSettings.TSGDisplayModes DisplayMode
        {
            get
            {
                // Position is checked first, then voltage. With neither bit set the result is
                // Force, even if the force bit is clear.
                if (IsPositionMode)
                {
                    return DisplayModeSettings.TSGDisplayModes.Position;
                }
                if (IsVoltageMode)
                {
                    return DisplayModeSettings.TSGDisplayModes.Voltage;
                }
                return DisplayModeSettings.TSGDisplayModes.Force;
            }
        }

        public bool IsPositionMode
        {
            get { return ((_status.Status & PositionModeBit) == PositionModeBit); }
            set
            {
                // Assigning false does nothing. The getter reads the status bits, so the new
                // selection shows only after a snapshot with the new bit arrives.
                if( value )
                {
                    UpdateDisplayMode(DisplayModeSettings.TSGDisplayModes.Position);
                }
            }
        }

        public bool IsVoltageMode
        {
            get { return ((_status.Status & VoltageModeBit) == VoltageModeBit); }
            set
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.TSGDisplayModes.Voltage);
                }
            }
        }

        public bool IsForceMode
        {
            get { return ((_status.Status & ForceModeBit) == ForceModeBit); }
            set
            {
                if (value)
                {
                    UpdateDisplayMode(DisplayModeSettings.TSGDisplayModes.Force);
                }
            }
        }
    }
}
