/*
 * Numeric parameter view model that holds minimum and maximum bounds and raises change
 * notifications when they are set. The constructor stores each bound only if the parameter type
 * has a field of that name. Otherwise the bound stays default(T), for example 0 for ulong.
 */
using System;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class ValueParameterParameterViewModel<T> : ElementParameterParameterViewModel<T> where T : IConvertible
    {
        private T _minValue;
        private T _maxValue;

        public ValueParameterParameterViewModel(ElementParameter<T> item, T minValue, T maxValue) : base(item)
        {
            // The caller has already computed both bounds before this check runs, so the check
            // only decides whether each one is stored.
            if (item.ParameterType.HasField("MinValue"))
            {
                _minValue = minValue;
            }

            if (item.ParameterType.HasField("MaxValue"))
            {
                _maxValue = maxValue;
            }
        }

        public T MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        public T MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }
    }
}
