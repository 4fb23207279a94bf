/*
 * Builds a modular rack device and the module channels in its bays. The constructor stores the
 * rack's prefix. Connect opens the rack itself, then walks bays 1 to MaxBays. CreateChannel uses
 * the stored prefix to pick the channel class for each valid bay, and each new channel is
 * connected before it goes into the bay-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;
using Thorlabs.MotionControl.ModularRackCLI.NoStd;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.StepperMotor;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    public partial class ModularRack
    {
        private const short MaxBays = 3;
        private readonly int _devicePrefix;

        /// <summary>
        /// devicePrefix is kept so that CreateChannel can later choose the module class; the
        /// channel dictionary starts empty and is filled only by Connect.
        /// </summary>
        protected ModularRack(int devicePrefix, string serialNo)
        {
            _devicePrefix = devicePrefix;
            _channels = new Dictionary<Int16, IRackableDeviceCLI>();
            SerialNo = serialNo;
        }

        /// <summary>
        /// Registers every supported prefix with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            // Each prefix that SupportedDevices returns gets the same CreateDevice callback, and
            // the returned list is the one that was registered.
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        /// <summary>
        /// Connects the rack and the module in each bay it holds; the rack's prefix says which kind
        /// of module its bays hold.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // The rack is opened before any bay is queried, since IsBayValid is asked about the
            // connected rack.
            ConnectDevice(serialNo);
            for (short bay = 1; bay <= MaxBays; bay++)
            {
                // The ContainsKey check lets Connect be called again without Dictionary.Add
                // throwing on a bay that already holds a channel; invalid or empty bays are
                // skipped, so the dictionary can have gaps.
                if (IsBayValid(bay) && !_channels.ContainsKey(bay))
                {
                    IRackableDeviceCLI channel = CreateChannel(bay);
                    // The channel is stored only after its own ConnectDevice returns, so a channel
                    // whose connect throws is not kept.
                    channel.ConnectDevice(serialNo);
                    _channels.Add(bay, channel);
                }
            }
        }

        private IRackableDeviceCLI CreateChannel(short bay)
        {
            // The prefix checks run in order; a prefix that matches none of Piezo, NanoTrak or
            // BrushlessMotor falls through to a stepper channel. For example, prefix 52 gives
            // NanoTrakChannel(bay, 1).
            if (_devicePrefix == MC.CmdCategory_Piezo)
            {
                return new PiezoChannel(bay, 1);
            }
            if (_devicePrefix == MC.CmdCategory_NanoTrak)
            {
                return new NanoTrakChannel(bay, 1);
            }
            if (_devicePrefix == MC.CmdCategory_BrushlessMotor)
            {
                // The benchtop brushless channel opens the motor by its channel number.
                return new BrushlessMotorChannel(bay, bay);
            }
            return new StepperMotorChannel(bay, 1);
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Always reports OK; no link state is queried.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.MultiDevice; }
        }
    }
}
