/*
 * Holds one float for binding and reports edits through UpdateSourceValue. The Parameter setter
 * passes each value through UpdateParameter, which clamps it and raises the event only when it
 * differs from the stored value. The constructor sets the initial value without raising the event.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using System;

    using Thorlabs.MotionControl.Tools.WPF;

    public class FloatParameterViewModel : ObservableObject
    {
        private float _parameter;

        public FloatParameterViewModel(float initialValue)
        {
            _parameter = initialValue;
        }

        public delegate void UpdateSourceValueDelegate(float value);
        public event UpdateSourceValueDelegate UpdateSourceValue;

        public float Parameter
        {
            get { return _parameter; }
            set
            {
                _parameter = UpdateParameter(value);
                RaisePropertyChanged(() => Parameter);
            }
        }

        private float UpdateParameter(Single singleValue)
        {
            // Clamping maps positive infinity to Single.MaxValue and negative infinity to
            // Single.MinValue. Finite values pass through unchanged.
            singleValue = Math.Max(Single.MinValue, Math.Min(Single.MaxValue, singleValue));

            // The comparison is against the old value, before the setter overwrites it. So the
            // event fires first. PropertyChanged is raised afterwards even when the event is not.
            if (!singleValue.Equals(_parameter))
            {
                UpdateSourceValue?.Invoke(singleValue);
            }

            return singleValue;
        }

        public Single MinValue => Single.MinValue;

        public Single MaxValue => Single.MaxValue;
    }
}
