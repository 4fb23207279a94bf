/*
 * Turns QuadStatus samples from the device into averaged readings, formatted strings and a tooltip
 * for data binding, and sends operating-mode changes back through the TCubeQuadModel. UpdateStatus
 * pushes each new status into five rolling averages, every reading property reads from those
 * averages, and SetDisplay turns the readings into strings. Normalized and Detector together
 * decide whether position differences show as volts or millimetres. Connected decides whether real
 * values or dashes are shown. SetPollingRate resizes the averages so they span about 250 ms of
 * samples.
 */
using System;
using System.Linq.Expressions;

using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    public class QuadStatusViewModel : ObservableObject
    {
        private readonly TCubeQuadModel _quad;

        /// <summary>
        /// Each average is created with a size of 1 and is resized only by SetPollingRate.
        /// </summary>
        private readonly RollingAverage _xPositionDiff = new RollingAverage(1);
        private readonly RollingAverage _yPositionDiff = new RollingAverage(1);
        private readonly RollingAverage _xDemandPosition = new RollingAverage(1);
        private readonly RollingAverage _yDemandPosition = new RollingAverage(1);
        private readonly RollingAverage _sum = new RollingAverage(1);

        private QuadStatus _status;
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
        /// Multiplier applied to the sum-normalised position difference when millimetre display is
        /// on; see GetPosValue.
        /// </summary>
        private const double VtoMM_Factor = 5;

        /// <summary>
        /// Normalized is set before Detector, and each setter recomputes _useMM from both values,
        /// so mm display needs both. Because _connected is still false, each SetDisplay call here
        /// writes dashes. Detector starts as the enum value cast from 255.
        /// </summary>
        public QuadStatusViewModel(TCubeQuadModel quad)
        {
            Normalized = true;
            Detector = (GUISettings.Detectors)255;
            _useMM = false;
            _status = new QuadStatus();

            _quad = quad;
        }

        /// <summary>
        /// This overload leaves _quad null, so UpdateOperatingMode never sends a mode. Normalized,
        /// Detector and the display strings stay at their defaults until a setter runs.
        /// </summary>
        public QuadStatusViewModel(QuadStatus status)
        {
            _status = status;
        }

        public virtual void UpdateStatus(QuadStatus status)
        {
            // A sample equal to the stored one is skipped entirely: no value enters the averages
            // and no notification is raised.
            if (!status.Equals(_status))
            {
                _status = status;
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

                // The mode flags are re-notified on every new status, so bound controls follow the
                // mode the device reports, including changes requested through
                // UpdateOperatingMode.
                RaisePropertyChanged(() => ClosedLoop);
                RaisePropertyChanged(() => OpenLoop);
                RaisePropertyChanged(() => PositionMonitoring);

                SetDisplay();
            }
        }

        /// <summary>
        /// Sends the mode only when it differs from the last reported mode, a model exists and the
        /// view is connected. _status is not changed here, so the mode flags change only when a
        /// later status arrives through UpdateStatus.
        /// </summary>
        private void UpdateOperatingMode(QuadStatus.OperatingModes mode)
        {
            if (_status.Mode != mode && _quad != null && _connected)
            {
                _quad.Device.SetOperatingMode(mode);
            }
        }

        private void SetDisplay()
        {
            if (!_connected)
            {
                SumStr = "-.----";
                XDemandPositionStr = "-.----";
                YDemandPositionStr = "-.----";
                XPositionDifferenceStr = "-.----";
                YPositionDifferenceStr = "-.----";
                DisplayTooltip = "Not Connected";
                return;
            }

            string units = Units;
            // The format "+0.0000;-0.0000" always shows a sign and four decimals, e.g. 1.23456
            // gives "+1.2346 V" and -0.5 gives "-0.5000 V". Sum and outputs are always in volts;
            // only the differences take Units.
            SumStr = string.Format("{0:+0.0000;-0.0000} V", Sum);
            XDemandPositionStr = string.Format("{0:+0.0000;-0.0000} V", XDemandPosition);
            YDemandPositionStr = string.Format("{0:+0.0000;-0.0000} V", YDemandPosition);
            XPositionDifferenceStr = string.Format("{0:+0.0000;-0.0000} {1}", XPositionDifference, units);
            YPositionDifferenceStr = string.Format("{0:+0.0000;-0.0000} {1}", YPositionDifference, units);

            // The titles follow _useMM, so the tooltip reads "X Pos" with mm or "X Diff" with V.
            DisplayTooltip = XPositionTitle + ": " + XPositionDifferenceStr + "\n" +
                             YPositionTitle + ": " + YPositionDifferenceStr + "\n" +
                             "Sum: " + SumStr + "\n" +
                             "X Out: " + XDemandPositionStr + "\n" +
                             "Y Out: " + YDemandPositionStr;
        }

        public bool Normalized
        {
            get { return _normalized; }
            set
            {
                _normalized = value;
                // Millimetre display needs both a normalised reading and the QuadCelltype3
                // detector; the Detector setter applies the same rule.
                _useMM = value && Detector == GUISettings.Detectors.QuadCelltype3;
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
                _useMM = Detector == GUISettings.Detectors.QuadCelltype3 && Normalized;
                RaisePropertyChanged(() => Detector);
                RaisePropertyChanged(() => XPositionTitle);
                RaisePropertyChanged(() => YPositionTitle);
                RaisePropertyChanged(() => Units);
                SetDisplay();
            }
        }

        public string XPositionTitle { get { return _useMM ? "X Pos" : "X Diff"; } }
        public string YPositionTitle { get { return _useMM ? "Y Pos" : "Y Diff"; } }
        public string Units { get { return _useMM ? "mm" : "V"; } }

        public bool Connected
        {
            get { return _connected; }
            set
            {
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
        /// With mm display on, the value is divided by the averaged sum and scaled by VtoMM_Factor:
        /// a difference of 0.5 V with a sum of 2 V gives 0.5 / 2 * 5 = 1.25 mm. An averaged sum of
        /// 0 gives infinity or NaN from double division. Otherwise the volts pass through
        /// unchanged.
        /// </summary>
        private double GetPosValue(double value)
        {
            return _useMM ? (value/_sum.Average) * VtoMM_Factor : value;
        }

        public double XPositionDifference
        {
            get
            {
                double xPositionVoltage = _xPositionDiff.Average;
                return GetPosValue(xPositionVoltage);
            }
        }

        public double YPositionDifference
        {
            get
            {
                double yPositionVoltage = _yPositionDiff.Average;
                return GetPosValue(yPositionVoltage);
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

        /// <summary>
        /// Each private setter below stores its string and raises its own notification; only
        /// SetDisplay writes them.
        /// </summary>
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

        /// <summary>
        /// Fixed values: IsInError is always false and IsActive is always true, whatever the
        /// status.
        /// </summary>
        public bool IsInError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only a true value acts; false is ignored and the getter keeps reporting the status flag.
        /// OpenLoop and ClosedLoop behave the same way.
        /// </summary>
        public bool PositionMonitoring
        {
            get { return _status.PositionMonitoring; }
            set
            {
                if (value)
                {
                    UpdateOperatingMode(QuadStatus.OperatingModes.PositionMonitoring);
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
                    UpdateOperatingMode(QuadStatus.OperatingModes.OpenLoop);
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
                    UpdateOperatingMode(QuadStatus.OperatingModes.ClosedLoop);
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Integer division sets how many samples fill about 250 ms: 50 ms gives 5, 100 ms gives 2
        /// and 300 ms gives 0. An ms of 0 throws DivideByZeroException.
        /// </summary>
        public void SetPollingRate(int ms)
        {
            const int aveTime = 250;
            int bufferSize = aveTime / ms;
            _xDemandPosition.SetBufferSize(bufferSize);
            _yDemandPosition.SetBufferSize(bufferSize);
            _xPositionDiff.SetBufferSize(bufferSize);
            _yPositionDiff.SetBufferSize(bufferSize);
            _sum.SetBufferSize(bufferSize);
            SetDisplay();

        }
    }
}
