/*
 * Represents one piezo channel of a modular rack, identified by bay and channel number. It owns a
 * NativeHandleHolder wrapper around a native control block and releases it on explicit Dispose
 * before calling the base dispose. BuildFunctionActorCollection maps command names to zero,
 * voltage, position, control-mode and relative-move actors as well as the shared Wait, NameTag and
 * Repeat actors.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.Rack;

namespace Thorlabs.MotionControl.ModularRackCLI.Piezo
{
    public partial class PiezoChannel : ThorlabsGenericPiezoCLI, IGenericPiezo, IRackableDeviceCLI, IModularRackDevice
    {
        #region Variables

        /// <summary>
        /// Null until assigned; DestroyNative resets it to null after disposing it, so a second
        /// release does nothing.
        /// </summary>
        private NativeStateMachinePtr _pPiezoDevice;
        private Int16 _bay = 0;
        private Int16 _channel = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the rack position only; no native handle is opened here.
        /// </summary>
        public PiezoChannel(Int16 bay, Int16 channel)
            : base()
        {
            _bay = bay;            
            _channel = channel;
        }      

        #endregion

        #region Destructors

        private void DestroyNative()
        {
            // The guard lets DestroyNative be called more than once without disposing an
            // already-released wrapper.
            if (_pPiezoDevice != null)
            {
                _pPiezoDevice.Dispose();
                _pPiezoDevice = null;
            }
        }

        #endregion


        #region Voids

        private void BuildFunctionActorCollection()
        {
            // Replaces any earlier collection; each actor gets this channel as its target.
            _functionActorCollection = new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("SetZero", new SetZeroActor(this, true));
            _functionActorCollection.SetFunctionActor("SetVoltage", new SetVoltageActor(this));
            _functionActorCollection.SetFunctionActor("SetPosition", new SetPositionActor(this));
            _functionActorCollection.SetFunctionActor("SetControlMode", new SetControlModeActor(this));
            // The script name "SetRelativeValue" maps to MoveRelativeActor, so scripts use this
            // key rather than "MoveRelative".
            _functionActorCollection.SetFunctionActor("SetRelativeValue", new MoveRelativeActor(this));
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
                // Enum value 51; ModularRack.GetPiezoChannel matches on this value before casting
                // to PiezoChannel.
                return Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices.ModularRackPiezo;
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
                // Only the explicit-dispose path releases the wrapper; the finalizer path leaves
                // it to the wrapper's own finalizer.
                if (disposing)
                {
                    DestroyNative();
                }
            }
            finally
            {
                // Runs even if DestroyNative throws, so base cleanup is never skipped.
                base.Dispose(disposing);
            }
        }    

        public virtual void Reset()
        {

        }



        #endregion

        #region Nested Types

        /// <summary>
        /// Hands the raw control-block pointer to NativeHandleHolder, which keeps it and releases
        /// it when disposed.
        /// </summary>
        private class NativeStateMachinePtr : NativeHandleHolder
        {
            public unsafe NativeStateMachinePtr(std.NativeControlBlock* ptr)
                : base(ptr)
            {
            }
        }

        #endregion

    }
}
