/*
 * Wraps a decimal element parameter; its allowed range comes from the MinValue and MaxValue
 * fields, read by name from the parameter's own type and converted to decimal.
 */
using System;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class DecimalParameterParameterViewModel : ValueParameterParameterViewModel<decimal>
    {
        public DecimalParameterParameterViewModel(ElementParameter<decimal> item)
            : base(item,
                Convert.ToDecimal(item.ParameterType.InvokeField("MinValue")),
                Convert.ToDecimal(item.ParameterType.InvokeField("MaxValue")))
        {

        }
    }
}
