/*
 * Binds the generic settings view model and settings page collection to the K-Cube NanoTrak
 * settings interface, so K-Cube settings pages share one typed base.
 */
namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;

    public abstract class KCubeNanoTrakSettingsViewModel : SettingsBaseViewModel<IKCubeNanoTrakDeviceSettings>
    {
        protected KCubeNanoTrakSettingsViewModel(IEditableSource owner, bool advancedSettings)
            : base(owner, advancedSettings)
        { }
    }

    public class KCubeNanoTrakSettingsPages : SettingsPages<IKCubeNanoTrakDeviceSettings>
    {
        public KCubeNanoTrakSettingsPages(string name) : base(name) { }

        /// <summary>
        /// Groups existing K-Cube settings view models under one page name.
        /// </summary>
        public KCubeNanoTrakSettingsPages(string name, System.Collections.Generic.List<SettingsBaseViewModel<IKCubeNanoTrakDeviceSettings>> list)
            : base(name, list) { }
    }
}
