namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    /// <summary>
    /// Provides a Kinesisk-Cube MMI Settings interface. Found in Namespace: Thorlabs.MotionControl.GenericPiezoCLI.Piezo <para/>
    /// </summary>
    public interface IKCubeMMISettings
    {
        /// <summary>
        /// Gets the MMI settings.
        /// </summary>
        /// <value>The MMI settings.</value>
        KCubeMMISettings MMISettings { get; }
    }
}
