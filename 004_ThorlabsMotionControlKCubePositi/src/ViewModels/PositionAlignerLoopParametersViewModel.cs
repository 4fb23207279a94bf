using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using Thorlabs.MotionControl.Tools.WPF;

    /// <summary>
    /// View Model class for the Loop parameters
    /// </summary>
    public class PositionAlignerLoopParametersViewModel : ObservableObject
    {
        #region Fields

        /// <summary>
        /// A read-only snapshot of the PID gains. Only Update changes these fields.
        /// </summary>
        private double _proportionalGain;
        private double _integralGain;
        private double _derivativeGain;

        private string _shortDisplay;
        private string _longDisplay;

        #endregion

        #region Public Methods

        /// <summary>
        /// Update the parameters from the new settings.
        /// </summary>
        /// <param name="source">New settings</param>
        public void Update(PositionAlignerLoopParameters source)
        {
            _proportionalGain = source.ProportionalGain;
            _integralGain = source.IntegralGain;
            _derivativeGain = source.DerivativeGain;

            // The gain notifications are raised after all three fields are set, so bindings never
            // see a mix of old and new gains.
            RaisePropertyChanged(() => ProportionalGain);
            RaisePropertyChanged(() => IntegralGain);
            RaisePropertyChanged(() => DerivativeGain);

            // Three decimal places. For example, gains 0.1, 2 and 0 give "0.100, 2.000, 0.000".
            // The long form puts each gain on its own line.
            _shortDisplay = string.Format("{0:0.000}, {1:0.000}, {2:0.000}",
                                          _proportionalGain, _integralGain, _derivativeGain);
            _longDisplay = string.Format("PID Gains:\nProportional={0:0.000}\nIntegral={1:0.000}\nDerivative={2:0.000}",
                                         _proportionalGain, _integralGain, _derivativeGain);

            RaisePropertyChanged(() => ShortDisplay);
            RaisePropertyChanged(() => LongDisplay);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the Proportional Gain.
        /// </summary>
        public double ProportionalGain
        {
            get { return _proportionalGain; }
        }

        /// <summary>
        /// Get the Integral Gain.
        /// </summary>
        public double IntegralGain
        {
            get { return _integralGain; }
        }

        /// <summary>
        /// Get the Derivative Gain.
        /// </summary>
        public double DerivativeGain
        {
            get { return _derivativeGain; }
        }

        /// <summary>
        /// Get short text describing the parameters.
        /// </summary>
        public string ShortDisplay
        {
            // This is null until Update has run.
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
