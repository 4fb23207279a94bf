/*
 * Binds the generic settings-page base types to IQuadDeviceSettings: an abstract page view model
 * that only forwards its owner and advanced-settings flag to the base, and a page collection whose
 * constructors pass straight through.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    public abstract class QuadSettingsViewModel : SettingsBaseViewModel<IQuadDeviceSettings>
    {
        protected QuadSettingsViewModel(IEditableSource owner, bool advancedSettings)
            : base(owner, advancedSettings)
        {
        }
    }

    public class QuadSettingsPages : SettingsPages<IQuadDeviceSettings>
    {
        public QuadSettingsPages(string name) : base(name) {}
        public QuadSettingsPages(string name, List<SettingsBaseViewModel<IQuadDeviceSettings>> list) : base(name, list) {}
    }
}
