using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// ViewModel for the settings pages of the laser diode.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsPages{Thorlabs.MotionControl.KCube.LaserDiodeCLI.ILaserDiodeDeviceSettings}" />
    public class LaserDiodeSettingsPages : SettingsPages<ILaserDiodeDeviceSettings>
    {
        /// <summary>
		/// Initializes a new instance of the <see cref="Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.LaserDiodeSettingsPages"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public LaserDiodeSettingsPages(string name, bool onlyCurrent) : base(name)
		{
            // This overload sets only the flag; the page content then comes only from what the
            // base class starts with.
            OnlyCurrent = onlyCurrent;
		}

        /// <summary>
		/// Initializes a new instance of the <see cref="Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.LaserDiodeSettingsPages" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="list">The list.</param>
		public LaserDiodeSettingsPages(string name, List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> list, bool onlyCurrent) : base(name, list)
        {
            OnlyCurrent = onlyCurrent;
        }

        /// <summary>
        /// When true, the page only counts as valid while current device settings are shown; the
        /// configuration view model checks this during loading.
        /// </summary>
        public bool OnlyCurrent { get; private set; }
    }
}
