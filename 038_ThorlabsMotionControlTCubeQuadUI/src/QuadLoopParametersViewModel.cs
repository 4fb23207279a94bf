/*
 * Holds a snapshot of three PID gains and two formatted texts built from them, for data binding.
 * Update is the only writer. It copies the gains from a QuadLoopParameters, notifies the gain
 * properties, then rebuilds both texts and notifies those. Until the first call the gains read 0
 * and the texts are null.
 */
using System;
using System.Linq.Expressions;

using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    public class QuadLoopParametersViewModel : ObservableObject
    {
        private double _proportionalGain;
        private double _integralGain;
        private double _derivativeGain;

        private string _shortDisplay;
        private string _longDisplay;

        public void Update(QuadLoopParameters source)
        {
            _proportionalGain = source.ProportionalGain;
            _integralGain = source.IntegralGain;
            _derivativeGain = source.DerivativeGain;
            
            RaisePropertyChanged(() => ProportionalGain);
            RaisePropertyChanged(() => IntegralGain);
            RaisePropertyChanged(() => DerivativeGain);

            // Each gain gets three decimals, e.g. gains 1.5, 0.25 and 0 give "1.500, 0.250,
            // 0.000". Handlers of the gain notifications above run before this line, so they still
            // see the previous texts.
            _shortDisplay = string.Format("{0:0.000}, {1:0.000}, {2:0.000}", _proportionalGain, _integralGain, _derivativeGain);
            _longDisplay = string.Format("PID Gains:{0}Proportional={1:0.000}{0}Integral={2:0.000}{0}Derivative={3:0.000}", Environment.NewLine, _proportionalGain, _integralGain, _derivativeGain);

            RaisePropertyChanged(() => ShortDisplay);
            RaisePropertyChanged(() => LongDisplay);
        }
        
        public double ProportionalGain { get { return _proportionalGain; } } 
        public double IntegralGain { get { return _integralGain; } } 
        public double DerivativeGain { get { return _derivativeGain; } } 
        public string ShortDisplay { get { return _shortDisplay; } } 
        public string LongDisplay { get { return _longDisplay; } } 
    }
}
