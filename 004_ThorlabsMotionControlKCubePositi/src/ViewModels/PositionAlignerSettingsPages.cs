using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// View model class containing the settings pages
    /// </summary>
    public class PositionAlignerSettingsPages : SettingsPages<IPositionAlignerDeviceSettings>
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="name">Name of the settings page.</param>
        public PositionAlignerSettingsPages(string name)
            : base(name)
        { }

        /// <summary>
        /// Full constructor.
        /// </summary>
        /// <param name="name">Name of the settings page.</param>
        /// <param name="list">List of settings for this page.</param>
        public PositionAlignerSettingsPages(string name, List<SettingsBaseViewModel<IPositionAlignerDeviceSettings>> list)
            : base(name, list)
        {}

        #endregion
    }
}
