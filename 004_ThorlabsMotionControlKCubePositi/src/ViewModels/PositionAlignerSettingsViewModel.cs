using System.Xaml;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// Common base for the position aligner settings pages, typed to
    /// IPositionAlignerDeviceSettings. Subclasses choose whether a page is advanced.
    /// </summary>
    public abstract class PositionAlignerSettingsViewModel : SettingsBaseViewModel<IPositionAlignerDeviceSettings>
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="owner">Owner of the settings.</param>
        /// <param name="advancedSettings">True if these are advanced settings.</param>
        protected PositionAlignerSettingsViewModel(IEditableSource owner, bool advancedSettings)
            : base(owner, advancedSettings)
        {}

        #endregion
    }
}
