/*
 * Keeps one shared registry of the device libraries found beside the application and of the
 * devices that are currently open, keyed by serial number. The single instance is created on first
 * use of Instance, and that first use registers every listed library in parallel; the finalizer
 * unregisters them. ConnectDevice builds or reuses a core device and stores its holder, and
 * CloseDevice shuts it down and removes it. The query methods and the indexers all read that same
 * dictionary under its lock, and the channel indexer resolves a DeviceReference down to one
 * channel of a held device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model {
    public class DeviceModel {
        private readonly List<Int32> _permittedDevices = new List<Int32>();

        /// <summary>
        /// Open device holders keyed by serial number; every read and write of it below takes a
        /// lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<String, GenericDeviceHolder> _devices = new Dictionary<String, GenericDeviceHolder>();

        /// <summary>
        /// Maps each library file name, looked for in the application folder, to the name passed
        /// with it to DeviceManager on register and unregister; a file that is not present is
        /// skipped without a warning.
        /// </summary>
        private readonly Dictionary<String, String> _permittedLibraries = new Dictionary<String, String> {
            {"Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.DLL", "BenchtopBrushlessMotorUI"},
            {"Thorlabs.MotionControl.Benchtop.DCServoUI.DLL", "BenchtopDCServoUI"},
            {"Thorlabs.MotionControl.Benchtop.PiezoUI.DLL", "BenchtopPiezoUI"},
            {"Thorlabs.MotionControl.Benchtop.PrecisionPiezoUI.DLL", "BenchtopPrecisionPiezoUI"},
            {"Thorlabs.MotionControl.Benchtop.NanoTrakUI.DLL", "BenchtopNanoTrakUI"},
            {"Thorlabs.MotionControl.Benchtop.StepperMotorUI.DLL", "BenchtopStepperMotorUI"},
            {"Thorlabs.MotionControl.Benchtop.VoiceCoilUI.DLL", "BenchtopVoiceCoilUI"},
            {"Thorlabs.MotionControl.FilterFlipperUI.DLL", "FilterFlipperUI"},
            {"Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.DLL", "IntegratedPrecisionPiezoUI"},
            {"Thorlabs.MotionControl.IntegratedStepperMotorsUI.DLL", "IntegratedStepperMotorsUI"},
            {"Thorlabs.MotionControl.KCube.BrushlessMotorUI.DLL", "KCubeBrushlessMotorUI"},
            {"Thorlabs.MotionControl.KCube.DCServoUI.DLL", "KCubeDCServoUI"},
            {"Thorlabs.MotionControl.KCube.InertialMotorUI.DLL", "KCubeInertialMotorUI"},
            {"Thorlabs.MotionControl.KCube.LaserDiodeUI.DLL", "KCubeLaserDiodeUI"},
            {"Thorlabs.MotionControl.KCube.LaserSourceUI.DLL", "KCubeLaserSourceUI"},
            {"Thorlabs.MotionControl.KCube.LiquidCrystalUI.DLL", "KCubeLiquidCrystalUI"},
            {"Thorlabs.MotionControl.KCube.NanoTrakUI.DLL", "KCubeNanoTrakUI"},
            {"Thorlabs.MotionControl.KCube.PiezoUI.DLL", "KCubePiezoUI"},
            {"Thorlabs.MotionControl.KCube.PositionAlignerUI.DLL", "KCubePositionAlignerUI"},
            {"Thorlabs.MotionControl.KCube.SolenoidUI.DLL", "KCubeSolenoidUI"},
            {"Thorlabs.MotionControl.KCube.StepperMotorUI.DLL", "KCubeStepperUI"},
            {"Thorlabs.MotionControl.KCube.StrainGaugeUI.DLL", "KCubeStrainGaugeUI"},
            {"Thorlabs.MotionControl.VerticalStageUI.DLL", "VerticalStageUI"},
            {"Thorlabs.MotionControl.PositionReadoutEncoderUI.DLL", "PositionReadoutEncoderUI"},
            {"Thorlabs.MotionControl.ModularRackUI.DLL", "ModularRackUI"},
            {"Thorlabs.MotionControl.PolarizerUI.DLL", "PolarizerUI"},
            {"Thorlabs.MotionControl.TCube.BrushlessMotorUI.DLL", "TCubeBrushlessMotorUI"},
            {"Thorlabs.MotionControl.TCube.DCServoUI.DLL", "TCubeDCServoUI"},
            {"Thorlabs.MotionControl.TCube.InertialMotorUI.DLL", "TCubeInertialMotorUI"},
            {"Thorlabs.MotionControl.TCube.LaserDiodeUI.DLL", "TCubeLaserDiodeUI"},
            {"Thorlabs.MotionControl.TCube.LaserSourceUI.DLL", "TCubeLaserSourceUI"},
            {"Thorlabs.MotionControl.TCube.NanoTrakUI.DLL", "TCubeNanoTrakUI"},
            {"Thorlabs.MotionControl.TCube.PiezoUI.DLL", "TCubePiezoUI"},
            {"Thorlabs.MotionControl.TCube.QuadUI.DLL", "TCubeQuadUI"},
            {"Thorlabs.MotionControl.TCube.SolenoidUI.DLL", "TCubeSolenoidUI"},
            {"Thorlabs.MotionControl.TCube.StepperMotorUI.DLL", "TCubeStepperUI"},
            {"Thorlabs.MotionControl.TCube.StrainGaugeUI.DLL", "TCubeStrainGaugeUI"},
            {"Thorlabs.MotionControl.TCube.TECUI.DLL", "TCubeTECUI"},
            {"Thorlabs.MotionControl.TDIEngineUI.DLL", "TDIEngineUI"},
         };

        /// <summary>
        /// Private, so instances come only from Instance, and building the model already registers
        /// the libraries.
        /// </summary>
        private DeviceModel() {
            RegisterDevices();
        }

        /// <summary>
        /// Runs on the finalizer thread, so unregistering happens at an unpredictable time after
        /// the last reference is dropped.
        /// </summary>
        ~DeviceModel() {
            UnregisterDevices();
        }

        private static DeviceModel _instance;
        private static Object _instanceLock = new Object();
        private const int MaxDegreeDegreeOfParallelism = -1; //-1 uses all available logical processors, or MaxDegreeDegreeOfParallelism can be explicitly set

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both saw null from each building and
        /// registering a model.
        /// </summary>
        public static DeviceModel Instance {
            get {
                if (_instance == null) {
                    lock (_instanceLock) {
                        if (_instance == null)
                            _instance = new DeviceModel();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Clears the permitted list under its lock, then registers all libraries concurrently;
        /// Parallel.ForEach returns only after every library has been tried, so the list is settled
        /// when this method returns.
        /// </summary>
        public void RegisterDevices() {
            lock (_permittedDevices) {
                _permittedDevices.Clear();
            }
            var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism};
            Parallel.ForEach(_permittedLibraries, parallelOptions, RegisterPermittedLibrary);
        }

        /// <summary>
        /// Runs once per library, on any pool thread; a failure is logged as a warning under the
        /// library's display name and does not stop the other libraries.
        /// </summary>
        void RegisterPermittedLibrary(KeyValuePair<String, String> permittedLibrary) {
            var appPath = App.ApplicationPath;
            try {
                if (File.Exists(Path.Combine(appPath, permittedLibrary.Key))) {
                    DeviceManager.RegisterLibrary(_permittedDevices, Path.Combine(appPath, permittedLibrary.Key), permittedLibrary.Value);
                }
            }
            catch (Exception) {
                var eventLogger = EventLogManager.DefaultLogger;
                eventLogger.RecordWarning(Logging.EventGroupId(EventGroup.Devices), "Failed to load device library", permittedLibrary.Value, null);
            }
        }

        /// <summary>
        /// Walks the same library table one by one, so a library that was present at registration
        /// but is now missing is skipped.
        /// </summary>
        public void UnregisterDevices() {
            var appPath = App.ApplicationPath;
            foreach (var permittedLibrary in _permittedLibraries) {
                try {
                    if (File.Exists(Path.Combine(appPath, permittedLibrary.Key))) {
                        DeviceManager.UnregisterLibrary(_permittedDevices, Path.Combine(appPath, permittedLibrary.Key), permittedLibrary.Value);
                    }
                }
                catch (Exception) {
                    var eventLogger = EventLogManager.DefaultLogger;
                    eventLogger.RecordWarning(Logging.EventGroupId(EventGroup.Devices), "Failed to unload device library", permittedLibrary.Value, null);
                }
            }
        }

        /// <summary>
        /// A failure while rebuilding the device list is ignored, and the result is read from
        /// whatever list the manager then holds, with the permitted device list passed along.
        /// </summary>
        public List<String> GetDeviceList() {
            try {
                Thorlabs.MotionControl.DeviceManagerCLI.DeviceManagerCLI.BuildDeviceList();
            }
            catch (Exception) {
            }
            return Thorlabs.MotionControl.DeviceManagerCLI.DeviceManagerCLI.GetDeviceList(_permittedDevices);
        }

        /// <summary>
        /// Returns a copy of the serial numbers made under the lock, so callers may iterate it
        /// while devices open or close.
        /// </summary>
        public List<String> GetConnectedDevicesList() {
            lock (_devices) {
                return _devices.Keys.AsEnumerable().ToList();
            }
        }

        /// <summary>
        /// False for a null or empty serial, and false for any serial that already has a holder,
        /// even one whose connection attempt failed.
        /// </summary>
        public Boolean CanConnectDevice(String serialNo) {
            if (String.IsNullOrEmpty(serialNo)) return false;
            lock (_devices) {
                Boolean contains = _devices.ContainsKey(serialNo);
                return !contains;
            }
        }

        public Boolean DeviceExists(String serialNo) {
            if (String.IsNullOrEmpty(serialNo)) return false;
            lock (_devices) {
                return _devices.ContainsKey(serialNo);
            }
        }

        /// <summary>
        /// Returns true only while the device is not busy, and false when it is unknown or has no core
        /// device.
        /// </summary>
        public Boolean CanCloseDevice(String serialNo) {
            GenericDeviceHolder deviceHolder = null;
            lock (_devices) {
                // Only the lookup is locked; the busy check below reads the device outside the
                // lock.
                _devices.TryGetValue(serialNo, out deviceHolder);                
            }
            if (deviceHolder == null || deviceHolder.CoreDevice == null) return false;
            return !deviceHolder.CoreDevice.IsDeviceBusy;
        }

        /// <summary>
        /// On a reconnect the held core device is reused; otherwise the factory creates one, and a
        /// null from it is logged as an unknown type. The result is IsConnected after Connect. A
        /// DeviceException gives false; any other exception reaches the caller.
        /// </summary>
        public Boolean ConnectDevice(String serialNo) {
            if (String.IsNullOrEmpty(serialNo)) {
                return false;
            }
            GenericDeviceHolder deviceHolder = null;
            lock (_devices) {
                _devices.TryGetValue(serialNo, out deviceHolder);                               
            }
           
            // A new holder is built once the device is connected: a multi-channel controller holds
            // its channels only then.
            IGenericCoreDeviceCLI coreDevice = deviceHolder != null ? deviceHolder.CoreDevice : DeviceFactory.CreateDevice(serialNo);

            if (coreDevice == null) {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(Thorlabs.MotionControl.Tools.Common.EventGroup.Devices), "Unknown Device Type", serialNo);
                return false;
            }
            try {
                coreDevice.Connect(serialNo);
                if (deviceHolder == null)
                    deviceHolder = new GenericDeviceHolder(coreDevice);
                Boolean isConnected = (coreDevice.IsConnected);
                lock (_devices) {
                    // The holder is stored even when IsConnected is false, so a failed connect
                    // still blocks CanConnectDevice for that serial until CloseDevice removes it.
                    _devices[serialNo] = deviceHolder;
                }
                return isConnected;
            }
            catch (DeviceException) {
                return false;
            }
        }        

        /// <summary>
        /// Does nothing for an unknown serial; otherwise it shuts the device down, logs a
        /// DeviceException, and removes the entry whether or not shutdown succeeded.
        /// </summary>
        public void CloseDevice(String serialNo) {
            GenericDeviceHolder deviceHolder = null;
            lock (_devices) {
                _devices.TryGetValue(serialNo, out deviceHolder);
            }
            if (deviceHolder == null || deviceHolder.CoreDevice == null) return;
            try {
                _devices[serialNo].CoreDevice.ShutDown();
            }
            catch (DeviceException e) {
                EventLogManager.DefaultLogger.RecordError(serialNo, "Disconnect error", e.Message);
            }
            lock (_devices) {
                _devices.Remove(serialNo);
            }
        }

        /// <summary>
        /// Returns null for an unknown serial rather than throwing.
        /// </summary>
        public GenericDeviceHolder this[String serialNo] {
            get {
                GenericDeviceHolder tmpVal = null;
                lock (_devices) {
                    _devices.TryGetValue(serialNo, out tmpVal);
                }
                return tmpVal;
            }
        }

        /// <summary>
        /// Resolves a reference in two steps: the holder by serial number, then the channel device
        /// inside it by the reference's channel; null if the reference or the holder is missing.
        /// </summary>
        public GenericDeviceHolder.GenericDevice this[DeviceManagerCLI.DeviceReference dv] {
            get {
                if (dv == null) return null;
                GenericDeviceHolder tmpVal = null;
                lock (_devices) {
                    _devices.TryGetValue(dv.SerialNo, out tmpVal);
                }
                if (tmpVal == null) return null;
                return tmpVal[dv.Channel];
            }
        }
    }
}
