/*
 * Presents one device's options record as bindable properties for a WPF options view: alias,
 * opening mode, settings use option, channel grouping and logging flags. The logging categories
 * are one bit mask held in a shared IntRef, and every flag view model reads and writes its own
 * bits of that mask. Each write raises ValueChanged, which the constructor hooks to copy the whole
 * mask back into the options item and re-run DisplayFlags. The owner is told when grouping
 * changes, and its start-up option decides whether the load-settings option is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Kinesis.Model;
using DeviceManagerCLI = Thorlabs.MotionControl.DeviceManagerCLI;

using static Thorlabs.MotionControl.Kinesis.Model.OptionsModel;


namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class DeviceOptionsViewModel : ObservableObject
    {
        #region Class members

        #region Private members

        /// <summary>
        /// Backing field for FlagsCollection, so the setter can raise change notification.
        /// </summary>
        private ObservableCollection<FlagViewModel> _flagsCollection;

        /// <summary>
        /// Single mask shared by all flag view models of this instance, so a toggle on any flag
        /// changes the value the others read.
        /// </summary>
        private readonly IntRef<DeviceManagerCLI.LoggingCatagoryCLI> _intRef = new IntRef<DeviceManagerCLI.LoggingCatagoryCLI>();
        /// <summary>
        /// The order of the adds in the constructor sets the order of FlagsCollection.
        /// </summary>
        private readonly List<FlagViewModel> _flagViewModels = new List<FlagViewModel>();
        /// <summary>
        /// The options record that the properties read from and write to; the view model holds no
        /// copy of its values.
        /// </summary>
        private readonly DeviceOptionsItem _deviceOptions;

        /// <summary>
        /// Asked for UseDeviceOptionsAtStart and told through GroupChannelChanged when grouping
        /// changes.
        /// </summary>
        private readonly IDeviceOptionsOwner _owner;

        private bool _showLoadSettingsOption;

        #region Diagnostic subflag view models

        /// <summary>
        /// Kept in a field, unlike the XML flags, so DisplayFlags can change its visibility.
        /// </summary>
        private readonly SelectableFlagViewModel _disgnosticExtFlagVieweModel;

        #endregion


        #region Timing subflag view models

        private readonly SelectableFlagViewModel _timingFlagVieweModel;

        #endregion

        #region Comms subflag view models

        /// <summary>
        /// Rx2 and Tx2 use the indented type, while Rx1 and Tx1 use the plain selectable type.
        /// </summary>
        private readonly SelectableFlagViewModel _commsRx1FlagVieweModel;
        private readonly IndentedSelectableFlagViewModel _commsRx2FlagVieweModel;
        private readonly SelectableFlagViewModel _commsTx1FlagVieweModel;
        private readonly IndentedSelectableFlagViewModel _commsTx2FlagVieweModel;

        #endregion

        #endregion

        #endregion

        #region Classes and Structs

        #region LoggingCategoryIndex

        /// <summary>
        /// Pairs an event category with an optional extended category.
        /// </summary>
        public struct LoggingCatagoryIndex
        {
            public EventCatagory EventCatagoryType;
            public ExtendedLoggingCatagory? ExtendedLoggingCatagoryType;

            public LoggingCatagoryIndex(EventCatagory eventCatagory)
            {
                EventCatagoryType = eventCatagory;
                ExtendedLoggingCatagoryType = null;
            }

            /// <summary>
            /// An extended category is always filed under EventCatagory.DiagnosticExt.
            /// </summary>
            public LoggingCatagoryIndex(ExtendedLoggingCatagory extendedLoggingCatagory)
            {
                EventCatagoryType = EventCatagory.DiagnosticExt;
                ExtendedLoggingCatagoryType = extendedLoggingCatagory;
            }
        }

        #endregion

        #region IntRef

        /// <summary>
        /// Mutable holder, so several flag view models can share one value and see each other's
        /// writes.
        /// </summary>
        public class IntRef<T>
        {
            private T _value;
            public T Value
            {
                get { return _value; }
                set
                {
                    // The event is raised on every assignment, even when the new value equals the
                    // old one.
                    _value = value;
                    if (ValueChanged != null)
                        ValueChanged.Invoke(this, null);
                }
            }

            public event EventHandler ValueChanged;
        }

        #endregion

        #region FlagViewModel

        /// <summary>
        /// Binds a check box to the bits of one mask within the shared IntRef.
        /// </summary>
        public class FlagViewModel : ObservableObject
        {
            #region Private Members

            private readonly DeviceManagerCLI.LoggingCatagoryCLI _mask;

            private readonly IntRef<DeviceManagerCLI.LoggingCatagoryCLI> _source;

            #region Public Members

            public FlagViewModel(IntRef<DeviceManagerCLI.LoggingCatagoryCLI> source, DeviceManagerCLI.LoggingCatagoryCLI mask, string title)
            {
                _source = source;
                _mask = mask;
                Title = title;
            }

            #endregion

            #endregion

            public bool IsChecked
            {
                // True only when every bit of the mask is set; for example, mask 0b0110 against
                // value 0b0100 gives false.
                get { return (_source.Value & _mask) == _mask; }
                set
                {
                    // Checking ORs the mask in (0b0100 | 0b0110 = 0b0110); unchecking clears only
                    // those bits (0b0111 & ~0b0110 = 0b0001). Each assignment fires the IntRef's
                    // ValueChanged.
                    if (value)
                        _source.Value |= _mask;
                    else
                        _source.Value &= ~_mask;

                    RaisePropertyChanged(() => IsChecked);
                }
            }

            public string Title { get; private set; }
        }

        #endregion

        #region SelectableFlagViewModel

        /// <summary>
        /// A flag that starts hidden and whose visibility DisplayFlags sets.
        /// </summary>
        public class SelectableFlagViewModel : FlagViewModel
        {
            private bool _isVisible;

            public SelectableFlagViewModel(IntRef<DeviceManagerCLI.LoggingCatagoryCLI> source, DeviceManagerCLI.LoggingCatagoryCLI mask, string title) : base(source, mask, title)
            {
                _isVisible = false;
            }
            
            public bool IsVisible
            {
                get
                {
                    return _isVisible;
                }
                set
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                    return;
                }
            }
        }

        #endregion

        #region IndentedSelectableFlagViewModel

        /// <summary>
        /// Behaves like SelectableFlagViewModel but derives from FlagViewModel directly, so it is a
        /// distinct type and not a SelectableFlagViewModel.
        /// </summary>
        public class IndentedSelectableFlagViewModel : FlagViewModel
        {
            private bool _isVisible;

            public IndentedSelectableFlagViewModel(IntRef<DeviceManagerCLI.LoggingCatagoryCLI> source, DeviceManagerCLI.LoggingCatagoryCLI mask, string title) : base(source, mask, title)
            {
                _isVisible = false;
            }

            public bool IsVisible
            {
                get
                {
                    return _isVisible;
                }
                set
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                    return;
                }
            }
        }

        #endregion

        #endregion

        #region Constructor

        public DeviceOptionsViewModel(IDeviceOptionsOwner owner, DeviceOptionsItem deviceOptions)
        {
            _owner = owner;
            // The owner must be non-null here, because it is used at once.
            _owner.OnUseDeviceOptionsAtStartChanged += _owner_OnUseDeviceOptionsAtStartChanged;
            ShowLoadSettingsOption = (!_owner.UseDeviceOptionsAtStart);
            _deviceOptions = deviceOptions;

            // Set before the ValueChanged handler is attached, so loading the initial mask neither
            // writes back to deviceOptions nor calls DisplayFlags.
            _intRef.Value = deviceOptions.LoggingModes;

            // Maps from enum values to their descriptions, used as option lists.
            OpeningModes = EnumAttribute.EnumDescriptions<DeviceOptionsItem.OpeningModes>();
            SettingsUseOptions = EnumAttribute.EnumDescriptions<DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType>();

            // XML input and output flags are not stored in fields, so DisplayFlags never hides
            // them; they keep FlagViewModel's default of always showing.
            var xmlInputLogFlag = new FlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.XmlInput, EnumAttribute.GetStringValue(EventCatagory.XmlInput));
            var xmlOutputFlag = new FlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.XmlOutput, EnumAttribute.GetStringValue(EventCatagory.XmlOutput));

            _disgnosticExtFlagVieweModel = new SelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.DiagnosticExt, EnumAttribute.GetStringValue(EventCatagory.DiagnosticExt));
            _commsRx1FlagVieweModel = new SelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.CommsRx1, EnumAttribute.GetStringValue(ExtendedLoggingCatagory.CommsRx1));
            _commsRx2FlagVieweModel = new IndentedSelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.CommsRx2, EnumAttribute.GetStringValue(ExtendedLoggingCatagory.CommsRx2));
            _commsTx1FlagVieweModel = new SelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.CommsTx1, EnumAttribute.GetStringValue(ExtendedLoggingCatagory.CommsTx1));
            _commsTx2FlagVieweModel = new IndentedSelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.CommsTx2, EnumAttribute.GetStringValue(ExtendedLoggingCatagory.CommsTx2));
            _timingFlagVieweModel = new SelectableFlagViewModel(_intRef, DeviceManagerCLI.LoggingCatagoryCLI.Timing, EnumAttribute.GetStringValue(EventCatagory.Timing));
                     
            _flagViewModels.Add(xmlInputLogFlag);
            _flagViewModels.Add(xmlOutputFlag);
            _flagViewModels.Add(_disgnosticExtFlagVieweModel);

            _flagViewModels.Add(_commsRx1FlagVieweModel);
            _flagViewModels.Add(_commsRx2FlagVieweModel);
            _flagViewModels.Add(_commsTx1FlagVieweModel);
            _flagViewModels.Add(_commsTx2FlagVieweModel);
            _flagViewModels.Add(_timingFlagVieweModel);

            FlagsCollection = new ObservableCollection<FlagViewModel>(_flagViewModels);

            // Sets the first visibility directly, because the change handler is not attached yet.
            DisplayFlags();

            // From here on, every flag toggle writes the complete mask back to the options item
            // and re-applies visibility.
            _intRef.ValueChanged += (c, e) =>
            {
                deviceOptions.LoggingModes = _intRef.Value;
                DisplayFlags();
            };

            DeviceReference = DeviceManagerUI.ViewModels.DeviceReferenceViewModel.GetDeviceReferenceViewModel(_deviceOptions.DeviceId, deviceOptions.Loaded);
        }

        #endregion

        /// <summary>
        /// Keeps ShowLoadSettingsOption the inverse of the owner's UseDeviceOptionsAtStart whenever
        /// the owner reports a change.
        /// </summary>
        private void _owner_OnUseDeviceOptionsAtStartChanged(object sender, EventArgs e)
        {
            ShowLoadSettingsOption = (!_owner.UseDeviceOptionsAtStart);
            return;
        }

        #region Flag display logic

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public bool ShowLoadSettingsOption
        {
            get { return _showLoadSettingsOption; }
            set
            {
                _showLoadSettingsOption = value;
                RaisePropertyChanged(() => ShowLoadSettingsOption);
            }
        }
        
        public void DisplayFlags()
        {
            // Visibility depends only on these two settings and not on the mask, so repeated calls
            // give the same result until one of them changes.
            bool show = AppConfig.FeatureEnable || AccessLevels.EnableAllCommsLoggingLevels;

            // All six selectable flags share the same visibility.
            _disgnosticExtFlagVieweModel.IsVisible = show;
            _timingFlagVieweModel.IsVisible = show;

            _commsRx1FlagVieweModel.IsVisible = show;
            _commsRx2FlagVieweModel.IsVisible = show;
            _commsTx1FlagVieweModel.IsVisible = show;
            _commsTx2FlagVieweModel.IsVisible = show;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read straight from the record with no change notification; Unloaded is always its
        /// inverse.
        /// </summary>
        public bool Loaded
        {
            get { return _deviceOptions.Loaded; }
        }

        public bool Unloaded
        {
            get { return !_deviceOptions.Loaded; }
        }

        public DeviceManagerUI.ViewModels.DeviceReferenceViewModel DeviceReference { get; private set; }

        public string DeviceID
        {
            // Exposes the device identifier's full name rather than the identifier object.
            get { return _deviceOptions.DeviceId.Fullname; }
        }

        public string DeviceName
        {
            get { return _deviceOptions.DeviceName; }
        }

        public string DeviceSettingsName
        {
            get { return _deviceOptions.DeviceSettingsName; }
        }

        public String StageName
        {
            get { return _deviceOptions.StageName; }
        }

        public bool UsesStageName
        {
            get { return _deviceOptions.UsesStageName; }
        }

        public String DeviceAlias
        {
            get
            {
                // An empty alias reads back as null; the setter stores the value as given, so an
                // empty string written in is later read back as null.
                if (!String.IsNullOrEmpty(_deviceOptions.DeviceAlias))
                    return _deviceOptions.DeviceAlias;
                
                return null;
            }
            set
            {
                _deviceOptions.DeviceAlias = value;
                RaisePropertyChanged(() => DeviceAlias);
            }
        }

        public DeviceOptionsItem.OpeningModes OpeningMode
        {
            get { return _deviceOptions.OpeningMode; }
            set
            {
                _deviceOptions.OpeningMode = value;
                RaisePropertyChanged(() => OpeningMode);
            }
        }

        public bool GroupChannels
        {
            get { return _deviceOptions.GroupChannels; }
            set
            {
                // Acts only on a real change, so setting the same value neither raises
                // notification nor calls the owner.
                if (_deviceOptions.GroupChannels != value)
                {
                    _deviceOptions.GroupChannels = value;
                    RaisePropertyChanged(() => GroupChannels);
                    // Tells the owner which device changed and its new grouping state; this is
                    // skipped when there is no owner.
                    if (_owner != null)
                        _owner.GroupChannelChanged(_deviceOptions.DeviceId, value);
                }
            }
        }

        public bool ShowGroupChannels
        {
            // Grouping is offered only for devices whose identifier reports multiple channels.
            get { return _deviceOptions.DeviceId.MultiChannel; }
        }

        /// <summary>
        /// Unlike the GroupChannels setter, this neither compares values nor calls the owner, so it
        /// does not trigger GroupChannelChanged.
        /// </summary>
        public void UpdateGroupChannels(bool group)
        {
            _deviceOptions.GroupChannels = group;
            RaisePropertyChanged(() => GroupChannels);
        }

        public DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType SettingsUseOption
        {
            get { return _deviceOptions.SettingsUseOption; }
            set
            {
                // Written straight into the record, with notification raised on every set.
                _deviceOptions.SettingsUseOption = value;
                RaisePropertyChanged(() => SettingsUseOption);
            }
        }

        /// <summary>
        /// Filled once in the constructor from the OpeningModes enum descriptions.
        /// </summary>
        public Dictionary<DeviceOptionsItem.OpeningModes, string> OpeningModes { get; private set; }

        public Dictionary<DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType, string> SettingsUseOptions { get; private set; }

        /// <summary>
        /// Built in the constructor from _flagViewModels; the items share the one mask.
        /// </summary>
        public ObservableCollection<FlagViewModel> FlagsCollection
        {
            get
            {
                return _flagsCollection;
            }
            set
            {
                _flagsCollection = value;
                RaisePropertyChanged(() => FlagsCollection);
            }
        }
        #endregion
    }
}
