/*
 * Builds the data a device-information view binds to: a picture, an opacity, a list of device view
 * models and a copyable text description. One constructor wraps a single device with one actuator
 * name. The other wraps a rack plus its channels, and attaches actuator names either per channel
 * or one name for all. Both constructors assign every bound property through its setter, so each
 * assignment raises a change notification. The copy command later reads DeviceInfoText as it
 * stands at that moment.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class DeviceInfoViewModel : ObservableObject
    {
        private BitmapImage _image;
        private string _deviceInfoText;
        private ICommand _getCopyCommand;
        private ObservableCollection<BaseDeviceViewModel> _devices;
        private decimal _opacity;
        
        /// <summary>
        /// Created on first read and reused afterwards; running it copies the description text to
        /// the clipboard.
        /// </summary>
        public ICommand ClickCopyCommand => _getCopyCommand ?? (_getCopyCommand = new RelayCommand(Copy));

        /// <summary>
        /// Display values shared by both data shapes; Opacity is 0.1 unless the caller sets it.
        /// </summary>
        public abstract class DeviceInfoDataBase
        {
            public string DeviceName { get; set; }
            public BitmapImage Image { get; set; }
            public decimal Opacity { get; set; } = 0.1m;
        }
        public class DeviceInfoData : DeviceInfoDataBase
        {
            public string ActuatorName { get; set; }
        }

        public class MultiDeviceInfoData : DeviceInfoDataBase
        {
            /// <summary>
            /// Keyed by channel number; a channel with no entry keeps the actuator link its view
            /// model starts with.
            /// </summary>
            public Dictionary<short, string> ActuatorNames { get; set; } = new Dictionary<short, string>();
        }

        public DeviceInfoViewModel(DeviceInfo deviceInfo, DeviceInfoData data)
        {
            Image = data.Image;
            MultiChannel = false;
            Opacity = data.Opacity;
            // Devices will hold exactly this one view model, whose actuator link is set from the
            // supplied name.
            var device = new SingleDeviceViewModel(deviceInfo as SingleDeviceInfo, data.DeviceName);
            device.UpdateActuatorURL(data.ActuatorName);
            Devices = new ObservableCollection<BaseDeviceViewModel> { device };
            DeviceInfoText = deviceInfo.BuildDeviceDescription();
        }

        public DeviceInfoViewModel(DeviceInfo rackDeviceInfo, List<ChannelDeviceInfo> channelDeviceInfo, DeviceInfoDataBase data)
        {
            Image = data.Image;
            MultiChannel = true;
            Opacity = data.Opacity;
            // The rack entry goes first in Devices, followed by one entry per channel in the order
            // the list supplies them.
            var rackDevice = new RackDeviceViewModel(rackDeviceInfo as RackDeviceInfo);
            var devices = new List<BaseDeviceViewModel> { rackDevice };
            foreach(var item in channelDeviceInfo)
            {
                var model = new ChannelDeviceViewModel(item);
                // Per-channel names are looked up by ChannelNo, a plain DeviceInfoData gives every
                // channel the same actuator name, and any other data type leaves the links
                // untouched.
                if (data is MultiDeviceInfoData)
                {
                    var multiData = (MultiDeviceInfoData) data;
                    if (multiData.ActuatorNames.ContainsKey(item.ChannelNo))
                    {
                        model.UpdateActuatorURL(multiData.ActuatorNames[item.ChannelNo]);
                    }                        
                }
                if (data is DeviceInfoData)
                {
                    var deviceInfoData = (DeviceInfoData) data;
                    model.UpdateActuatorURL(deviceInfoData.ActuatorName);
                }
                devices.Add(model);
            }
            Devices = new ObservableCollection<BaseDeviceViewModel>(devices);

            // Channel sections come first, each a heading, its description and a blank line, then
            // the rack section if rack info was given; for channels 1 and 2 the order is Channel
            // 1, Channel 2, Rack.
            var sb = new StringBuilder();
            foreach(var item in channelDeviceInfo)
            {
                sb.AppendLine($"Channel {item.ChannelNo} Details");
                sb.AppendLine(item.BuildDeviceDescription());
                sb.AppendLine();
            }
            if(rackDeviceInfo != null)
            {
                sb.AppendLine("Rack Details");
                sb.AppendLine(rackDeviceInfo.BuildDeviceDescription());
            }
            DeviceInfoText = sb.ToString();
        }

        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public decimal Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                RaisePropertyChanged(() => Opacity);
            }
        }

        public string DeviceInfoText
        {
            get
            {
                return _deviceInfoText;
            }
            set
            {
                _deviceInfoText = value;
                RaisePropertyChanged(() => DeviceInfoText);
            }
        }

        public ObservableCollection<BaseDeviceViewModel> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                RaisePropertyChanged(() => Devices);
            }
        }

        /// <summary>
        /// True only after the rack-and-channels constructor, and fixed once construction ends.
        /// </summary>
        public bool MultiChannel { get; private set; }

        /// <summary>
        /// The message box is modal, so the command does not return until the user dismisses it.
        /// </summary>
        private void Copy()
        {
            Clipboard.SetDataObject(DeviceInfoText);
            MessageBox.Show("Device Information copied to Clipboard", "DeviceInfoText Info", MessageBoxButton.OK);
        }
    }
}
