/*
 * Builds and drives the settings pages of the K-Cube NanoTrak configuration dialog.
 * ConfigSettingsViewModel groups page view models into five named pages and loads device settings
 * into every page content. It hides contents and pages that report no valid or displayed settings,
 * and writes valid contents back. Initialize creates the pages, loads them, picks the first valid
 * page and applies editing restrictions; GetSettings and PutSettings later walk the same page
 * collection. FeedbackLoopSettingsViewModel reads and writes one feedback loop channel's integral
 * index, proportional index and feedback mode, while DisplayIntensitySettingsViewModel clears its
 * validity before loading and writes nothing back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using System.Windows;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    /// <summary>
    /// Holds the page collection and the selected page for binding; the collection stays empty
    /// until Initialize replaces it.
    /// </summary>
    public class ConfigSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// The scanner is kept only to hand to the Diagnostics page built in BuildPageStructure.
        /// </summary>
        public ConfigSettingsViewModel(IXYScanner scanner, Version version)
        {
            _version = version;
            _scanner = scanner;
        }

        #region Settings Pages

        /// <summary>
        /// Creates a fresh set of five pages on each call, in the order Tracking, Input / Output,
        /// Display, Advanced and Diagnostics. Two contents receive a sibling view model: the
        /// trigger configuration gets the high-voltage IO view model and the GUI settings get the
        /// tracking view model, so each pair comes from the same call.
        /// </summary>
        public List<NanoTrakSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            List<NanoTrakSettingsPages> pages = new List<NanoTrakSettingsPages>();

            // Kept in a variable because the Display page's GUI settings also receive it.
            KCubeTrackingSettingsViewModel trackingVM = new KCubeTrackingSettingsViewModel(owner);
            NanoTrakSettingsPages page = new NanoTrakSettingsPages("Tracking", new List<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>
            {
                trackingVM
            });
            pages.Add(page);

            // Kept in a variable because the trigger configuration on this same page also receives
            // it.
            HighVoltageIOSettings2ViewModel ioVM = new HighVoltageIOSettings2ViewModel(owner);
            page = new NanoTrakSettingsPages("Input / Output", new List<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>
            {
                ioVM,
                new HighVoltageIOSettings1ViewModel(owner),
                new KCubeInputSignalSettingsViewModel(owner),
                new KCubeTriggerConfigViewModel(owner, ioVM, 1)
            });
            pages.Add(page);

            page = new NanoTrakSettingsPages("Display", new List<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>
            {
                new KCubeMMISettingsViewModel(owner),
                new GUISettingsViewModel(owner, trackingVM)
            });
            pages.Add(page);

            // One feedback loop view model per channel number, 1 and 2, each reading and writing
            // only its own channel's data.
            page = new NanoTrakSettingsPages("Advanced", new List<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>
            {
                new FeedbackLoopSettingsViewModel(owner, 1),
                new FeedbackLoopSettingsViewModel(owner, 2)
            });
            pages.Add(page);

            page = new NanoTrakSettingsPages("Diagnostics", new List<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>
            {
                new KCubeXYScannerViewModel(owner, _scanner),
            });
            pages.Add(page);

            return pages;
        }

        #endregion

        /// <summary>
        /// Order matters: the pages must exist before GetSettings fills them, and the first page is
        /// selected only after loading, because page validity is computed there.
        /// </summary>
        public void Initialize(Thorlabs.MotionControl.DeviceManagerUI.ViewModels.IEditableSource owner, Thorlabs.MotionControl.GenericNanoTrakCLI.KCube.IKCubeNanoTrakDeviceSettings deviceSettings, bool currentSettings, Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            List<NanoTrakSettingsPages> pages = BuildPageStructure(owner);
            PageSettings = new ObservableCollection<NanoTrakSettingsPages>(pages);
            GetSettings(deviceSettings, currentSettings, settingsLoadOption);

            // Null when no page was marked valid by the load.
            SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);

            //restrict editing
            SetEditable(AccessLevels.EnableRestrictedSettings);
        }


        /// <summary>
        /// Forwards the flag to each page in the current collection; before Initialize the
        /// collection is empty and nothing changes.
        /// </summary>
        public void SetEditable(bool canEdit)
        {
            foreach (NanoTrakSettingsPages page in _pageSettings)
            {
                page.SetEditable(canEdit);
            }
        }


        #region Get And Put Settings

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="deviceSettings">The settings.</param>
        public void GetSettings(IKCubeNanoTrakDeviceSettings deviceSettings, bool currentSettings, Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // A null settings object only shows an error message box; pages, validity and
            // selection stay as they were.
            if (deviceSettings != null)
            {
                foreach (NanoTrakSettingsPages page in _pageSettings)
                {
                    foreach (Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings> settingPageContent in page.AllPageContent)
                    {
                        // CurrentSettings is set before each content loads so that the content can
                        // see it during its own GetSettings.
                        settingPageContent.CurrentSettings = currentSettings;
                        settingPageContent.GetSettings(deviceSettings, settingsLoadOption);
                    }
                    // A page is valid when at least one content is valid and at least one is
                    // displayed, and these need not be the same content: one valid hidden content
                    // plus one invalid displayed content still yields a valid page.
                    page.IsValid = page.AllPageContent.Any(item => item.IsValid) && page.AllPageContent.Any(item => item.DisplaySetting);
                    // The visible list is rebuilt from AllPageContent on every load, so content
                    // hidden after one load can reappear after another.
                    page.PageContent = new ObservableCollection<Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings>>(page.AllPageContent.Where(content => content.DisplaySetting));
                }
                // The current selection survives a reload unless it is missing or its page lost
                // validity; then the first valid page, or null, is chosen.
                if (SelectedPage == null || !SelectedPage.IsValid)
                {
                    SelectedPage = PageSettings.FirstOrDefault(item => item.IsValid);
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }


        /// <summary>
        /// Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">The settings.</param>
        public void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                // InternalVersion goes up once per call, before any content writes, even when no
                // content is valid.
                ++deviceSettings.InternalVersion;

                foreach (NanoTrakSettingsPages page in _pageSettings)
                {
                    foreach (Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel<INanoTrakDeviceSettings> settingPageContent in page.AllPageContent)
                    {
                        // Only contents that loaded successfully write back, so contents whose
                        // settings section was absent leave the device settings untouched.
                        if (settingPageContent.IsValid)
                        {
                            settingPageContent.PutSettings(deviceSettings);
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Settings not available", "Error");
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Out-of-range indices return null instead of throwing; with the five pages from
        /// BuildPageStructure, index 5 or -1 gives null.
        /// </summary>
        public SettingsPages<INanoTrakDeviceSettings> this[int index]
        {
            get
            {
                if (index < 0 || index >= _pageSettings.Count)
                    return null;
                return _pageSettings[index];
            }
        }

        public ObservableCollection<NanoTrakSettingsPages> PageSettings
        {
            get { return _pageSettings; }
            set
            {
                _pageSettings = value;
                RaisePropertyChanged(() => PageSettings);
            }
        }

        public NanoTrakSettingsPages SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                _selectedPage = value;
                RaisePropertyChanged(() => SelectedPage);
            }
        }

        #endregion

        #region Private Fields

        #region Private Fields - Properties
        private NanoTrakSettingsPages _selectedPage;
        /// <summary>
        /// Starts as an empty collection so SetEditable, GetSettings and PutSettings can loop over
        /// it before Initialize.
        /// </summary>
        private ObservableCollection<NanoTrakSettingsPages> _pageSettings = new ObservableCollection<NanoTrakSettingsPages>(new List<NanoTrakSettingsPages>());
        private readonly IXYScanner _scanner;
        private readonly Version _version;
        #endregion

        #endregion

    }

    /// <summary>
    /// Loads only through the base class and has no device values to write back.
    /// </summary>
    public class DisplayIntensitySettingsViewModel : NanoTrakSettingsViewModel
    {
        private IntegerUpDownViewModel _displayIntensityViewModel;

        public DisplayIntensitySettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        protected string DisplayUnits(int mode)
        {
            if (mode == 0)
            {
                return "";
            }
            else
            {
                return "";
            }
        }


        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false; //Get settings is about to be called - ensure implicit assumption that the settings don't contain this value
            base.GetSettings(deviceSettings, settingsLoadOption);
        }


        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            //no device setting values to update
        }

        #region Public Settings Parameters

        public IntegerUpDownViewModel DisplayIntensityViewModel
        {
            get { return _displayIntensityViewModel; }
            set
            {
                _displayIntensityViewModel = value;
                RaisePropertyChanged(() => DisplayIntensityViewModel);
            }
        }
        #endregion
    }




    /// <summary>
    /// Edits the feedback loop settings of one channel, fixed at construction and used for every
    /// read and write.
    /// </summary>
    public class FeedbackLoopSettingsViewModel : NanoTrakSettingsViewModel
    {
        public FeedbackLoopSettingsViewModel(IEditableSource owner, int channel) : base(owner, false)
        {
            _channel = channel;
            // init feedbackmode dictionary
            _feedbackModes = new Dictionary<Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes, string>
            {
                {Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes.Slow, Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes.Slow.GetStringValue()},
                {Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes.Fast, Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes.Fast.GetStringValue()},
            };

            // Slow is the mode shown until a load finds data for this channel.
            _feedbackMode = Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes.Slow;
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false; //Get settings is about to be called - ensure implicit assumption that the settings don't contain this value
            base.GetSettings(deviceSettings, settingsLoadOption);

            // Returns with IsValid still false when the settings are not K-Cube NanoTrak settings
            // or carry no FeedbackLoopSettings, so ConfigSettingsViewModel skips this content when
            // saving.
            if (!(deviceSettings is IKCubeNanoTrakDeviceSettings kCubeWithFeedbackLoop) ||
                !(kCubeWithFeedbackLoop.FeedbackLoop is Thorlabs.MotionControl.GenericNanoTrakCLI.Settings.FeedbackLoopSettings loopSettings))
            {
                return;
            }

            // _updateOwner is held false while the loaded values are assigned, including
            // FeedbackMode whose setter calls MarkAsModified, and is set back to true afterwards.
            _updateOwner = false;
            _GetSettings(loopSettings);
            _updateOwner = true;

            // Which settings count as active depends on the load option passed in by the caller.
            ActiveSettings = loopSettings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }


        private void _GetSettings(Thorlabs.MotionControl.GenericNanoTrakCLI.Settings.FeedbackLoopSettings loopSettings)
        {
            Thorlabs.MotionControl.GenericNanoTrakCLI.Settings.FeedbackLoopSettings.FeedbackLoopSettingsChannel settingsChannel = loopSettings.GetData(_channel);
            // When the channel has no data the existing view models and mode stay as they were,
            // yet GetSettings still marks the content valid.
            if (settingsChannel != null)
            {
                // New up-down view models are built on every load, replacing the earlier instances
                // the view was bound to.
                IntegralIndexViewModel = new IntegerUpDownViewModel(_owner, settingsChannel.IntegralIndex);
                ProportionalIndexViewModel = new IntegerUpDownViewModel(_owner, settingsChannel.ProportionalIndex);
                FeedbackMode = settingsChannel.FeedbackMode;
            }
        }

        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            // Writes only when the settings are K-Cube NanoTrak settings and the loop has data for
            // this channel; a null FeedbackLoop yields null through the conditional access and
            // nothing is written.
            if (deviceSettings is IKCubeNanoTrakDeviceSettings kCubeWithFeedbackLoop)
            {
                
                Thorlabs.MotionControl.GenericNanoTrakCLI.Settings.FeedbackLoopSettings.FeedbackLoopSettingsChannel settingsChannel = 
                    kCubeWithFeedbackLoop.FeedbackLoop?.GetData(_channel);
                if (settingsChannel != null)
                {
                    settingsChannel.IntegralIndex = _integralIndexViewModel.Value;
                    settingsChannel.ProportionalIndex = _proportionalIndexViewModel.Value;
                    settingsChannel.FeedbackMode = _feedbackMode;
                }
            }
        }

        #region Public Settings Parameters

        public int Channel => _channel;
        /// <summary>
        /// For channel 2 this gives "Channel 2", and Header gives "Feedback Loop Settings (Channel
        /// 2)".
        /// </summary>
        public string ChannelName => string.Format("Channel {0}", _channel);
        public string Header => string.Format("Feedback Loop Settings (Channel {0})", _channel);

        public IntegerUpDownViewModel IntegralIndexViewModel
        {
            get { return _integralIndexViewModel; }
            set
            {
                _integralIndexViewModel = value;
                RaisePropertyChanged(() => IntegralIndexViewModel);
            }
        }

        public IntegerUpDownViewModel ProportionalIndexViewModel
        {
            get { return _proportionalIndexViewModel; }
            set
            {
                _proportionalIndexViewModel = value;
                RaisePropertyChanged(() => ProportionalIndexViewModel);
            }
        }

        public Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes FeedbackMode
        {
            get { return _feedbackMode; }
            set
            {
                _feedbackMode = value;
                // Every assignment calls MarkAsModified, whether it comes from the user or from
                // _GetSettings during a load.
                MarkAsModified();
                RaisePropertyChanged(() => FeedbackMode);
            }
        }

        /// <summary>
        /// Maps both feedback modes to their display strings for a selection list; built once in
        /// the constructor.
        /// </summary>
        public Dictionary<Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes, string> FeedbackModes => _feedbackModes;

        #endregion

        #region Private Fields - Settings Properties

        private IntegerUpDownViewModel _integralIndexViewModel;
        private IntegerUpDownViewModel _proportionalIndexViewModel;
        Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes _feedbackMode;
        private readonly Dictionary<Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.FeedbackModeTypes, string> _feedbackModes;

        private readonly int _channel;

        #endregion
    }
}
