using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    /// <summary>
    /// Static registry shared by the whole process. Each dictionary is guarded by locking the
    /// dictionary itself. For every key, the first registration wins and later ones are ignored.
    /// </summary>
    public static class DeviceManager
    {
        public enum DeviceCatagory
        {
            FilterWheel,
            DCServo,
            BrushlessMotor,
            StepperMotor,
            Piezo,
            StrainGauge,
            PiezoStrainGauge,
            LaserSource,
            LaserDiode,
            Quad,
            NanoTrak,
            FilterFlipper,
            Solenoid,
            TEC,
            InertiaMotor,
            Polarizer,
            LiquidCrystal,
            Benchtop
        }

        public static BitmapImage _defaultImage;
        private static readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();
        private static readonly Dictionary<int, IUIFactory> _registeredUIs = new Dictionary<int, IUIFactory>();
        private static readonly Dictionary<int, SelectTypeIDDelegate> _registeredTypeIdSelectors = new Dictionary<int, SelectTypeIDDelegate>();
        /// <summary>
        /// Maps a serial number to (TypeID, TypeSubID). A V1 of 0 or less means the serial has not
        /// been resolved yet.
        /// </summary>
        private static readonly Dictionary<string, Pair<int,int>> _knownTypeID = new Dictionary<string, Pair<int, int>>();
        private static readonly Dictionary<Pair<int,int>, BitmapImage> _registeredImages = new Dictionary<Pair<int,int>, BitmapImage>();
        /// <summary>
        /// A TypeID may sit in more than one category's list. Lookups use only the first category
        /// found.
        /// </summary>
        private static readonly Dictionary<DeviceCatagory, List<int>> _deviceCatagories = new Dictionary<DeviceCatagory, List<int>>();

        /// <summary>
        /// Registers a UI factory that will create user interfaces for devices with a specific TypeID.
        /// </summary>
        /// <param name="typeID">The TypeID the factory is required in order to construct user interfaces for.</param>
        /// <param name="uiFactory">The UI factory to use to create user interfaces.</param>
        /// <param name="deviceCatagory">Category the device being registered falls into</param>
        /// <returns>\c true if successful, \c false if not.</returns>
        public static bool RegisterUI(int typeID, IUIFactory uiFactory, DeviceCatagory deviceCatagory)
        {
            // A second factory for the same TypeID is ignored, but the method still reports true.
            lock (_registeredUIs)
            {
                if (!_registeredUIs.ContainsKey(typeID))
                {
                    _registeredUIs[typeID] = uiFactory;
                }
            }
            lock (_deviceCatagories)
            {
                if (!_deviceCatagories.ContainsKey(deviceCatagory))
                {
                    _deviceCatagories.Add(deviceCatagory, new List<int>());
                }
                if (!_deviceCatagories[deviceCatagory].Contains(typeID))
                {
                    _deviceCatagories[deviceCatagory].Add(typeID);
                }
            }
            // This method only ever returns true.
            return true;
        }

        /// <summary>
        /// Unregisters a UI factory that will create user interfaces for devices.
        /// </summary>
        /// <param name="typeID">The TypeID for unregistering the factory .</param>
        /// <returns>\c true if successful, \c false if not.</returns>
        public static bool UnregisterUI(int typeID)
        {
            lock (_registeredUIs)
            {
                if (_registeredUIs.ContainsKey(typeID))
                {
                    _registeredUIs.Remove(typeID);
                }
            }
            lock (_deviceCatagories)
            {
                // FindCatagory reads the dictionary without locking, so it must be called inside
                // this lock. Only the first category containing the TypeID is cleaned.
                var catagory = FindCatagory(typeID);
                if (catagory != null)
                {
                    _deviceCatagories[catagory.Value].Remove(typeID);
                }
            }

            return true;
        }

        /// <summary>
        /// The caller must hold the lock on _deviceCatagories. Returns null when no category lists
        /// the ID.
        /// </summary>
        private static DeviceCatagory? FindCatagory(int deviceID)
        {
            var catagory = _deviceCatagories.Where(item => item.Value.Contains(deviceID))
                .Select(item => item.Key).ToList();
            if (catagory.Count > 0)
            {
                return catagory.First();
            }
            return null;
        }

        public static List<int> FindCompatibleDeviceTypes(int typeID)
        {
            lock (_deviceCatagories)
            {
                var catagory = FindCatagory(typeID);
                if (catagory != null )
                {
                    // The stored list itself is returned, not a copy. Changes the caller makes
                    // alter the registry, and later registrations show through.
                    return _deviceCatagories[catagory.Value];
                }
            }
            // An unregistered TypeID is compatible with nothing, not even itself.
            return new List<int>();
        }

        public static bool AreDevicesCompatible(int typeID1, int typeID2)
        {
            lock (_deviceCatagories)
            {
                var catagory = FindCatagory(typeID1);
                if (catagory != null)
                {
                    // Compatibility is one-way: typeID2 must be in typeID1's category.
                    return _deviceCatagories[catagory.Value].Contains(typeID2);
                }
            }
            return false;
        }

        /// <summary>
        /// Registers an image for a device as an alternative to the default image file
        /// </summary>
        /// <param name="typeID">The typeId the image is registered for.</param>
        /// <param name="image">The image to use for the device.</param>
        public static bool RegisterImage(int typeID, BitmapImage image)
        {
            // Sub ID 0 matches devices that have no TypeID selector, because GetImage then looks
            // up (TypeID, 0).
            return RegisterImage(new Pair<int, int>(typeID, 0), image);
        }

        /// <summary>
        /// Registers an image for a device as an alternative to the default image file
        /// </summary>
        /// <param name="typeID">The TypeID and TypeSubID the image is registered for.</param>
        /// <param name="image">The image to use for the device.</param>
        public static bool RegisterImage(Pair<int, int> typeID, BitmapImage image)
        {
            lock (_registeredImages)
            {
                // An image already registered for this pair is kept, and the new one is not
                // frozen.
                if (!_registeredImages.ContainsKey(typeID))
                {
                    // A frozen image can be used from threads other than the one that created it.
                    if (!image.IsFrozen)
                    {
                        image.Freeze();
                    }
                    _registeredImages[typeID] = image;
                }
            }
            return true;
        }

        /// <summary>
        /// A TypeID selector delegate function defines a function that can 
        /// be used to determine which TypeID and TypeSubID should be used with a device based 
        /// on provided hardware information.
        /// </summary>
        /// <param name="typeId">The typeID of the device in question.</param>
        /// <param name="serialNo">The serial number of the device in question.</param>
        /// <returns>A Pair containing the TypeID and TypeSubID.</returns>
        public delegate Pair<int,int> SelectTypeIDDelegate(int typeId, string serialNo);

        /// <summary>
        /// Registers a TypeID selector delegate function for a specific device type.
        /// </summary>
        /// <param name="typeID">The typeId the selector is registered for.</param>
        /// <param name="selector">A SelectTypeIDDelegate function.</param>
        public static bool RegisterTypeIDSelector(int typeID, SelectTypeIDDelegate selector)
        {
            lock (_registeredTypeIdSelectors)
            {
                if (!_registeredTypeIdSelectors.ContainsKey(typeID))
                {
                    _registeredTypeIdSelectors[typeID] = selector;
                }
            }
            return true;
        }

        private static Pair<int, int> GetTypeId(string serialNo)
        {
            lock (_knownTypeID)
            {
                if (_knownTypeID.ContainsKey(serialNo))
                {
                    return _knownTypeID[serialNo];
                }
            }
            // (0,0) marks an unknown serial, and callers treat it as unresolved.
            return new Pair<int, int>(0,0);
        }

        private static void StoreTypeId(Pair<int, int> typeID, string serialNo)
        {
            lock (_knownTypeID)
            {
                // Never overwrites, so whichever of GetUIFactory or GetImage runs first fixes the
                // cached pair. GetUIFactory caches sub ID 0 without calling the selector.
                if (!_knownTypeID.ContainsKey(serialNo))
                {
                    _knownTypeID[serialNo] = typeID;
                }
            }
        }

        /// <summary>
        /// Storage is normally only permitted if the device can be instantiated as given with DeviceFactory
        /// Sometimes this won't be the case such as where the device needs an interface call or deferent construction.
        /// This method can be called manually to override the default TypeSubID.
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="subId"></param>
        public static void UpdateTypeSubID(string serialNo, int subId)
        {
            // Unlike StoreTypeId, this overwrites. For a serial not yet cached, the stored TypeID
            // is 0, so later calls still resolve the TypeID from DeviceFactory.
            var typeId = GetTypeId(serialNo);
            typeId.V2 = subId;
            lock (_knownTypeID)
            {
                _knownTypeID[serialNo] = typeId;
            }
        }

        /// <summary>
        /// Gets a user interface factory for the device with the given serial number.
        /// </summary>
        /// <param name="serialNo">Serial Number</param>
        public static IUIFactory GetUIFactory(string serialNo)
        {
            var typeId = GetTypeId(serialNo).V1;
            if( typeId <= 0)
            {
                typeId = DeviceFactory.GetTypeIDFromSerialNo(serialNo);
                // Caches sub ID 0. A later GetImage for this serial will not run the TypeID
                // selector.
                StoreTypeId(new Pair<int, int>(typeId,0) ,serialNo);
            }
            lock (_registeredUIs)
            {
                if (_registeredUIs.ContainsKey(typeId))
                {
                    return _registeredUIs[typeId];
                }
            }

            // Null when no factory is registered for the resolved TypeID.
            return null;
        }

        public static BitmapImage GetImage(string serialNo)
        {
            var typeId = GetTypeId(serialNo);
            if (typeId.V1 <= 0)
            {
                typeId.V1 = DeviceFactory.GetTypeIDFromSerialNo(serialNo);
                if (_registeredTypeIdSelectors.ContainsKey(typeId.V1) )
                {
                    // The selector may replace both TypeID and TypeSubID, and its result is what
                    // gets cached and used for the image lookup.
                    typeId = _registeredTypeIdSelectors[typeId.V1](typeId.V1, serialNo);
                }

                StoreTypeId(typeId, serialNo);
            }
            lock (_registeredImages)
            {
                if (_registeredImages.ContainsKey(typeId))
                {
                    return _registeredImages[typeId];
                }
            }

            // Use a Default Image.
            if (_defaultImage == null)
            {
                _defaultImage = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.DeviceManagerUI;component/Images/UnknownDevice.png"));
                _defaultImage.Freeze();
            }
            return _defaultImage;
        }

        public static bool RegisterLibrary(List<int> permittedDevices, string libraryPath, string moduleName)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(libraryPath);
                if (assembly == null)
                {
                    MessageBox.Show("Failed to Load Library ", libraryPath);
                    return false;
                }

                Type[] items = assembly.GetTypes().AsEnumerable().Where(x => x.Name == moduleName).ToArray();
                // Both no match and more than one type with this simple name count as failure.
                if (items.Length != 1)
                {
                    MessageBox.Show("Failed to find Module ", moduleName);
                    return false;
                }

                MethodInfo methodInfo = items[0].GetMethod("RegisterDevice");
                if (methodInfo == null)
                {
                    MessageBox.Show("Failed to Register Device ", moduleName);
                    return false;
                }

                var p = new object[0];
                // A null target with no arguments means RegisterDevice must be a public static
                // method with no parameters.
                object returnValue = methodInfo.Invoke(null, p);

                lock(_assemblies)
                { 
                    // Registering the same path twice throws here, after RegisterDevice has
                    // already run. The catch reports it and returns false.
                    _assemblies.Add(libraryPath, assembly);
                }

                var reValue = returnValue as List<int>;
                // A RegisterDevice that returns anything other than List<int> still counts as
                // success, but adds no TypeIDs.
                if (reValue != null)
                {
                    lock (permittedDevices)
                    {
                        permittedDevices?.AddRange(reValue);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Failed to Register Device " + moduleName);
                return false;
            }
            return true;
        }

        public static bool UnregisterLibrary(List<int> permittedDevices, string libraryPath, string moduleName)
        {
            // Returns false without a message when the path was never registered. The assembly
            // stays loaded in the process, and only its entry is dropped.
            Assembly assembly;
            lock (_assemblies)
            {
                if (!_assemblies.ContainsKey(libraryPath))
                {
                    return false;
                }
                assembly = _assemblies[libraryPath];
            }

            // There is no try/catch here, so exceptions from GetTypes or UnregisterDevice reach
            // the caller.
            Type[] items = assembly.GetTypes().AsEnumerable().Where(x => x.Name == moduleName).ToArray();
            if (items.Length != 1)
            {
                MessageBox.Show("Failed to find Module ", moduleName);
                return false;
            }

            MethodInfo methodInfo = items[0].GetMethod("UnregisterDevice");
            if (methodInfo == null)
            {
                MessageBox.Show("Failed to Unregister Device ", moduleName);
                return false;
            }

            var p = new object[0];
            object returnValue = methodInfo.Invoke(null, p);
            var reValue = returnValue as List<int>;
            if (reValue != null)
            {
                lock (permittedDevices)
                {
                    // Removes every occurrence of each TypeID the module returns.
                    permittedDevices?.RemoveAll(reValue.Contains);
                }
            }

            lock (_assemblies)
            {
                _assemblies.Remove(libraryPath);
            }

            return true;
        }
    }
}
