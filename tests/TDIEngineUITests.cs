using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.TDIEngineCLI;
using Thorlabs.MotionControl.TDIEngineUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 044's model over a TDI engine that is not connected yet, so it holds no channel.
    /// </summary>
    [Collection("NativeDevices")]
    public class TDIEngineUITests
    {
        [Fact]
        public void Model_NoChannel_SetPosLoopParamsReportsInsteadOfThrowing()
        {
            var model = new TDIEngineModel(TDIEngine.CreateTDIEngine("77000001"), 1);

            Assert.Null(model.GetPosLoopParams());
            model.SetPosLoopParams(new PositionLoopParameters());
        }
    }
}
