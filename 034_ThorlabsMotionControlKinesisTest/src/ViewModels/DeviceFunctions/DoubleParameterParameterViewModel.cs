/*
 * Wraps a double element parameter; its allowed range comes from the MinValue and MaxValue fields,
 * read by name from the parameter's own type and converted to double.
 */
using System;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class DoubleParameterParameterViewModel : ValueParameterParameterViewModel<double>
    {
        public DoubleParameterParameterViewModel(ElementParameter<double> item)
            : base(item,
                Convert.ToDouble(item.ParameterType.InvokeField("MinValue")),
                Convert.ToDouble(item.ParameterType.InvokeField("MaxValue")))
        {
        }
    }
}
