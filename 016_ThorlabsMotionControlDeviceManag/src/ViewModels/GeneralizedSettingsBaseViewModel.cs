using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// A settings panel that sits on a page of general settings pages but reads and writes the one
    /// settings type T that the settings object offers.
    /// </summary>
    public abstract class GeneralizedSettingsBaseViewModel<T> : SettingsBaseViewModel<IDeviceSettingsBase>
        where T : IDeviceSettingsBase
    {
        protected GeneralizedSettingsBaseViewModel(IEditableSource owner, bool advancedSettings)
            : base(owner, advancedSettings)
        {
        }

        public override void GetSettings(IDeviceSettingsBase deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            GetSettings((T)deviceSettings, settingsLoadType);
        }

        public override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            PutSettings((T)deviceSettings);
        }

        public virtual void GetSettings(T deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            base.GetSettings(deviceSettings, settingsLoadType);
        }

        public abstract void PutSettings(T deviceSettings);
    }
}
