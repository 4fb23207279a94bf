namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    /// <summary>
    /// Provides a Kinesis-Cube Trigger Configuration Settings interface. Found in Namespace: Thorlabs.MotionControl.GenericPiezoCLI.Piezo
    /// </summary>
    public interface IKCubeTriggerConfigSettings
    {
        /// <summary>
        /// Gets the Trigger settings.
        /// </summary>
        /// <value>The Trigger settings.</value>
        KCubeTriggerConfigSettings TriggerConfigSettings { get; }
    }

}
