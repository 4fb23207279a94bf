/*
 * Wraps a bool element parameter for editing, and gives a view a fixed two-entry table from
 * display label to value so the parameter can be set by picking one of exactly two choices.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class BoolParameterParameterViewModel : ElementParameterParameterViewModel<bool>
    {
        public BoolParameterParameterViewModel(ElementParameter<bool> item)
            : base(item)
        {
            Values = new Dictionary<string, bool>() { { "True", true }, { "False", false } };
        }

        public Dictionary<string, bool> Values { get; }
    }
}
