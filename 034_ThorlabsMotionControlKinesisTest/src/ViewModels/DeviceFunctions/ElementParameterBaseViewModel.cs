/*
 * Base for view models that wrap one editable parameter: reads and writes go straight to the
 * wrapped ElementParameterBase, and each write through SetValue then calls ValueUpdated so derived
 * classes can raise change notifications for their bound properties.
 */
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public abstract class ElementParameterBaseViewModel : ElementItemViewModel
    {
        protected ElementParameterBase _parameter;

        protected ElementParameterBaseViewModel(ElementParameterBase item) : base(item)
        {
            _parameter = item;
        }

        public object GetValue()
        {
            return _parameter.GetValue();
        }

        public void SetValue(object value)
        {
            _parameter.SetValue(value);
            ValueUpdated();
        }

        protected abstract void ValueUpdated();
    }
}
