/*
 * Binds the base SettingsPages collection to ILaserSourceDeviceSettings. Both constructors pass
 * straight to the base, one with a name only and one with a name and a prepared list of page view
 * models.
 */
namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;

    /// <summary>
    /// Settings pages for the TCube LaserSourceSettingsPages 
    /// </summary>
    public class LaserSourceSettingsPages : SettingsPages<ILaserSourceDeviceSettings>
    {
        #region Constructors

        public LaserSourceSettingsPages(string name)
            : base(name)
        {
        }

        public LaserSourceSettingsPages(string name, List<SettingsBaseViewModel<ILaserSourceDeviceSettings>> list)
            : base(name,list)
        {
        }

        #endregion // Constructors


    }
}
