namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// Strongly typed interface which adds the DisplayIntensity settings object to the settings collection
    /// </summary>
    public interface IDisplayIntensityDeviceSettings
    {
        /// <summary>
        /// Exposes the DisplayIntensity settings as a typed property of the settings collection.
        /// </summary>
        DisplayIntensitySettings DisplayIntensity { get; }
    }

    /// <summary>
    /// Strongly typed interface which adds the InputSignalAmplifier object to the settings collection
    /// </summary>
    public interface IInputSignalAmplifierDeviceSettings
    {
        /// <summary>
        /// Exposes the InputSignalAmplifier settings as a typed property.
        /// </summary>
        InputSignalAmplifierSettings InputSignalAmplifier { get; }
    }

    /// <summary>
    /// Strongly typed interface which adds the IOSettings object to the settings collection
    /// </summary>
    public interface IIODeviceSettings
    {
        /// <summary>
        /// Typed access to the IO settings, whose FeedbackSources enum SetFeedbackSource also
        /// takes.
        /// </summary>
        IOSettingsSettings IOSettings { get; }
    }
    /// <summary>
    /// Strongly typed interface which adds the GUI settings object to the settings collection
    /// </summary>
    public interface IGUIDeviceSettings
    {
        /// <summary>
        /// Typed access to the GUI settings section.
        /// </summary>
        GUISettings GUI { get; }
    }

}
