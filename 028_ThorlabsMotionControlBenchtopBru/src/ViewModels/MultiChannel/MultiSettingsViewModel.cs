using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.MultiChannel
{
    /// <summary>
    /// One combined settings dialog: page 0 is the base unit, followed by one page per channel. OK
    /// and Cancel fan out to every page's own command.
    /// </summary>
    internal class MultiSettingsViewModel : ObservableObject, IMultiSettingsViewModel
    {
        #region Fields

        /// <summary>
        /// The selected settings view
        /// </summary>
        private MotorSettingsViewUC _selectedSettingsView;
        /// <summary>
        /// The is busy
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// The get ok relay command
        /// </summary>
        private ICommand _getOKRelayCommand;
        /// <summary>
        /// The get cancel relay command
        /// </summary>
        private ICommand _getCancelRelayCommand;
        /// <summary>
        /// The settings selector view models
        /// </summary>
        private IList<SettingsSelectorViewModel> _settingsSelectorViewModels = new List<SettingsSelectorViewModel>();
        /// <summary>
        /// The selected settings view model
        /// </summary>
        private SettingsSelectorViewModel _selectedSettingsViewModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSettingsViewModel" /> class.
        /// </summary>
        /// <param name="multiModel">The multi model.</param>
        /// <param name="selectedChannelNo">The selected channel no.</param>
        /// <param name="deviceSerialNo">The device serial no.</param>
        /// <param name="parent">The parent.</param>
        public MultiSettingsViewModel(MultiChannelSettingsModel multiModel, int selectedChannelNo, int deviceSerialNo, Window parent)
        {
            // The base unit page is built and added first, so it is always the first entry in the
            // selector list.
            var motherBoardSettingsViewModel = multiModel.Motherboard;
            MotorSettingsViewUC userControl = new MotorSettingsViewUC(parent, motherBoardSettingsViewModel, new ActuatorSettingsFactoryFactory(),
                new Views.Motherboard.ConfigSettingsView(), new Views.Motherboard.ConfigSettingsView());
            // Takes the rack name from the first channel; with no channels FirstOrDefault returns
            // null and GetDeviceName throws NullReferenceException.
            string name = GetDeviceName(multiModel.Channels.FirstOrDefault());
            var image = DeviceManager.GetImage(deviceSerialNo.ToString());
            SettingsSelectorViewModel selectorViewModel = new SettingsSelectorViewModel("Base Unit", name, image, userControl, motherBoardSettingsViewModel.ClickOKCommand, motherBoardSettingsViewModel.ClickCancelCommand) ;
            _settingsSelectorViewModels.Add(selectorViewModel);
            var settingsViewModels = multiModel.Channels.Select(ch => ch.SettingsViewModel).ToList();
            foreach (var settingViewModel in settingsViewModels)
            {
                userControl = new MotorSettingsViewUC(parent, settingViewModel, 
                    new ActuatorSettingsFactoryFactory(),
                    new Views.ConfigSettingsView(), new Views.ConfigSettingsView());
                selectorViewModel = new SettingsSelectorViewModel(
                    string.Format("Channel {0}", settingViewModel.DisplayMotorSettingsViewModel.Channel),
                    settingViewModel.DeviceSettingsActuator.DisplayName, 
                    settingViewModel.DeviceSettingsActuator.Image, 
                    userControl, settingViewModel.ClickOKCommand, settingViewModel.ClickCancelCommand);
                _settingsSelectorViewModels.Add(selectorViewModel);
                // Only a channel page is preselected. If no channel matches selectedChannelNo,
                // nothing is selected and SelectedSettingsView stays null.
                if (settingViewModel.DisplayMotorSettingsViewModel.Channel == selectedChannelNo)
                {
                    SelectedSettingsViewModel = selectorViewModel;
                }
                // Set after the page is created, for every channel page.
                settingViewModel.ShowActuatorView = true;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the dialog close factory.
        /// </summary>
        /// <value>The dialog close factory.</value>
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        /// <summary>
        /// Gets the click ok command.
        /// </summary>
        /// <value>The click ok command.</value>
        public ICommand ClickOKCommand
        {
            get
            {
                // Created on first read and cached, so bindings always get the same command
                // instance.
                return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(() => OnOK()));
            }
        }

        /// <summary>
        /// Gets the click cancel command.
        /// </summary>
        /// <value>The click cancel command.</value>
        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(() => OnCancel()));
            }
        }

        /// <summary>
        /// Gets or sets the selected settings view.
        /// </summary>
        /// <value>The selected settings view.</value>
        public MotorSettingsViewUC SelectedSettingsView
        {
            get { return _selectedSettingsView; }
            set
            {
                if (_selectedSettingsView != value)
                {
                    _selectedSettingsView = value;
                    RaisePropertyChanged(() => SelectedSettingsView);
                }
            }
        }
        /// <summary>
        /// Gets the settings selector view models.
        /// </summary>
        /// <value>The settings selector view models.</value>
        public IEnumerable<SettingsSelectorViewModel> SettingsSelectorViewModels
        {
            get
            {
                return _settingsSelectorViewModels;
            }
        }

        /// <summary>
        /// Gets or sets the selected settings view model.
        /// </summary>
        /// <value>The selected settings view model.</value>
        public SettingsSelectorViewModel SelectedSettingsViewModel
        {
            get
            {
                return _selectedSettingsViewModel;
            }
            set
            {
                if (_selectedSettingsViewModel != value)
                {
                    _selectedSettingsViewModel = value;
                    // The view follows the selected entry; setting null here throws
                    // NullReferenceException when reading UserControl.
                    SelectedSettingsView = _selectedSettingsViewModel.UserControl;
                    RaisePropertyChanged(() => SelectedSettingsViewModel);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged(() => IsBusy);
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <param name="channelModel">The channel model.</param>
        /// <returns>System.String.</returns>
        private string GetDeviceName(ChannelModel channelModel)
        {
            // Throws NullReferenceException when the channel model is null.
            return channelModel.DisplayViewModel.RackInfo.Name;
        }

        /// <summary>
        /// Called when [cancel] [the cancel button is clicked].
        /// </summary>
        private void OnCancel()
        {
            // Every page is cancelled in list order, base unit first. An exception from one page
            // leaves later pages untouched, IsBusy true and the dialog open.
            IsBusy = true;
            foreach (var settingsSelectorViewModel in _settingsSelectorViewModels)
            {
                settingsSelectorViewModel.ClickCancel.Execute(null);
            }
            IsBusy = false;
            // Throws NullReferenceException if DialogCloseFactory was never assigned.
            DialogCloseFactory.CancelDialog();
        }

        /// <summary>
        /// Called when [Ok] [the ok button is clicked].
        /// </summary>
        private void OnOK()
        {
            // Applies every page in list order, base unit first. There is no rollback: if a later
            // page throws, pages already applied stay applied.
            IsBusy = true;
            foreach (var settingsSelectorViewModel in _settingsSelectorViewModels)
            {
                settingsSelectorViewModel.ClickOK.Execute(null);
            }
            IsBusy = false;
            // The dialog is closed through CancelDialog on OK as well; the settings were applied
            // by the page commands above.
            DialogCloseFactory.CancelDialog();
        }
        #endregion Methods
    }

    /// <summary>
    /// SettingsSelectorViewModel
    /// </summary>
    public class SettingsSelectorViewModel
    {
        #region Fields
        /// <summary>
        /// The product image
        /// </summary>
        private readonly System.Windows.Media.Imaging.BitmapImage _productImage;
        /// <summary>
        /// The user control
        /// </summary>
        private readonly MotorSettingsViewUC _userControl;
        /// <summary>
        /// The channel
        /// </summary>
        private readonly string _channel;
        /// <summary>
        /// The product name
        /// </summary>
        private readonly string _productname;
        /// <summary>
        /// The click cancel
        /// </summary>
        private readonly ICommand _clickCancel;
        /// <summary>
        /// The click ok
        /// </summary>
        private readonly ICommand _clickOK;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsSelectorViewModel" /> class.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="userControl">The user control.</param>
        /// <param name="productImage">The product image.</param>
        /// <param name="productName">Name of the product.</param>
        /// <param name="clickOK">The click ok.</param>
        /// <param name="clickCancel">The click cancel.</param>
        public SettingsSelectorViewModel(string channel, string productName, System.Windows.Media.Imaging.BitmapImage productImage, MotorSettingsViewUC userControl, ICommand clickOK, ICommand clickCancel)
        {
            _channel = channel;
            _productname = productName;
            _productImage = productImage;
            _userControl = userControl;
            _clickCancel = clickCancel;
            _clickOK = clickOK;
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public string Channel
        {
            get
            {
                return _channel;
            }
        }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string ProductName
        {
            get
            {
                return _productname;
            }
        }

        /// <summary>
        /// Gets the product image.
        /// </summary>
        /// <value>The product image.</value>
        public System.Windows.Media.Imaging.BitmapImage ProductImage { get { return _productImage; } }

        /// <summary>
        /// Gets the user control.
        /// </summary>
        /// <value>The user control.</value>
        public MotorSettingsViewUC UserControl { get { return _userControl; } }

        /// <summary>
        /// Gets the click cancel.
        /// </summary>
        /// <value>The click cancel.</value>
        public ICommand ClickCancel { get { return _clickCancel; } }

        /// <summary>
        /// Gets the click ok.
        /// </summary>
        /// <value>The click ok.</value>
        public ICommand ClickOK { get { return _clickOK; } }

        #endregion Properties
    }
}
