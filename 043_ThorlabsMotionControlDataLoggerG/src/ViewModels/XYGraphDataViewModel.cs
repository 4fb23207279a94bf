/*
 * A concrete, list-backed point series that adds nothing to its base class.
 */
namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class XYGraphDataViewModel : XYBaseDataViewModel
    {
        public XYGraphDataViewModel(string name, bool usesUnitScaling) : base (name, usesUnitScaling)
        {
            
        }
    }
}
