/*
 * Extends the multi-channel content view model with a host custom user control. The control is
 * passed in at construction, alongside the owner and the channel controls, and exposed as a
 * bindable property.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class CustomContentViewModel : MultiChannelContentViewModel
    {
        private CustomDeviceUserControl _hostUserControl;

        public CustomContentViewModel(IDeviceHolderManager owner, List<DeviceUserControl> userControls, CustomDeviceUserControl userControl)
            :base(owner, userControls)
        {
            HostUserControl = userControl;
        }
        #region Properties

        public CustomDeviceUserControl HostUserControl
        {
            get { return _hostUserControl; }
            set
            {
                _hostUserControl = value;
                // Raising the change lets bindings pick up a replaced host control.
                RaisePropertyChanged(() => HostUserControl);
            }
        }
        #endregion
    }
}
