/*
 * Binds a string element parameter by reusing the generic parameter view model unchanged.
 */
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class StringParameterParameterViewModel : ElementParameterParameterViewModel<string>
    {
        public StringParameterParameterViewModel(ElementParameter<string> item)
            : base(item)
        {
        }
    }
}
