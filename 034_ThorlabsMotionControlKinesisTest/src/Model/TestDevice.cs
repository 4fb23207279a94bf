using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model
{
    /// <summary>
    /// Process-wide singleton that loads the device UI libraries found next to the application,
    /// lists the devices they allow and keeps open connections keyed by serial number. Creating the
    /// instance registers the libraries and then starts the simulations. The finalizer unregisters
    /// the libraries again, but only when no device is still open. The connection, query and close
    /// methods take the same lock around the device dictionary. ConnectDevice adds a holder, and
    /// CloseDevice disconnects, disposes and removes it.
    /// </summary>
    public class TestDevice
    {
        /// <summary>
        /// A value of -1 tells ParallelOptions to place no limit on concurrent library loads.
        /// </summary>
        private const int MaxDegreeDegreeOfParallelism = -1;

        private static TestDevice _instance;

        private static Object _instanceLock = new Object();

        private readonly object _lockObject = new object();

        /// <summary>
        /// Passed to every RegisterLibrary and UnregisterLibrary call, and later to GetDeviceList
        /// as the filter for discovered devices.
        /// </summary>
        private readonly List<int> _permittedDevices = new List<int>();

        /// <summary>
        /// Open devices keyed by serial number. The query and connection methods read and change
        /// this dictionary only inside _lockObject.
        /// </summary>
        private readonly Dictionary<string, GenericDeviceHolder> _devices = new Dictionary<string, GenericDeviceHolder>();




        /// <summary>
        /// Maps each library file name, looked up in the application folder, to the name passed
        /// alongside it to RegisterLibrary and UnregisterLibrary.
        /// </summary>
        private readonly Dictionary<string, string> _permittedLibraries = new Dictionary<string, string>
        {
            {"Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.DLL", "BenchtopBrushlessMotorUI"},
            {"Thorlabs.MotionControl.Benchtop.DCServoUI.DLL", "BenchtopDCServoUI"},
            {"Thorlabs.MotionControl.Benchtop.PiezoUI.DLL", "BenchtopPiezoUI"},
            {"Thorlabs.MotionControl.Benchtop.PrecisionPiezoUI.DLL", "BenchtopPrecisionPiezoUI"},
            {"Thorlabs.MotionControl.Benchtop.NanoTrakUI.DLL", "BenchtopNanoTrakUI"},
            {"Thorlabs.MotionControl.Benchtop.StepperMotorUI.DLL", "BenchtopStepperMotorUI"},
            {"Thorlabs.MotionControl.Benchtop.VoiceCoilUI.DLL", "BenchtopVoiceCoilUI"},
            {"Thorlabs.MotionControl.FilterFlipperUI.DLL", "FilterFlipperUI"},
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
            {"Thorlabs.MotionControl.ModularRackUI.DLL", "ModularRackUI"},
            {"Thorlabs.MotionControl.PolarizerUI.DLL", "PolarizerUI"},
            {"Thorlabs.MotionControl.PositionReadoutEncoderUI.DLL", "PositionReadoutEncoderUI"},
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
            {"Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.DLL", "IntegratedPrecisionPiezoUI"},
        };



        private TestDevice()
        {
            RegisterDevices();

            SimulationManager.Instance.InitializeSimulations();
        }

        ~TestDevice ()
        {
            // Runs on the finalizer thread. UnregisterDevices returns early while any device is in
            // the dictionary, so libraries are released only when every device has been closed.
            UnregisterDevices();
        }

        public static TestDevice Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock after creation,
                // and the inner test stops two threads that both saw null from constructing two
                // instances.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TestDevice();
                        }
                    }
                }
                return _instance;
            }
        }

        public void RegisterDevices ()
        {
            // A second call while devices are open leaves registration untouched. With none open,
            // it clears and reloads every library.
            if(_devices.Count > 0)
            {
                return;
            }

            string appPath = App.ApplicationPath;

            _permittedDevices.Clear();
            ParallelOptions parallelOptions = new ParallelOptions
            {
                MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism,
            };

            Parallel.ForEach(_permittedLibraries, parallelOptions, permittedLibrary =>
           {
               try
               {
                   // Only files present in the application folder are registered; missing ones are
                   // skipped without a warning.
                   if (File.Exists(Path.Combine(appPath, permittedLibrary.Key)))
                   {
                       DeviceManager.RegisterLibrary(_permittedDevices, Path.Combine(appPath, permittedLibrary.Key), permittedLibrary.Value);
                   }
               }
               catch (Exception)
               {
                   // A failure in one library is logged with its name and does not stop the other
                   // parallel loads.
                   EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(120), @"Failed to load device library", permittedLibrary.Value);
               }
           });
        }

        public void UnregisterDevices()
        {
            // Leaves the libraries registered while any device is still open.
            if (_devices.Count > 0)
            {
                return;
            }

            string appPath = App.ApplicationPath;

            foreach (var permittedLibrary in _permittedLibraries)
            {
               DeviceManager.UnregisterLibrary(_permittedDevices, Path.Combine(appPath, permittedLibrary.Key), permittedLibrary.Value);
            }
        }

        public List<string> GetDeviceList()
        {
            lock (_lockObject)
            {
                // Rebuilds the device list on each call, so the result reflects what is present
                // now, filtered by _permittedDevices.
                DeviceManagerCLI.DeviceManagerCLI.BuildDeviceList();
                return DeviceManagerCLI.DeviceManagerCLI.GetDeviceList(_permittedDevices);
            }
        }

        public List<string> GetConnectedDevicesList()
        {
            lock (_lockObject)
            {
                // Returns a copy of the keys, so callers can iterate it while devices are being
                // connected or closed.
                return _devices.Keys.AsEnumerable().ToList();
            }
        }

        public bool CanConnectDevice(string serialNo)
        {
            lock (_lockObject)
            {
                // Null or empty serial numbers can never be connected, and an already open serial
                // cannot be connected a second time.
                return !String.IsNullOrEmpty(serialNo) && !_devices.ContainsKey(serialNo);
            }
        }

        public bool DeviceExists(string serialNo)
        {
            lock (_lockObject)
            {
                return !String.IsNullOrEmpty(serialNo) && _devices.ContainsKey(serialNo);
            }
        }

        public bool CanCloseDevice(string serialNo)
        {
            lock (_lockObject)
            {
                // DeviceExists re-enters _lockObject on the same thread, which C# locks allow. A
                // device that reports itself busy cannot be closed.
                return DeviceExists(serialNo) && !_devices[serialNo].CoreDevice.IsDeviceBusy;
            }
        }

        public GenericDeviceHolder ConnectDevice(string serialNo)
        {
            lock (_lockObject)
            {
                if (String.IsNullOrEmpty(serialNo))
                {
                    return null;
                }

                // An already open serial reuses its existing core device, so connecting twice
                // calls Connect again on the same object instead of creating a new one.
                IGenericCoreDeviceCLI device = _devices.ContainsKey(serialNo) ? _devices[serialNo].CoreDevice : DeviceFactory.CreateDevice(serialNo);

                if (device == null)
                {
                    // The factory returned no device for this serial, so the user is told and
                    // nothing is stored.
                    MessageBox.Show(@"Unknown Device Type");
                    return null;
                }

                try
                {
                    device.Connect(serialNo);

                    bool status = device.IsConnected;

                    // The holder is stored only after Connect returns without throwing, so a
                    // failed first connection leaves no entry in the dictionary.
                    if (!_devices.ContainsKey(serialNo))
                    {
                        _devices[serialNo] = new GenericDeviceHolder(device);
                    }
                    return _devices[serialNo];
                }
                catch (DeviceException)
                {
                }

                // A DeviceException from Connect is swallowed and reaches the caller only as a
                // null result.
                return null;
            }
        }

        public void CloseDevice(string serialNo)
        {
            lock (_lockObject)
            {
                try
                {
                    if (!String.IsNullOrEmpty(serialNo) && _devices.ContainsKey(serialNo))
                    {
                        IGenericCoreDeviceCLI device = _devices[serialNo].CoreDevice;

                        // The steps run in order: Disconnect, then Dispose, then removal. If
                        // either call throws, the entry stays in the dictionary and the error is
                        // logged.
                        device.Disconnect(true);

                        device.Dispose();

                        _devices.Remove(serialNo);
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(11), @"Closed " + serialNo);
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(12), @"Error during CloseDevice", e);
                }
            }
        }

        public GenericDeviceHolder this[string serialNo]
        {
            get
            {
                lock (_lockObject)
                {
                    // Returns null for an unknown serial instead of throwing.
                    return _devices.ContainsKey(serialNo) ? _devices[serialNo] : null;
                }
            }
        }

        public GenericDeviceHolder.GenericDevice this[DeviceReference dv]
        {
            get
            {
                lock (_lockObject)
                {
                    // Looks up the holder by serial and asks it for the requested channel. An
                    // unknown serial gives null.
                    return _devices.ContainsKey(dv.SerialNo) ? _devices[dv.SerialNo][dv.Channel] : null;
                }
            }
        }
    }
}
