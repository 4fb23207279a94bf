/*
 * Models a modular rack as a dictionary of channel devices keyed by bay number. The static methods
 * list the supported command categories, unregister them from DeviceFactory and build new rack
 * instances. The indexer and the typed Get…Channel methods look a bay up and return null when it
 * is missing or holds a different kind of channel. IsDeviceBusy combines the busy state of the
 * channels. Dispose runs the rack's own release step and then always the base dispose.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.ModularRackCLI.NoStd;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;
using Thorlabs.MotionControl.ModularRackCLI.StepperMotor;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{  
    public partial class ModularRack : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        #region Variables

        /// <summary>
        /// Starts null, so every member that reads it requires it to be assigned first; otherwise
        /// the lookup throws NullReferenceException.
        /// </summary>
        private Dictionary<Int16, IRackableDeviceCLI> _channels = null;
        /// <summary>
        /// These prefixes equal the MC command categories, the same values that SupportedDevices
        /// returns.
        /// </summary>
        public static readonly int DevicePrefix_Piezo = MC.CmdCategory_Piezo;
        public static readonly int DevicePrefix_Stepper = MC.CmdCategory_StepperMotor;
        public static readonly int DevicePrefix_NanoTrak = MC.CmdCategory_NanoTrak;
  
        #endregion

        #region Constructors

        private void DestroyNative()
        {
                     

        }
        #endregion

        #region DeviceFactory Methods

        public static List<int> SupportedDevices()
        {
            // Builds a new list on every call in the order stepper, piezo, NanoTrak, so callers
            // may change it freely.
            List<int> l = new List<int>();
            l.Add(MC.CmdCategory_StepperMotor);
            l.Add(MC.CmdCategory_Piezo);
            l.Add(MC.CmdCategory_NanoTrak);	            
            return l;

        }

        /// <summary>
        /// Removes each supported category from DeviceFactory and returns the same list, telling
        /// the caller which categories were unregistered.
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            List<int> deviceType = SupportedDevices();
            foreach (int item in deviceType)
            {
                DeviceFactory.UnregisterDevice(item);
            }
            return deviceType;
        }

        /// <summary>
        /// devicePrefix is passed through unchanged; it is not checked against SupportedDevices
        /// here.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateModularRack(devicePrefix, serialNo);
        }

        #endregion
        public static ModularRack CreateModularRack(int devicePrefix, string serialNo)
        {
            return new ModularRack(devicePrefix, serialNo);
        }
        #region Properties

        public virtual IGenericDeviceCLI this[Int16 index]
        {
            get
            {
                // An absent bay yields null rather than a KeyNotFoundException.
                if (_channels.ContainsKey(index))
                {
                    return _channels[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public virtual Int16 ChannelCount
        {
            get
            {
                return (Int16)_channels.Count;
            }
        }

        public override bool IsDeviceBusy
        {
            get
            {
                // True as soon as any channel is busy; for example, with bay 1 idle and bay 2 busy
                // the loop returns at bay 2. An empty rack returns false.
                foreach (IRackableDeviceCLI channel in _channels.Values)
                {
                    if (channel.IsDeviceBusy)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Returns the device type for the bay
        /// </summary>
        /// <param name="bay"></param>
        /// <returns></returns>
        public ChannelDefinitions.ModularRackDevices BayDeviceType(Int16 bay)
        {
            // Precondition: the bay must exist and its channel must implement IModularRackDevice,
            // or this throws KeyNotFoundException or NullReferenceException.
            return (_channels[bay] as IModularRackDevice).ModularRackDeviceType;
        }

        public PiezoChannel GetPiezoChannel(Int16 bay)
        {
            if (!(_channels.ContainsKey(bay)))
            {
                return null;
            }

            // The as-cast yields null for a channel that lacks IModularRackDevice, which the next
            // check turns into a null result.
            IModularRackDevice device = _channels[bay] as IModularRackDevice;
            // Both the interface test and the type code must match; for example, a NanoTrak in
            // this bay reports 52, not 51, so the method returns null.
            if ((device != null) && device.ModularRackDeviceType == ChannelDefinitions.ModularRackDevices.ModularRackPiezo)
            {
                return device as PiezoChannel;
            }
            else
            {
                return null;
            }
        }

        public NanoTrakChannel GetNanoTrakChannel(Int16 bay)
        {
            if (!(_channels.ContainsKey(bay)))
            {
                return null;
            }

            IModularRackDevice device = _channels[bay] as IModularRackDevice;
            // Same two-step test as GetPiezoChannel, matching code 52.
            if ((device != null) && device.ModularRackDeviceType == ChannelDefinitions.ModularRackDevices.ModularRackNanoTrak)
            {
                return device as NanoTrakChannel;
            }
            else
            {
                return null;
            }
        }

        public StepperMotorChannel GetStepperChannel(Int16 bay)
        {
            if (!(_channels.ContainsKey(bay)))
            {
                return null;
            }

            IModularRackDevice device = _channels[bay] as IModularRackDevice;
            // Same two-step test, matching code 50.
            if ((device != null) && device.ModularRackDeviceType == ChannelDefinitions.ModularRackDevices.ModularRackStepperMotor)
            {
                return device as StepperMotorChannel;
            }
            else
            {
                return null;
            }
        }

        #region IDisposable Implementation

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Release managed resources
                    DestroyNative();
                }
            }
            finally
            {
                // Runs in finally so base disposal happens even if the release step throws.
                base.Dispose(disposing);
            }
        }

        #endregion

    }
}
