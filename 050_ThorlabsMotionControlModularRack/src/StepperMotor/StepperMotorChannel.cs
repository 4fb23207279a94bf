/*
 * Represents one stepper-motor channel of a modular rack, identified by bay and channel number. It
 * holds a NativeBufferHolder wrapper around a native device handle. IsConnected queries the native
 * side only when that wrapper exists and is valid. BuildFunctionActorCollection registers motion
 * commands such as home, move, jog and stop, together with their parameter setters. Disposing
 * releases the native part first and then always calls the base dispose.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.ModularRackCLI.Rack;

namespace Thorlabs.MotionControl.ModularRackCLI.StepperMotor
{
    public partial class StepperMotorChannel : GenericAdvancedMotorCLI, IRackableDeviceCLI, IModularRackDevice
    {
        #region Variables

        /// <summary>
        /// May be null until set; IsConnected then returns false.
        /// </summary>
        private NativeStateMachinePtr _pStateMachine;
        /// <summary>
        /// The bay and channel give the rack position and are set only by the constructor.
        /// </summary>
        private Int16 _bay = 0;
        private Int16 _channel = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Only records the position; the state-machine wrapper is not created here.
        /// </summary>
        public StepperMotorChannel(Int16 bay, Int16 channel)
            : base()
        {
            _bay = bay;            
            _channel = channel;
        }              

        #endregion    
        #region Voids

        private void BuildFunctionActorCollection()
        {
            // Each call replaces the whole collection, so registrations made earlier are lost.
            _functionActorCollection = new Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("Home", new HomeActor(this));
            _functionActorCollection.SetFunctionActor("MoveTo", new MoveToActor(this));
            // The "…At" command names map to the Ext actor variants.
            _functionActorCollection.SetFunctionActor("MoveToAt", new MoveToExtActor(this));
            _functionActorCollection.SetFunctionActor("MoveContinuous", new MoveContinuousActor(this));
            _functionActorCollection.SetFunctionActor("MoveContinuousAt", new MoveContinuousExtActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelative", new MoveRelativeActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelativeAt", new MoveRelativeExtActor(this));
            _functionActorCollection.SetFunctionActor("Jog", new JogActor(this));
            _functionActorCollection.SetFunctionActor("JogAt", new JogExtActor(this));
            _functionActorCollection.SetFunctionActor("SetVelocityParams", new SetVelocityParamsActor(this));
            _functionActorCollection.SetFunctionActor("SetJogParams", new SetJogParamsActor(this));            
            // The script name "Stop" maps to StopMoveActor.
            _functionActorCollection.SetFunctionActor("Stop", new StopMoveActor(this));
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
                return Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions.ModularRackDevices.ModularRackStepperMotor;
            }
        }

        /// <summary>
        /// True only when the wrapper exists, IsValid finds a non-null pointer whose first 64-bit
        /// word is non-zero, and the native query returns non-zero.
        /// </summary>
        public override unsafe bool IsConnected
        {
            get
            {
                // The order matters: the null test comes before IsValid to avoid a
                // NullReferenceException, and IsValid comes before Ptr so a null or zeroed handle
                // never reaches the native call.
                if (_pStateMachine != null && _pStateMachine.IsValid())
                {
                    // The native result is an integer; any non-zero value counts as connected.
                    return m_IsDeviceConnected(_pStateMachine.Ptr()) != 0;
                }
                else
                {
                    return false;
                }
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
                // The native part is released only on explicit disposal, not from the finalizer
                // path.
                if (disposing)
                {
                    DestroyNative();
                }
            }
            finally
            {
                // Placed in finally so base cleanup runs even if DestroyNative throws.
                base.Dispose(disposing);
            }
        }
    
        #endregion

        #region Nested Types

        /// <summary>
        /// Private to this channel and built on NativeBufferHolder over a NativeDeviceHandle, so it
        /// does not clash with the same-named nested classes in the piezo and NanoTrak channels.
        /// </summary>
        private class NativeStateMachinePtr : NativeBufferHolder
        {
            public unsafe NativeStateMachinePtr(std.NativeDeviceHandle* ptr)
                : base(ptr)
            {
            }
        }

        #endregion
    }
}
