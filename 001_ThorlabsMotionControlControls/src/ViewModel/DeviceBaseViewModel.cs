/*
 * Holds one device model and swaps the displayed control between a blank placeholder and a
 * device-specific view. CreateDevice opens the device through the model, then asks the subclass's
 * CreateUserControl for a view and its view model. The channel and view model stored by that call
 * are what ToggleSize and ShowDeviceInfo use later. CloseDevice puts the placeholder, the default
 * title and a null view model back.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.Controls.Views;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public abstract class DeviceBaseViewModel : BaseViewModel
    {
        #region Fields

        protected readonly DeviceModel _model;
        /// <summary>
        /// Null until CreateDevice succeeds, and set back to null by CloseDevice, so every method
        /// that reads it checks for null first.
        /// </summary>
        protected IDeviceViewModel _deviceViewModel;

        private UserControl _deviceView;
        private ICommand _getDeviceInfoCommand;
        private string _title;
        private int _channelCount;        
        private readonly string _defaultTitle = "Device not loaded";
        /// <summary>
        /// One indexed; it keeps the channel of the last successful CreateDevice so that ToggleSize
        /// rebuilds the view for that same channel.
        /// </summary>
        private int _channel = 1;

        #endregion Fields

        #region Properties

        public ICommand ClickDeviceInfoCommand
        {
            // The command is built on first read and the same instance is returned afterwards.
            get { return _getDeviceInfoCommand ?? (_getDeviceInfoCommand = new RelayCommand(ShowDeviceInfo)); }
        }

        public int ChannelCount
        {
            get => _channelCount;
            set
            {
                _channelCount = value;
                this.RaisePropertyChanged(() => ChannelCount);
            }
        }
 
        public List<int> DeviceTypeIDs => _model.TypeIDs;

        public UserControl DeviceView
        {
            get => _deviceView;
            set
            {
                _deviceView = value;
                RaisePropertyChanged(() => DeviceView);
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// maxChannel is only published through ChannelCount; the instance starts out showing a
        /// BlankDevice and the default title.
        /// </summary>
        protected DeviceBaseViewModel(DeviceModel model, int maxChannel, string defaultTitle)
        {
            _defaultTitle = defaultTitle;
            _model = model;
            _deviceViewModel = null;                        
            ChannelCount = maxChannel;
            DeviceView = new BlankDevice();
            Title = _defaultTitle;         
        }
        
        #endregion Constructor

        #region Methods

        public bool CloseDevice()
        {
            var result = _model.CloseDevice();
            // The view, title and view model are reset whatever CloseDevice on the model returns.
            DeviceView = new BlankDevice();
            Title = _defaultTitle;
            _deviceViewModel = null;
            return result;
        }

        /// <summary>
        /// Creates a new user control specific to this device. Returns the user control to be displayed and the device view model.
        /// </summary>
        /// <param name="channel">Device channel, one indexed.</param>
        /// <param name="largeView">A boolean value to determine if the user control is the small or large view.</param>
        /// <param name="deviceViewModel">The IDeviceViewModel of device user control.</param>
        /// <returns>A DeviceUserControl.</returns>
        public abstract DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel);

        public bool CreateDevice(string serialNo, bool largeView, int channel = 1)
        {
            // The settings file is checked before the device is opened; if opening fails, the
            // view, title and channel are left unchanged.
            XmlSettingsFile.CheckAndUpdateFile();
            if (!_model.CreateDevice(serialNo))
            {
                return false;
            }
            
            _channel = channel;
            DeviceView = CreateUserControl(_channel, largeView, out _deviceViewModel);

            // Only motor display view models get the device settings check after the view is
            // built.
            if (_deviceViewModel is AdvancedMotorDisplayViewModel motorModel)
            {
                motorModel.CheckDeviceSettings(false);
            }
            
            Title = _deviceViewModel.DeviceTitle;
            return true;
        }

        public bool ToggleSize()
        {
            // With no device loaded, nothing changes and the method still returns true. Example:
            // if the current DisplayType is Large, the size argument is false, so a small view is
            // built.
            if (_deviceViewModel != null)
            {
                // Rebuilds the view for the stored channel at the other size than the current
                // DisplayType, then replaces both the view and _deviceViewModel.
                DeviceView =
                    CreateUserControl(_channel, _deviceViewModel.DisplayType != DisplayTypeEnum.Large, out _deviceViewModel);

                Title =
                    _deviceViewModel.DeviceTitle;
            }
            return true;
        }

        private void ShowDeviceInfo()
        {
            if (_deviceViewModel != null)
            {
                _deviceViewModel.ShowDeviceInfo();
            }
        }

        #endregion Methods
    }

}
