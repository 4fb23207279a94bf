#region Using directives
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.TDIEngineCLI;
using Thorlabs.MotionControl.TDIEngineUI;
#endregion
namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Panel for the TDI Engine. It is the only panel here that reports two channels and passes the
    /// chosen channel on to the view factory.
    /// </summary>
    public class TDIEngineViewModel : DeviceBaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Accepts the single device type ID in the list. The factory opens the device, 2 sets
        /// ChannelCount, and the title is shown until a device is created.
        /// </summary>
        public TDIEngineViewModel() : base(new DeviceModel(new List<int> { TDIEngine.DevicePrefix }, TDIEngine.CreateTDIEngine), 2, "TDI Engine - Unloaded") 
        {}
        #endregion
        #region Methods
        /// <summary>
        /// Creates a new user control specific to this device. Returns the user control to be displayed and the device view model.
        /// </summary>
        /// <param name="channel">Device channel, one indexed.</param>
        /// <param name="largeView">A boolean value to determine if the user control is the small or large view.</param>
        /// <param name="deviceViewModel">The IDeviceViewModel of device user control.</param>
        /// <returns>A DeviceUserControl.</returns>
        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            DeviceUserControl view;

            if (largeView == false)
            {
                // The channel is cast to short without a check, so a value outside the short range
                // wraps instead of failing. For example, 32768 becomes -32768.
                view = TDIEngineUI.TDIEngineUI.CreateSmallView(Device, (short)channel, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }
            else
            {
                view = TDIEngineUI.TDIEngineUI.CreateLargeView(Device, (short)channel, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            }

            // The view's own view model is handed back so the base class can read the title, the
            // display type and the device information from it.
            deviceViewModel = view.DeviceViewModel;

            return view;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Device reference of type TDIEngine.
        /// </summary>
        public TDIEngine Device
        {
            // The as cast gives null when no device is open or the model holds another type. The
            // factories then receive null.
            get { return _model.Device as TDIEngine; }
        }
        #endregion
    }
}
