namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    using static Thorlabs.MotionControl.GenericNanoTrakCLI.GUISettings;

    /// <summary>
    /// Implemented by view models that need the display units and scale stored in the device's GUI
    /// settings once the connection is made.
    /// </summary>
    public interface IGUISettingsUser
    {
        /// <summary>
        /// Tks SDK calls this when the device has been connected and gui settings has been loaded.
        /// </summary>
        /// <param name="units">The <see cref="DisplayUnits"/> stored in the settings</param>
        /// <param name="umFactor">The scaling factor to convert encoder units to micrometers as found in the settings.</param>
        void OnGuiSettingsUpdate(DisplayUnits units, decimal umFactor);
    }
}
