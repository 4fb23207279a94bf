/*
 * Shared base type for the laser diode settings pages, plus a page collection with an extra flag.
 * LaserSettingsViewModel ties the generic settings view model to ILaserDiodeDeviceSettings.
 * LaserDiodeSettingsPages passes its name, and optionally its page list, to SettingsPages. It
 * keeps the OnlyCurrent value given at construction.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    
    /// <summary>
    /// Base class for LaserDiode settings.
    /// </summary>
    public abstract class LaserSettingsViewModel : SettingsBaseViewModel<ILaserDiodeDeviceSettings> 
    {
        /// <summary>
        /// The flag is passed straight to the base; the pages here pass false.
        /// </summary>
        protected LaserSettingsViewModel(IEditableSource owner, bool advancedSettings) : base(owner, advancedSettings)
        {
        }
    }

    public class LaserDiodeSettingsPages : SettingsPages<ILaserDiodeDeviceSettings>
    {
        public LaserDiodeSettingsPages(string name, bool onlyCurrent)  : base (name)
        {
            OnlyCurrent = onlyCurrent;
        }

        public LaserDiodeSettingsPages(string name, List<SettingsBaseViewModel<ILaserDiodeDeviceSettings>> list, bool onlyCurrent) : base(name, list)
        {
            OnlyCurrent = onlyCurrent;
        }

        /// <summary>
        /// Set only by the constructors and fixed after that.
        /// </summary>
        public bool OnlyCurrent { get; private set; }
    }
}
