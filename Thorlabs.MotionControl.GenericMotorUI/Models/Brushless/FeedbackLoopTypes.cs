using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Brushless
{
    /// <summary>
    /// Which of a brushless motor's current loops a settings section edits.
    /// </summary>
    public abstract class CurrentFeedbackLoopType
    {
        public abstract string Title { get; }

        public abstract BrushlessCurrentLoopSettings CurrentLoop(IBrushlessCurrentLoopSettings settings);
    }

    /// <summary>
    /// The loop in force while the motor moves.
    /// </summary>
    public class DefaultCurrentFeedbackLoopType : CurrentFeedbackLoopType
    {
        public override string Title => "Current Loop";

        public override BrushlessCurrentLoopSettings CurrentLoop(IBrushlessCurrentLoopSettings settings)
        {
            return settings.BrushlessCurrentLoop;
        }
    }

    /// <summary>
    /// The loop in force once the motor has settled at its position.
    /// </summary>
    public class SettledCurrentFeedbackLoopType : CurrentFeedbackLoopType
    {
        public override string Title => "Settled Current Loop";

        public override BrushlessCurrentLoopSettings CurrentLoop(IBrushlessCurrentLoopSettings settings)
        {
            return settings.BrushlessSettledLoop;
        }
    }

    /// <summary>
    /// The position loop of a brushless motor.
    /// </summary>
    public class DefaultPositionFeedbackLoopType
    {
        public string Title => "Position Loop";

        public BrushlessPositionLoopSettings PositionLoop(IBrushlessPositionLoopSettings settings)
        {
            return settings.BrushlessPositionLoop;
        }
    }
}
