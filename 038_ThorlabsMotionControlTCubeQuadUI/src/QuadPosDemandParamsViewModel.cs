/*
 * Holds the X and Y demand voltage limits from a QuadPosDemandParameters, plus a selected
 * detector, for data binding, with short and long texts built from the limits. Update(source)
 * copies the four limits, notifies them and then calls the private Update, which rebuilds and
 * notifies both texts. Setting Detector also reruns that rebuild and notifies DetectorType.
 */
using System;
using System.Linq.Expressions;

using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    public class QuadPosDemandParamsViewModel : ObservableObject
    {
        private double _minXDemand;
        private double _maxXDemand;
        private double _minYDemand;
        private double _maxYDemand;

        private string _shortDisplay;
        private string _longDisplay;

        private GUISettings.Detectors _detector;

        public void Update(QuadPosDemandParameters source)
        {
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

        private void Update()
        {
            // Two decimals with a V suffix, e.g. X limits -10 and 10 give "X = -10.00V - 10.00V"
            // on the first line, with the Y limits on the second line.
            _shortDisplay = string.Format("X = {1:0.00}V - {2:0.00}V{0}Y = {3:0.00}V - {4:0.00}V", Environment.NewLine, _minXDemand, _maxXDemand, _minYDemand, _maxYDemand);
            _longDisplay = string.Format("Limits:{0}X-Axis: Minimum = {1:0.00}V{0} Maximum: = {2:0.00}V{0}Y-Axis: Minimum = {3:0.00}V{0} Maximum: = {4:0.00}V{0}", Environment.NewLine, _minXDemand, _maxXDemand, _minYDemand, _maxYDemand);

            RaisePropertyChanged(() => ShortDisplay);
            RaisePropertyChanged(() => LongDisplay);
        }

        public GUISettings.Detectors Detector
        {
            get { return _detector; }
            set
            {
                _detector = value;
                RaisePropertyChanged(() => Detector);
                RaisePropertyChanged(() => DetectorType);
                Update();
            }
        }

        /// <summary>
        /// The text comes from EnumAttribute.GetStringValue on the stored enum value, so it changes
        /// only through the Detector setter.
        /// </summary>
        public string DetectorType { get { return EnumAttribute.GetStringValue(_detector); } }

        public double MinXDemand { get { return _minXDemand; } }
        public double MaxXDemand { get { return _maxXDemand; } }
        public double MinYDemand { get { return _minYDemand; } }
        public double MaxYDemand { get { return _maxYDemand; } }

        public string ShortDisplay { get { return _shortDisplay; } }
        public string LongDisplay { get { return _longDisplay; } }
    }
}
