/*
 * Names a collection of piezo settings pages and passes the name, with an optional starting list
 * of page view models, to SettingsPages.
 */
using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class PiezoSettingsPages : SettingsPages<IPiezoDeviceSettings>
    {
        public PiezoSettingsPages(string name)
            :base(name)        
        {
        }

        /// <summary>
        /// Starts the collection with the given pages.
        /// </summary>
        public PiezoSettingsPages(string name, List<SettingsBaseViewModel<IPiezoDeviceSettings>> list)
            : base(name, list)
        {
        }
        
    }
}
