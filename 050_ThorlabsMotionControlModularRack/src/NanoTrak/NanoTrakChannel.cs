/*
 * Represents one NanoTrak channel of a modular rack, placed by bay and channel number. It holds a
 * wrapper around a native state-machine pointer, and disposing the channel releases that wrapper
 * before the base class cleans up. A collection of named function actors routes script commands to
 * this channel.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.ModularRackCLI.Rack;

namespace Thorlabs.MotionControl.ModularRackCLI.NanoTrak
{
    public partial class NanoTrakChannel : ThorlabsGenericNanoTrakCLI, IGenericNanoTrak, IRackableDeviceCLI, IModularRackDevice
    {
        #region Variables

        /// <summary>
        /// Null until assigned; NativeDestroy sets it back to null, so a second dispose skips the
        /// release.
        /// </summary>
        private NativeStateMachinePtr _pNanoTrakDevice;
        private Int16 _bay = 0;
        private Int16 _channel = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Only records the rack position; no native pointer is created here.
        /// </summary>
        public NanoTrakChannel(Int16 bay, Int16 channel)
            : base()
        {
            _bay = bay;
            _channel = channel;
        }

        #endregion

        #region Destructors

        private void NativeDestroy()
        {
            // The null check makes repeated NativeDestroy calls harmless.
            if (_pNanoTrakDevice != null)
            {
                _pNanoTrakDevice.Dispose();
                _pNanoTrakDevice = null;
            }
        }

        #endregion


        #region Voids

        private void BuildFunctionActorCollection()
        {
            // Each call builds a new collection, replacing any earlier one, and each actor is
            // bound to this channel.
            _functionActorCollection = new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("SetTrackingMode", new GenericNanoTrakCLI.SetTrackingModeActor(this));
            _functionActorCollection.SetFunctionActor("Wait", new DeviceManagerCLI.FunctionActors.WaitActor(this));
            _functionActorCollection.SetFunctionActor("NameTag", new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.NameTagActor(this));
            _functionActorCollection.SetFunctionActor("Repeat", new DeviceManagerCLI.FunctionActors.RepeatActor(this));
        }

        #endregion



        #region Properties

        public virtual Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices ModularRackDeviceType
        {
            get
            {
                // Enum value 52; ModularRack.GetNanoTrakChannel compares against this value to
                // choose NanoTrakChannel.
                return Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices.ModularRackNanoTrak;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method performs the Dispose function for the device and should be called by the
        /// user when they are finished using the device object.
        /// /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The wrapper is released only on explicit disposal; on the finalizer path it is
                // left to its own finalizer.
                if (disposing)
                {
                    NativeDestroy();
                }
            }
            finally
            {
                // Placed in finally so base cleanup still runs if releasing the wrapper throws.
                base.Dispose(disposing);
            }
        }  

        public virtual void Reset()
        {

        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Passes the raw native pointer to NativePointerHolder, which owns it from then on.
        /// </summary>
        private class NativeStateMachinePtr : NativePointerHolder
        {
            public unsafe NativeStateMachinePtr(std.NativeStateMachine* ptr)
                : base(ptr)
            {
            }
        }

        #endregion

    }
}
