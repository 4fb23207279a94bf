/*
 * Connects motion-control devices, builds their views, and closes them again, either at startup
 * from saved configuration or on demand from lists of device references. Initialize prepares the
 * device collection and a scan manager, then queues InitializeDevicesWorker on background
 * processing; the worker connects devices in parallel, then creates views only for those that
 * connected. LoadDevices and UnloadDevices do the same work for explicit references, grouping
 * channels by serial number or splitting group views. The private DeviceLoaded and DeviceUnloaded
 * events feed the scan manager, and SequenceCollection is kept in step with the loaded devices.
 * Subclasses supply view display, removal, ungrouping and the error and stop handlers.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.ViewModels.Classes;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public abstract class DevicesCollectionBaseViewModel : ObservableObject
    {
        #region Private Member Variables

        /// <summary>
        /// A MaxDegreeOfParallelism of -1 places no limit on Parallel.ForEach; the startup worker,
        /// LoadDevices and CloseDeviceEx all use it.
        /// </summary>
        private const int MaxDegreeDegreeOfParallelism = -1;

        protected readonly AppConfig _appConfig;
        protected readonly DevicesCollection _devicesCollection = new DevicesCollection();
        /// <summary>
        /// UnloadDevices searches this list for views that use the devices being unloaded; this
        /// class only reads it.
        /// </summary>
        protected readonly List<IDeviceDisplayElement> _deviceViewList;
        private readonly BackgroundProcessing _backgroundProcessing;
        private DeviceScanManager _deviceScanManager;
        /// <summary>
        /// Set only while InitializeDevicesWorker runs and cleared in its finally block;
        /// InitializeDevice and CreateDeviceView return early while it is null.
        /// </summary>
        private InitializeDevicesStartupArgs _initializeDevicesStartupArgs;
        /// <summary>
        /// Guarded by _lockObject because GetSettingsStartupMode reads it from parallel worker
        /// threads.
        /// </summary>
        private bool _overrideStartupSettings;
        object _lockObject = new object();
        #endregion Private Member Variables

        protected DevicesCollectionBaseViewModel(AppConfig appConfig, BackgroundProcessing backgroundProcessing)
        {
            _backgroundProcessing = backgroundProcessing;
            _appConfig = appConfig;
            _deviceViewList = new List<IDeviceDisplayElement>();
            _overrideStartupSettings = false;
            // Sets the static load option once from configuration; GetSettingsStartupMode can
            // still choose differently for each view it creates.
            DeviceConfiguration.ApplicationSettingsLoadOption = _appConfig.UseDeviceOptionsAtStart ? DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings : 
                                                                                                 DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings;
        }

        public abstract SequenceCollectionViewModel SequenceCollection { get; }

        public bool OverrideStartupSettings
        {
            get
            {
                lock (_lockObject)
                {
                    return _overrideStartupSettings;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _overrideStartupSettings = value;
                }
            }
        }

        #region Shutdown Methods

        /// <summary>
        /// Devices are disconnected before the scan manager is unhooked and disposed.
        /// </summary>
        public void Disconnect()
        {
            _devicesCollection.Disconnect();
            ShutdownDeviceScanManager();
        }

        /// <summary>
        /// Example: with the override off and UseDeviceOptionsAtStart false the result is
        /// UseDeviceSettings; if either one is true it is UseFileSettings.
        /// </summary>
        public DeviceConfiguration.DeviceSettingsUseOptionType GetSettingsStartupMode()
        {
            if (!OverrideStartupSettings && !_appConfig.UseDeviceOptionsAtStart)
            {
                return DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings;
            }
            return DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings;
        }

        /// <summary>
        /// Cancellation is checked after each setup step; an early return never queues the worker,
        /// so onComplete is not called on that path.
        /// </summary>
        public virtual void Initialize(Action onComplete, Action<string> updateSplashScreen, Action<bool> updateStartupAction)
        {
            App runningApp = Application.Current as App;
            _devicesCollection.Initialize();
            if (runningApp != null && runningApp.IsLoadCancelRequested())
            {
                return;
            }
            StartupDeviceScanManager();
            if (runningApp != null && runningApp.IsLoadCancelRequested())
            {
                return;
            }
            // The arguments carry all known devices, the load-all and group-all flags, and the UI
            // callbacks the worker invokes.
            var initializeDevicesStartupArgs = new InitializeDevicesStartupArgs(_devicesCollection.AllDevices, _appConfig.LoadAllDevicesOnStart, _appConfig.GroupAllDevicesOnStart, onComplete, updateSplashScreen, updateStartupAction);
            _backgroundProcessing.RunBackgroundFunction(InitializeDevicesWorker, null, initializeDevicesStartupArgs);
        }

        #endregion Shutdown Methods


        protected abstract void DisplayNewDeviceViewsEx(List<GenericDeviceHolder.GenericDevice> devices, bool displayFull, bool group, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode, bool deferDisplay);
        
        protected abstract void OnDeviceErrorUpdate(object sender, ErrorUpdateBaseEventArgs errorUpdateEventArgs);
        protected abstract void OnDeviceStopActivated(object sender, EventArgs eventArgs);

        protected abstract bool RemoveDeviceViewEx(IDeviceDisplayElement deviceHolderViewModel, bool closing);
        protected abstract List<IDeviceDisplayElement> UngroupDeviceViewEx(IDeviceDisplayElement view, List<DeviceReference> deviceViews);

        #region Device Control Methods
        /// <summary>
        /// Wraps the single holder in a list so the parallel close path is shared; the post-work
        /// delegate runs once the background close ends.
        /// </summary>
        protected void CloseDevice(IDeviceDisplayElement deviceHolder, BackgroundProcessing.PostWorkEventDelegate postCloseActionction)
        {
            _backgroundProcessing.RunBackgroundFunction((s, e) =>
            {
                CloseDeviceEx(new List<IDeviceDisplayElement>() { deviceHolder });
            }, postCloseActionction);
        }


        protected void LoadDevices(List<DeviceReference> devicesToLoad, int loadDelay, BackgroundProcessing.PostWorkEventDelegate postWorkEventDelegate)
        {
            // A null or empty list returns at once, so the post-work delegate never runs in that
            // case.
            if (devicesToLoad == null || devicesToLoad.Count == 0)
            {
                return;
            }
            _backgroundProcessing.RunBackgroundFunction((s, e) =>
            {
                try
                {
                    // wait to allow initial UI to load
                    Thread.Sleep(loadDelay);
                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(13), "Opening Device Collection");
                    var channelDevices = new List<DeviceChannels>();

                    var multiChannelDevices = from item in devicesToLoad
                                              where item.MultiChannel == true
                                              select item;

                    var singleChannelDevices = from item in devicesToLoad
                                               where item.MultiChannel == false
                                               select item;

                    // Each single-channel reference becomes its own DeviceChannels with no channel
                    // list.
                    channelDevices.AddRange(singleChannelDevices.Select(item => new DeviceChannels(item.DeviceType, item.SerialNo)).ToList());
                    // Multi-channel references are grouped by serial and type with their channels
                    // collected; for example, references for channels 1, 2 and 3 of one serial
                    // become one DeviceChannels holding [1, 2, 3].
                    channelDevices.AddRange(multiChannelDevices.GroupBy(item => new { item.SerialNo, item.DeviceType}, item => item.Channel).Select(item => new DeviceChannels(item.Key.DeviceType, item.Key.SerialNo, item.ToList())).ToList());


                    ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism };
                    Parallel.ForEach(channelDevices, parallelOptions, (DeviceChannels deviceBySerialNo) =>
                    {
                        try
                        {
                            EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(14), "Create Device: " + deviceBySerialNo.SerialNo);
                            // If the device model already holds the serial while the collection's
                            // DoesNotExist check is true, the model's device is closed before
                            // ConnectDevice runs.
                            if (DeviceModel.Instance.DeviceExists(deviceBySerialNo.SerialNo) && _devicesCollection.DoesNotExist(deviceBySerialNo.SerialNo))
                            {
                                DeviceModel.Instance.CloseDevice(deviceBySerialNo.SerialNo);
                            }
                            if (ConnectDevice(deviceBySerialNo.SerialNo))
                            {
                                var loadedDevices = DisplayNewDeviceViews(deviceBySerialNo);
                                // This runs on parallel worker threads, so SequenceCollection and
                                // DeviceLoaded subscribers are called concurrently for different
                                // controllers.
                                SequenceCollection.AddAvailableDevices(loadedDevices);
                                foreach (var loadedDevice in loadedDevices)
                                {
                                    DeviceLoaded?.Invoke(loadedDevice);
                                }
                            }
                        }
                        catch (InvalidStageException ise)
                        {
                            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "No stage detected for controller", ise.DeviceID);
                        }
                        catch (DeviceSettingsException dse)
                        {
                            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "No settings found for this device", dse.DeviceID);
                        }
                        catch (Exception ex)
                        {
                            // Exceptions other than the two above leave Parallel.ForEach wrapped
                            // in an AggregateException, which the outer catch logs; the two known
                            // cases are only logged, and the other devices keep loading.
                            throw ex;
                        }
                    });

                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(15), "Opened  Device Collection");
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "Error during InitializeDevices", ex);
                }
            }, postWorkEventDelegate);
        }

        /// <summary>
        /// Sorting views happens on the caller's thread and only the closing goes to the
        /// background. Single-device views that use any listed device are closed, and a group view
        /// is closed whole when every device in it is listed. Otherwise the group view is
        /// ungrouped, and the views that UngroupDeviceViewEx returns are closed.
        /// </summary>
        protected void UnloadDevices(List<DeviceReference> devicesToUnload, BackgroundProcessing.PostWorkEventDelegate postCloseActionction)
        {
            List<IDeviceDisplayElement> toBeClosed = null;

            var deviceViewList = _deviceViewList.AsEnumerable().Where(i => i.Content.UsesAnyDevice(devicesToUnload)).ToList();
            toBeClosed = deviceViewList.Where(item => item.Content is SingleDeviceContentViewModel).ToList();
            var groupView = deviceViewList.Where(i => i.Content.UsesAnyDevice(devicesToUnload) && i.Content is MultiChannelContentViewModel).ToDictionary(item => item, item => item.Content.Devices.Where(item1 => devicesToUnload.Contains(item1.Device)).Select(item2 => item2.Device).ToList());
            // Example: a group view over channels 1–3 with all three listed has counts 3 == 3 and
            // closes; with only 1 and 2 listed the counts are 3 != 2, so it goes to ungroupview.
            var closeView = groupView.Where(item => item.Key.Content.Devices.Count == item.Value.Count).Select(item => item.Key).ToList();
            toBeClosed.AddRange(closeView);

            var ungroupview = groupView.Where(item => item.Key.Content.Devices.Count != item.Value.Count).ToDictionary(item => item.Key, item => item.Value);

            foreach (var item in closeView)
            {
                groupView.Remove(item);
            }
            foreach(var item in ungroupview)
            {
                toBeClosed.AddRange(UngroupDeviceViewEx(item.Key, item.Value));
            }
            // When nothing is to be closed, no background work is queued and postCloseActionction
            // is not invoked.
            if (toBeClosed.Count > 0)
            {
                _backgroundProcessing.RunBackgroundFunction((s, e) =>
                {
                    CloseDeviceEx(toBeClosed);
                }, postCloseActionction);
            }
        }

        private delegate void DeviceLoadedEventHandler(DeviceReference deviceReference);
        private event DeviceLoadedEventHandler DeviceLoaded;

        /// <summary>
        /// Links the new scan manager to both events, so every device loaded or unloaded afterwards
        /// is added to or removed from it.
        /// </summary>
        private void StartupDeviceScanManager()
        {
            _deviceScanManager = new DeviceScanManager();

            if (_deviceScanManager != null)
            {
                DeviceLoaded += _deviceScanManager.AddDevice;
                DeviceUnloaded += _deviceScanManager.RemoveDevice;
            }

        }

        /// <summary>
        /// Handlers are removed before Dispose so no event reaches a disposed manager; nulling the
        /// field lets StartupDeviceScanManager run again.
        /// </summary>
        private void ShutdownDeviceScanManager()
        {
            if (_deviceScanManager != null)
            {
                DeviceLoaded -= _deviceScanManager.AddDevice;
                DeviceUnloaded -= _deviceScanManager.RemoveDevice;
                _deviceScanManager?.Dispose();
                _deviceScanManager = null;
            }
        }

        private delegate void DeviceUnloadedEventHandler(DeviceReference deviceReference);
        private event DeviceUnloadedEventHandler DeviceUnloaded;

        /// <summary>
        /// Closes holders in parallel and logs any failure instead of throwing. View models are
        /// read before the view is removed. Devices are released only when RemoveDeviceViewEx
        /// returns true, but every view model is uninitialized and unhooked from the error and stop
        /// handlers.
        /// </summary>
        void CloseDeviceEx(IEnumerable<IDeviceDisplayElement> deviceHolders)
        {
            try
            {
                ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism };
                Parallel.ForEach(deviceHolders, parallelOptions, (deviceHolder) =>
                {
                    var devicesToRemove = new List<DeviceReference>();
                    var removeDevice = deviceHolder;
                    var viewModels = removeDevice.Content.GetViewModels();
                    if (RemoveDeviceViewEx(removeDevice, true))
                    {
                        devicesToRemove.AddRange(viewModels.Select(item => item.DeviceReference.Device));
                    }

                    foreach (var deviceViewModel in viewModels)
                    {
                        deviceViewModel.Uninitialize();
                        deviceViewModel.DeviceErrorUpdate -= OnDeviceErrorUpdate;
                        deviceViewModel.DeviceStopActivated -= OnDeviceStopActivated;
                    }

                    foreach (var device in devicesToRemove)
                    {
                        // The collection close runs only when DoesNotExist reports true; logging,
                        // sequence removal and DeviceUnloaded happen for each removed device
                        // either way.
                        if (_devicesCollection.DoesNotExist(device.SerialNo))
                        {
                            _devicesCollection.CloseDevice(device.SerialNo);
                        }
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(10), "Closed " + device.Fullname);

                        SequenceCollection.RemoveAvailableDevice(device);
                        DeviceUnloaded?.Invoke(device);
                    }
                });
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(12), "Error during CloseDevice", ex);
            }
        }
        /// <summary>
        /// Returns true without reconnecting when the model already holds the serial.
        /// </summary>
        bool ConnectDevice(string serialNo)
        {
            if (DeviceModel.Instance.DeviceExists(serialNo))
            {
                return true;
            }
            return DeviceModel.Instance.ConnectDevice(serialNo);
        }

        /// <summary>
        /// Second-phase startup step, run in parallel for each connected serial; it uses the
        /// startup load-all flag and defers display.
        /// </summary>
        void CreateDeviceView(string device)
        {
            if (_initializeDevicesStartupArgs == null)
            {
                return;
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(14), "Create View: " + device);

            var deviceViews = DisplayNewDeviceViews(device, _initializeDevicesStartupArgs._loadAll, GetSettingsStartupMode());
            if (deviceViews != null)
            {
                SequenceCollection.AddAvailableDevices(deviceViews);

                foreach (var deviceView in deviceViews)
                {
                    DeviceLoaded?.Invoke(deviceView);
                }
            }
        }

        /// <summary>
        /// Used by LoadDevices. It takes only the requested channels that are available and ignores
        /// each channel's Load flag.
        /// </summary>
        List<DeviceReference> DisplayNewDeviceViews(DeviceChannels deviceChannels)
        {
            var deviceHolder = DeviceModel.Instance[deviceChannels.SerialNo];
            // Whether the device counts as multi-channel depends on the controller's channel
            // count, not on how many channels were requested.
            bool multiChannel = deviceHolder.Channels.Count > 1;

            Dictionary<GenericDeviceHolder.GenericDevice, XMLDevice> _selectedDevices = deviceChannels.Channels.Select(item => deviceHolder[item]).Where(item => item != null && item.IsDeviceAvailable).ToDictionary(item => item, item => _appConfig.DeviceSettings(item.ID));
            return DisplayNewDeviceViews(_selectedDevices, deviceChannels.SerialNo, multiChannel, GetSettingsStartupMode(), false);
        }

        /// <summary>
        /// Startup path that takes every available channel, keeping those whose settings say Load,
        /// or all of them when loadAll is set.
        /// </summary>
        List<DeviceReference> DisplayNewDeviceViews(string serialNumber, bool loadAll, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var deviceHolder = DeviceModel.Instance[serialNumber];
            bool multiChannel = deviceHolder.Channels.Count > 1;

            Dictionary<GenericDeviceHolder.GenericDevice, XMLDevice> _selectedDevices = deviceHolder.Channels.Select(item => deviceHolder[item]).
                Where(item => item != null && item.IsDeviceAvailable).
                Select(item => new { Key = item, Value = _appConfig.DeviceSettings(item.ID) }).
                Where(item => item.Value.Load || loadAll).
                ToDictionary(item => item.Key, item => item.Value);
            return DisplayNewDeviceViews(_selectedDevices, serialNumber, multiChannel, startupSettingsMode, true);
        }


        /// <summary>
        /// Picks the layout. A multi-channel device with any FirstLoad flag gets one grouped view,
        /// then the flags are cleared and the configuration saved. A multi-channel device with any
        /// GroupChannels flag also gets one grouped view. Otherwise each channel gets its own view,
        /// for example two ungrouped channels give two calls with group false. An empty selection
        /// logs the device as unavailable and returns an empty list.
        /// </summary>
        List<DeviceReference> DisplayNewDeviceViews(Dictionary<GenericDeviceHolder.GenericDevice, XMLDevice> selectedDevices, string serialNo, bool multiChannel, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode, bool deferDisplay)
        {
            var loadedDeviceIds = new List<DeviceReference>();
            if (selectedDevices.Any())
            {
                bool loadGroupView = selectedDevices.Any(item => item.Value.GroupChannels);
                bool hasFirstLoadFlag = selectedDevices.Any(item => item.Value.FirstLoad);

                if (multiChannel && hasFirstLoadFlag)
                {
                    bool displayFull = selectedDevices.Any(item => item.Value.DisplayFull);
                    loadedDeviceIds.AddRange(selectedDevices.Keys.Select(item => item.ID));
                    DisplayNewDeviceViewsEx(selectedDevices.Keys.ToList(), displayFull, true, startupSettingsMode, deferDisplay);
                    // The lambda assigns false and returns false, so Any visits every entry and
                    // clears FirstLoad on all of them; the grouped first-load layout therefore
                    // applies only once.
                    selectedDevices.Any(item => item.Value.FirstLoad = false);
                    _appConfig.Save();
                    
                }
                else
                    if (multiChannel && loadGroupView)
                {
                    bool displayFull = selectedDevices.Any(item => item.Value.DisplayFull);
                    loadedDeviceIds.AddRange(selectedDevices.Keys.Select(item => item.ID));
                    DisplayNewDeviceViewsEx(selectedDevices.Keys.ToList(), displayFull, true, startupSettingsMode, deferDisplay);
                }
                else
                {
                    foreach (KeyValuePair<GenericDeviceHolder.GenericDevice, XMLDevice> pair in selectedDevices)
                    {
                        loadedDeviceIds.Add(pair.Key.ID);
                        DisplayNewDeviceViewsEx(new List<GenericDeviceHolder.GenericDevice>() { pair.Key }, pair.Value.DisplayFull, false, startupSettingsMode, deferDisplay);
                    }
                }
            }
            else
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(100), "Device Unavailable", String.Format("The device {0} is unavailable, Please check the device connection", serialNo));
            }
            return loadedDeviceIds;
        }

        /// <summary>
        /// First-phase startup step, run in parallel for each serial to load. Channel 1's settings
        /// record the outcome: a LoadError from an earlier run is turned back into Load, and a
        /// failed connect sets LoadError again, so the device is retried on the next start.
        /// </summary>
        void InitializeDevice(string device)
        {
            if (_initializeDevicesStartupArgs == null || _initializeDevicesStartupArgs._loadDevices == null)
            {
                return;
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(14), "Create Device: " + device);
            XMLDevice settings = _appConfig.DeviceSettings(device, 1);
            if (settings.LoadError)
            {
                settings.Load = true;
                settings.LoadError = false;
            }

            if (ConnectDevice(device))
            {
                // The dictionary is locked because parallel InitializeDevice calls write to it.
                lock (_initializeDevicesStartupArgs._loadDevices)
                {
                    _initializeDevicesStartupArgs._loadDevices[device] = true;
                }

                _initializeDevicesStartupArgs._devicesLoaded++;
                _initializeDevicesStartupArgs._updateSplashScreen?.Invoke("Connecting to Devices (" + _initializeDevicesStartupArgs._devicesLoaded + "/" + _initializeDevicesStartupArgs._devicesCount + ")...");
            }
            else
            {
                settings.LoadError = true;
            }
        }

        /// <summary>
        /// Runs startup in two parallel phases, connecting first and creating views second, so
        /// every connection attempt ends before any view is built.
        /// </summary>
        void InitializeDevicesWorker(object sender, DoWorkEventArgs e)
        {
            _initializeDevicesStartupArgs = e.Argument as InitializeDevicesStartupArgs;
            try
            {
                _initializeDevicesStartupArgs._updateSplashScreen?.Invoke("Connecting to Devices...");
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(13), "Opening Device Collection");
                // A device is chosen when any of its channel settings has Load or LoadError set,
                // or when loadAll is on; its flag stays false until InitializeDevice connects it.
                _initializeDevicesStartupArgs._loadDevices = _initializeDevicesStartupArgs.Devices.AsEnumerable().Where(device => _appConfig.DeviceSettingsList(device).AsEnumerable().Any(item => (_initializeDevicesStartupArgs._loadAll || item.Load || item.LoadError))).ToDictionary(item => item, iten => false);
                List<string> loadDevices = _initializeDevicesStartupArgs._loadDevices.Select(item => item.Key).ToList();
                _initializeDevicesStartupArgs._devicesCount = loadDevices.Count;
                ParallelOptions parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism };
                Parallel.ForEach(loadDevices, parallelOptions, InitializeDevice);
                _initializeDevicesStartupArgs._updateSplashScreen?.Invoke("Implementing Device Settings...");
                _initializeDevicesStartupArgs._updateStartupOptions?.Invoke(false);
                // The list is reused to hold only the serials whose connect succeeded.
                loadDevices.Clear();
                foreach (KeyValuePair<string, bool> pair in _initializeDevicesStartupArgs._loadDevices)
                {
                    if (pair.Value)
                    {
                        loadDevices.Add(pair.Key);
                    }
                }
                Parallel.ForEach(loadDevices, parallelOptions, CreateDeviceView);
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(15), "Opened  Device Collection");
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "Error during InitializeDevices", ex);
            }
            finally
            {
                // The finally block always calls onComplete, even after a logged exception; the
                // arguments are cleared afterwards, so any later InitializeDevice or
                // CreateDeviceView call returns early.
                _initializeDevicesStartupArgs._onComplete();
                _initializeDevicesStartupArgs = null;
            }
        }
        #endregion Device Command Methods
    }
}
