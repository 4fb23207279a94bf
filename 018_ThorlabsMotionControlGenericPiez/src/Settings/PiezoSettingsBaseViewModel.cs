using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Base class for a piezo settings view model.  Provides the display units for a given mode.
    /// Note: GetSettings and PutSettings are not defined in the base class and must be implemented in a derived class.
    /// </summary>
    public abstract class PiezoSettingsBaseViewModel<T> : SettingsBaseViewModel<T>
        where T : IDeviceSettingsBase
    {
        #region Constructor

        protected PiezoSettingsBaseViewModel(IEditableSource owner, bool advancedSettings = false) : base(owner, advancedSettings)
        {
        }
        #endregion // Constructor
        #region Protected Methods

        /// <summary>
        /// Unit text for a mode number comes from DeviceUnits, so every derived page shows the same
        /// labels for the same mode.
        /// </summary>
        protected string DisplayUnits(int mode)
        {
            return DeviceUnits.DisplayUnits(mode);
        }

        protected string DisplayUnits(DeviceUnits.ControlDisplayModes mode)
        {
            return DeviceUnits.DisplayUnits(mode);
        }
        #endregion // Protected Methods
    }
}
