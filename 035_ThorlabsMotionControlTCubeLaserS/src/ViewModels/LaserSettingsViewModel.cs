namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;

    /// <summary>
    /// Laser Settings View Model Base
    /// </summary>
    public abstract class LaserSettingsViewModel : SettingsBaseViewModel<ILaserSourceDeviceSettings>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LaserSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The Owning editable source.</param>
        /// <param name="advancedSettings">True if view model represents advanced settings.</param>
        protected LaserSettingsViewModel(IEditableSource owner, bool advancedSettings)
            : base(owner, advancedSettings) { }

        #endregion // Constructors
    }
}
