namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary> Simple Helper function to wrap native messaging, etc.</summary>
    public class ManagedHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagedHelper"/> class.
        /// </summary>
        public ManagedHelper() { }
    }
}
