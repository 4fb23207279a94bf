/*
 * Edits whether one channel is shown on the device display. That choice lives as a per-channel
 * entry in a display mask shared by all channels. GetSettings reads this channel's entry from the
 * mask with IsSetDisplayMask. PutSettings passes the current mask, the channel and the flag to
 * SetDisplayMask and stores the result. Because each channel's section starts from the mask as
 * left by the previous one, all channels update the same mask in turn.
 */
namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    using System.Linq.Expressions;

    using DeviceManagerUI.ViewModels;

    using DeviceManagerCLI;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.WPF;
    using TCube.InertialMotorCLI;
    using Model;

    /// <summary>
    /// Provides the ViewModel for the Inertial Motor channel display parameters.
    /// </summary>
    ///
    public class DisplaySettingsViewModel : InertialMotorSettingsViewModel
    {
        readonly InertialMotorStatus.MotorChannels _channel;

        private bool _displayChannel;

        public DisplaySettingsViewModel(IEditableSource owner, InertialMotorStatus.MotorChannels channel) : base(owner)
        {
            _channel = channel;
        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(IInertialMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a missing display section leaves this section invalid and excluded
            // from saving.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            var settings = deviceSettings.Display;
            if (settings != null)
            {
                // Off while the loaded flag is assigned through the DisplayChannel setter, which
                // calls MarkAsModified.
                _updateOwner = false;

                DisplayChannel = InertialMotorChannel.IsSetDisplayMask(settings.DisplayMask, _channel);

                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Display;
            if (settings != null)
            {
                // The mask is read back from the settings just before updating, so entries already
                // written for other channels are kept.
                settings.DisplayMask = InertialMotorChannel.SetDisplayMask(settings.DisplayMask, _channel, _displayChannel);
            }
        }
        public bool DisplayChannel
        {
            get { return _displayChannel; }
            set
            {
                _displayChannel = value;
                RaisePropertyChanged(() => DisplayChannel);
                // Any change to the flag, including one made while loading, goes through
                // MarkAsModified.
                MarkAsModified();
            }
        }
    }
}
