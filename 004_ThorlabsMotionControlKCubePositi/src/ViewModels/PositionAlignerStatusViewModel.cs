/*
 * Turns a stream of position aligner status readings into display values and mode switches.
 * UpdateStatus drops a reading equal to the last one. Otherwise it derives the operating mode from
 * the status flags, pushes the position differences, demanded outputs and sum into rolling
 * averages, raises change notifications and rebuilds the text through SetDisplay. Normalized and
 * Detector together choose volts or millimetres for the position differences, and Connected
 * switches the text between placeholders and live values. The three mode properties forward a
 * requested mode to the device through the model, and SetPollingRate sizes the averaging windows
 * to cover about 250 ms of samples.
 */
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class PositionAlignerStatusViewModel : ObservableObject
    {
        private readonly KCubePositionAlignerModel _positionAligner;
        private PositionAlignerStatus _status;

        private string _sumStr;
        private string _xPositionDiffStr;
        private string _yPositionDiffStr;
        private string _xDemandPositionStr;
        private string _yDemandPositionStr;

        private string _displayTooltips;
        private bool _connected;
        private bool _normalized;
        private GUISettings.Detectors _detector;
        private bool _useMM;

        /// <summary>
        /// Every window starts at one sample, so each average is simply the latest value until
        /// SetPollingRate widens it.
        /// </summary>
        private readonly RollingAverage _xPositionDiff = new RollingAverage(1);
        private readonly RollingAverage _yPositionDiff = new RollingAverage(1);
        private readonly RollingAverage _xDemandPosition = new RollingAverage(1);
        private readonly RollingAverage _yDemandPosition = new RollingAverage(1);
        private readonly RollingAverage _sum = new RollingAverage(1);
        private PositionAlignerStatus.OperatingModes _operatingMode;

        /// <summary>
        /// Scale from a sum-normalised difference to millimetres, used by GetPosValue.
        /// </summary>
        private const double VtoMM_Factor = 5;

        public PositionAlignerStatusViewModel(KCubePositionAlignerModel positionAligner)
        {
            // Normalized is set before Detector, and with the detector Unknown the millimetre mode
            // stays off. Both setters call SetDisplay, which only writes placeholders while not
            // connected, so it runs before _status is assigned without touching it.
            Normalized = true;
            Detector = GUISettings.Detectors.Unknown;
            _useMM = false;
            _status = new PositionAlignerStatus();
            _positionAligner = positionAligner;
            OperatingMode = PositionAlignerStatus.OperatingModes.PositionMonitoring;
        }

        /// <summary>
        /// Only stores the status. There is no model, so UpdateOperatingMode never reaches a
        /// device, and Normalized and Detector keep their default values without running their
        /// setters.
        /// </summary>
        public PositionAlignerStatusViewModel(PositionAlignerStatus status)
        {
            _status = status;
        }

        public virtual void UpdateStatus(PositionAlignerStatus status)
        {
            // A reading equal to the stored one is dropped, so repeated identical statuses add no
            // samples to the averages and raise no notifications.
            if (!status.Equals(_status))
            {
                _status = status;

                // Position monitoring wins over the loop flags, then closed loop; for example,
                // PositionMonitoring false and ClosedLoop false gives OpenLoop.
                OperatingMode = _status.PositionMonitoring
                                    ? PositionAlignerStatus.OperatingModes.PositionMonitoring
                                    : _status.ClosedLoop ? PositionAlignerStatus.OperatingModes.ClosedLoop : PositionAlignerStatus.OperatingModes.OpenLoop;
                
                _xPositionDiff.AddValue(_status.PositionDifference.X);
                _yPositionDiff.AddValue(_status.PositionDifference.Y);
                _xDemandPosition.AddValue(_status.DemandedPosition.X);
                _yDemandPosition.AddValue(_status.DemandedPosition.Y);
                _sum.AddValue(_status.Sum);

                RaisePropertyChanged(() => Sum);
                RaisePropertyChanged(() => XDemandPosition);
                RaisePropertyChanged(() => YDemandPosition);
                RaisePropertyChanged(() => XPositionDifference);
                RaisePropertyChanged(() => YPositionDifference);
                RaisePropertyChanged(() => IsInError);
                RaisePropertyChanged(() => IsActive);
                RaisePropertyChanged(() => ClosedLoop);
                RaisePropertyChanged(() => OpenLoop);
                RaisePropertyChanged(() => PositionMonitoring);
                SetDisplay();
            }
        }

        /// <summary>
        /// Set the device to the required operating mode.
        /// </summary>
        /// <param name="mode">Required mode</param>
        private void UpdateOperatingMode(PositionAlignerStatus.OperatingModes mode)
        {
            // Sends nothing when the device already reports the mode, when the object was built
            // without a model, or while disconnected. The device's auto open/close loop setting is
            // passed along with the mode.
            if (_status.Mode != mode && _positionAligner != null && _connected)
            {
                bool autoOpenClosed = _positionAligner.Device.PositionAlignerDeviceSettings.AutoOpenCloseLoop.AutoOpenCloseLoop;
                _positionAligner.Device.SetOperatingMode(mode, autoOpenClosed);
            }
        }

        private void SetDisplay()
        {
            // While disconnected, every field shows a placeholder and the tooltip says the device
            // is not connected.
            if (!_connected)
            {
                SumStr = "-.----";
                XDemandPositionStr = "-.----";
                YDemandPositionStr = "-.----";
                
                XPositionDifferenceStr = "-.----";
                YPositionDifferenceStr = "-.----";
                DisplayTooltip = "Not Connected";
            }
            else
            {
                string units = Units;
                
                // Sum and the two demanded outputs are always in volts; only the differences
                // follow Units. The format forces a sign, so 0.5 gives "+0.5000 V" and -0.25 gives
                // "-0.2500 V".
                SumStr = string.Format("{0:+0.0000;-0.0000} V", Sum);
                XDemandPositionStr = string.Format("{0:+0.0000;-0.0000} V", XDemandPosition);
                YDemandPositionStr = string.Format("{0:+0.0000;-0.0000} V", YDemandPosition);

                XPositionDifferenceStr = string.Format("{0:+0.0000;-0.0000} {1}", XPositionDifference, units);
                YPositionDifferenceStr = string.Format("{0:+0.0000;-0.0000} {1}", YPositionDifference, units);
                DisplayTooltip = XPositionTitle + ": " + XPositionDifferenceStr + "\n" +
                                 YPositionTitle + ": " + YPositionDifferenceStr + "\n" +
                                 "Sum: " + SumStr + "\n" +
                                 "X Out: " + XDemandPositionStr + "\n" +
                                 "Y Out: " + YDemandPositionStr;
            }
        }

        public bool Normalized
        {
            get
            {
                return _normalized;
            }
            set
            {
                _normalized = value;
                // Millimetres need both normalisation and the LD_006 detector. Detector's setter
                // repeats the same test, so the result does not depend on which one is set first.
                _useMM = value && Detector == GUISettings.Detectors.LD_006;
                RaisePropertyChanged(() => Normalized);
                RaisePropertyChanged(() => XPositionTitle);
                RaisePropertyChanged(() => YPositionTitle);
                RaisePropertyChanged(() => Units);
                SetDisplay();
            }
        }

        public GUISettings.Detectors Detector
        {
            get { return _detector; }
            set
            {
                _detector = value; 
                _useMM = value == GUISettings.Detectors.LD_006 && Normalized;
                RaisePropertyChanged(() => Detector);
                RaisePropertyChanged(() => XPositionTitle);
                RaisePropertyChanged(() => YPositionTitle);
                RaisePropertyChanged(() => Units);
                SetDisplay();
            }
        }

        public string XPositionTitle
        {
            get { return _useMM? "X Pos" : "X Diff"; }
        }

        public string YPositionTitle
        {
            get { return _useMM ? "Y Pos" : "Y Diff"; }
        }

        public string Units
        {
            get { return _useMM ? "mm" : "V"; }
        }

        public bool Connected
        {
            get { return _connected; }
            set 
            { 
                // Refreshing the display here switches between placeholders and live text straight
                // away, without waiting for the next status.
                _connected = value;
                RaisePropertyChanged(() => Connected);
                SetDisplay();
            }
        }

        public double Sum
        {
            get
            {
                return _sum.Average;
            }
        }

        /// <summary>
        /// In millimetre mode the averaged difference is divided by the averaged sum and scaled by
        /// 5, so 0.2 with a sum of 4 gives 0.25 mm. A zero sum average yields an infinite or NaN
        /// double rather than an exception. In volt mode the value passes through unchanged.
        /// </summary>
        private double GetPosValue(double value)
        {
            return _useMM ? value / _sum.Average * VtoMM_Factor : value;
        }

        public double XPositionDifference
        {
            get
            {
                return GetPosValue(_xPositionDiff.Average);
            }
        }

        public double YPositionDifference
        {
            get
            {
                return GetPosValue(_yPositionDiff.Average);
            }
        }

        public double XDemandPosition
        {
            get
            {
                return _xDemandPosition.Average;
            }
        }

        public double YDemandPosition
        {
            get
            {
                return _yDemandPosition.Average;
            }
        }

        public string DisplayTooltip
        {
            get { return _displayTooltips; }
            private set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        public string SumStr
        {
            get { return _sumStr; }
            private set
            {
                _sumStr = value;
                RaisePropertyChanged(() => SumStr);
            }
        }

        public string XPositionDifferenceStr
        {
            get { return _xPositionDiffStr; }
            private set
            {
                _xPositionDiffStr = value;
                RaisePropertyChanged(() => XPositionDifferenceStr);
            }
        }

        public string YPositionDifferenceStr
        {
            get { return _yPositionDiffStr; }
            private set
            {
                _yPositionDiffStr = value;
                RaisePropertyChanged(() => YPositionDifferenceStr);
            }
        }

        public string XDemandPositionStr
        {
            get { return _xDemandPositionStr; }
            private set
            {
                _xDemandPositionStr = value;
                RaisePropertyChanged(() => XDemandPositionStr);
            }
        }

        public string YDemandPositionStr
        {
            get { return _yDemandPositionStr; }
            private set
            {
                _yDemandPositionStr = value;
                RaisePropertyChanged(() => YDemandPositionStr);
            }
        }

        public bool IsInError
        {
            get { return false; }
        }

        public bool PositionMonitoring
        {
            // Reads the last device status rather than OperatingMode, so it reflects what the
            // device reported.
            get { return _status.PositionMonitoring; }
            set
            {
                // Assigning false does nothing. Assigning true sets OperatingMode at once, before
                // the device confirms, and the next differing status recomputes it from the
                // device's flags.
                if (value)
                {
                    OperatingMode = PositionAlignerStatus.OperatingModes.PositionMonitoring;
                    UpdateOperatingMode(PositionAlignerStatus.OperatingModes.PositionMonitoring);
                }
            }
        }

        public bool OpenLoop
        {
            get { return _status.OpenLoop; }
            set 
            {
                if (value)
                {
                    OperatingMode = PositionAlignerStatus.OperatingModes.OpenLoop;
                    UpdateOperatingMode(PositionAlignerStatus.OperatingModes.OpenLoop);
                }
            }
        }

        public bool ClosedLoop
        {
            get { return _status.ClosedLoop; }
            set
            {
                if (value)
                {
                    OperatingMode = PositionAlignerStatus.OperatingModes.ClosedLoop;
                    UpdateOperatingMode(PositionAlignerStatus.OperatingModes.ClosedLoop);
                }
            }
        }

        /// <summary>
        /// Set from UpdateStatus, which derives it from the device flags, and from the three mode
        /// setters when a mode is requested.
        /// </summary>
        public PositionAlignerStatus.OperatingModes OperatingMode
        {
            get { return _operatingMode; }
            set
            {
                _operatingMode = value;
                RaisePropertyChanged(() => OperatingMode);
            }
        }

        public bool IsActive
        {
            get { return true;}
        }

        /// <summary>
        /// Integer division sets how many samples cover about 250 ms: 50 ms gives 5, 100 ms gives
        /// 2, anything over 250 ms gives 0, and 0 ms throws DivideByZeroException.
        /// </summary>
        public void SetPollingRate(int ms)
        {
            int bufferSize = 250 / ms;
            _xDemandPosition.SetBufferSize(bufferSize);
            _yDemandPosition.SetBufferSize(bufferSize);
            _xPositionDiff.SetBufferSize(bufferSize);
            _yPositionDiff.SetBufferSize(bufferSize);
            _sum.SetBufferSize(bufferSize);
            SetDisplay();
        }
    }
}
