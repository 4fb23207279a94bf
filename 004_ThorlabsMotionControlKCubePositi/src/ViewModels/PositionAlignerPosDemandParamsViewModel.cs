using System;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// Text and values showing the output voltage limits for each axis.
    /// </summary>
    public class PositionAlignerPosDemandParamsViewModel : ObservableObject
    {
        #region Fields

        private double _minXDemand;
        private double _maxXDemand;
        private double _minYDemand;
        private double _maxYDemand;

        private string _shortDisplay;
        private string _longDisplay;

        private GUISettings.Detectors _detector;

        #endregion

        #region Public Methods

        /// <summary>
        /// Update the parameters from the new source.
        /// </summary>
        /// <param name="source">New settings</param>
        public void Update(PositionAlignerPosDemandParameters source)
        {
            // MinDemand and MaxDemand each carry an X and a Y part.
            _minXDemand = source.MinDemand.X;
            _maxXDemand = source.MaxDemand.X;
            _minYDemand = source.MinDemand.Y;
            _maxYDemand = source.MaxDemand.Y;

            RaisePropertyChanged(() => MinXDemand);
            RaisePropertyChanged(() => MaxXDemand);
            RaisePropertyChanged(() => MinYDemand);
            RaisePropertyChanged(() => MaxYDemand);

            Update();
        }

        #endregion

        #region Private Methods

        private void Update()
        {
            // Index 0 is the line break, so placeholders 1 to 4 are the limits. For example, X
            // limits of -10 and 10 give "X = -10.00V - 10.00V".
            _shortDisplay = string.Format("X = {1:0.00}V - {2:0.00}V{0}Y = {3:0.00}V - {4:0.00}V",
                                          Environment.NewLine, _minXDemand, _maxXDemand, _minYDemand, _maxYDemand);
            _longDisplay = string.Format("Limits:{0}X-Axis: Minimum = {1:0.00}V{0} Maximum: = {2:0.00}V{0}" +
                                         "Y-Axis: Minimum = {3:0.00}V{0} Maximum: = {4:0.00}V{0}",
                                         Environment.NewLine, _minXDemand, _maxXDemand, _minYDemand, _maxYDemand);

            RaisePropertyChanged(() => ShortDisplay);
            RaisePropertyChanged(() => LongDisplay);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set/Get the Detector Type.
        /// </summary>
        public GUISettings.Detectors Detector
        {
            get
            {
                return _detector;
            }
            // Setting the detector also raises DetectorType and rebuilds both display strings.
            set
            {
                _detector = value;
                RaisePropertyChanged(() => Detector);
                RaisePropertyChanged(() => DetectorType);
                Update();
            }
        }

        /// <summary>
        /// Get a string describing the detector type.
        /// </summary>
        public string DetectorType
        {
            get { return _detector.GetStringValue(); }
        }

        /// <summary>
        /// Get the minimum X demand.
        /// </summary>
        public double MinXDemand
        {
            get { return _minXDemand; }
        }

        /// <summary>
        /// Get the maximum X demand.
        /// </summary>
        public double MaxXDemand
        {
            get { return _maxXDemand; }
        }

        /// <summary>
        /// Get the minimum Y demand.
        /// </summary>
        public double MinYDemand
        {
            get { return _minYDemand; }
        }

        /// <summary>
        /// Get the maximum Y demand.
        /// </summary>
        public double MaxYDemand
        {
            get { return _maxYDemand; }
        }

        /// <summary>
        /// Get short text describing the parameters.
        /// </summary>
        public string ShortDisplay
        {
            // This is null until Update runs or Detector is set.
            get { return _shortDisplay; }
        }

        /// <summary>
        /// Get long text describing the parameters.
        /// </summary>
        public string LongDisplay
        {
            get { return _longDisplay; }
        }

        #endregion
    }
}
