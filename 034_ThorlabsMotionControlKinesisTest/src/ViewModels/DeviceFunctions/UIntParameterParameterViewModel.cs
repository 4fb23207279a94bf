/*
 * View model for a ulong element parameter. Its bounds come from the parameter type's MinValue and
 * MaxValue fields, read through InvokeField and converted to ulong.
 */
using System;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class UIntParameterParameterViewModel : ValueParameterParameterViewModel<ulong>
    {
        /// <summary>
        /// Convert.ToUInt64 throws OverflowException for a negative bound, such as an int type's
        /// MinValue of -2147483648.
        /// </summary>
        public UIntParameterParameterViewModel(ElementParameter<ulong> item)
            : base(item, Convert.ToUInt64(item.ParameterType.InvokeField("MinValue")), Convert.ToUInt64(item.ParameterType.InvokeField("MaxValue")))
        {
           
        }
    }
}
