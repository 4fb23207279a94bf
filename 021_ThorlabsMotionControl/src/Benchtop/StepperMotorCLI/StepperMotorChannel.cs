using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// The StepperMotorChannel class represents a bench-top stepper motor channel.
    /// </summary>
    public partial class StepperMotorChannel : GenericAdvancedMotorCLI, IDigitalOutputActor
    {
        #region Constructors
        /// <summary>
        /// Create a Stepper Motor Channel.
        /// </summary>
        public StepperMotorChannel(short bay, short channel)
        {
            // The flag stays false only if an assignment throws; the finally then disposes the
            // half-built base object.
            bool flag = false;
            try
            {
                _bay = bay;
                _channel = channel;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    // Disposes the base here because a constructor that throws never returns an
                    // object the caller could dispose.
                    base.Dispose(true);
                }
            }
        }
        #endregion Constructors

        private NativeStateMachinePtr _pStateMachine;
        private short _bay;
        private short _channel;

        #region FunctionActor Methods
        /// <summary>
        /// Digital output ids are 1-based and limited to the single id 1, so only bit 0 of the
        /// output byte is ever changed.
        /// </summary>
        private int MinDigitalOutputId = 1;
        private int MaxDigitalOutputId = 1;

        /// <summary>
        /// Each actor is registered under a script name and group; the two-string overload also
        /// gives a display name, and the one-string calls use the name alone.
        /// </summary>
        private void BuildFunctionActorCollection()
        {
            this._functionActorCollection = new FunctionActorCollection();

            // Motor actor
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "Home", new HomeActor(this));

            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveTo", "Move To", new MoveToActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveToAt", "Move To (At Velocity)", new MoveToExtActor(this));

            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveContinuous", "Move Continuous", new MoveContinuousActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveContinuousAt", "Move Continuous (At Velocity)", new MoveContinuousExtActor(this));

            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveRelative", "Move Relative", new MoveRelativeActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "MoveRelativeAt", "Move Relative (At Velocity)", new MoveRelativeExtActor(this));

            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "Jog", new JogActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "JogAt", "Jog (At Velocity)", new JogExtActor(this));
            
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.SetParameterGroup, "SetVelocityParams", "Set Velocity Parameters", new SetVelocityParamsActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.SetParameterGroup, "SetJogParams", "Set Jog Parameters", new SetJogParamsActor(this));

            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ActionGroup, "Stop", new StopMoveActor(this));

            // Core functions actor
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ControlGroup, "Wait", new WaitActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ControlGroup, "NameTag", "Define Name Tag", new NameTagActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ControlGroup, "Repeat", new RepeatActor(this));
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.ControlGroup, "LogMessage", "Log Message", new LogOutputActor(this));

            // Hardware IO actor
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.IOGroup, "DigitalOutput", "Set Digital Output", new DigitalOutputActor(this, this.MinDigitalOutputId, this.MaxDigitalOutputId));
            // The pulse actor uses the same id range as the plain output actor, so both accept
            // only output 1.
            this._functionActorCollection.SetFunctionActor(FunctionActorCollection.FunctionGroups.IOGroup, "DigitalOutputPulse", "Digital Output Pulse", new DigitalOutput2Actor(this, this.MinDigitalOutputId, this.MaxDigitalOutputId));
        }
        #endregion FunctionActor Methods

        #region Public Fields & Helpers

        /// <summary>
        /// Custom IsConnected method
        /// </summary>
        public override unsafe bool IsConnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Returns false without calling into native code when the state machine wrapper is
                // null-pointed or released, so a disposed channel reads as disconnected.
                return _pStateMachine.IsValid() ? NativeMethods.IsStateMachineConnected(*(long*)_pStateMachine.Ptr()) : false;
            }
        }

        #region IDigitalOutputActor

        /// <summary>
        /// Set the digital outputs of the device.
        /// This function first reads the values of the digital outputs 
        /// from the device, then sets the bits relating to the specified 
        /// output state to on (1) or off (0), then writes the updated 
        /// values back to the device.  
        /// 
        /// Note that the number of bits (output IO) is fixed to one. This will break
        /// advance scripts used to turn on/off multiple output IO. This is a limitation
        /// of the C#/VB API. Use of the Kinesis scripting tools (below VB level) should
        /// resolve this issue.
        /// </summary>
        /// <param name="outputId">Output Id (Bit Id + 1)</param>
        /// <param name="requiredState">State to set output to</param>
        public virtual void SetDigitalOutput(int outputId, OutputPortStates requiredState)
        {
            // Check IO is valid - IO ID = Bit ID + 1
            if (outputId >= this.MinDigitalOutputId && outputId <= this.MaxDigitalOutputId)
            {
                // HINT: Keeping a reference 'device' to 'DeviceManagerCLI.Device' makes this easy to manage
                // Check state machine is connected and idle 
                this.VerifyStateMachine(1);
                // Both checks run before the read-modify-write, so a disconnected or busy device
                // is rejected before any IO is read.
                base.VerifyDeviceConnected(1);

                // Get current IO from device
                byte outputsVal = this.GetDigitalOutputs();

                // Set requested output bit value 
                if (requiredState == OutputPortStates.On)
                {
                    // Id 1 maps to bit 0: 1 << (1 - 1) = 0x01, so output byte 0x00 becomes 0x01.
                    outputsVal |= (byte)(1 << (outputId - 1));// To enable bit - bitwise OR
                }
                else
                {
                    // Clears just the chosen bit: with id 1 the mask is ~0x01 = 0xFE, so 0x03
                    // becomes 0x02 and other outputs keep their state.
                    outputsVal &= (byte)~(1 << (outputId - 1)); // To disable bit - bitwise AND
                }

                // Write new values to device IO
                this.SetDigitalOutputs(outputsVal);
            }
        }

        #endregion IDigitalOutputActor

        #endregion Public Fields & Helpers

        #region Private Class Definitions

        //==========================================================
        // Helper class to hold references to native pointers

        class NativeStateMachinePtr : NativeObjectWrapperBase
        {
            /// <summary>
            /// Passes the raw native pointer to the base wrapper, which from then on owns its
            /// release.
            /// </summary>
            unsafe public NativeStateMachinePtr(std.NativeStateMachineRef* ptr) : base(ptr) { }
        }

        #endregion Private Class Definitions

        #region Implementation

        /// <summary>
        /// <para>Releases the unmanaged resources used by the StepperMotorChannel and optionally releases the
        /// managed resources.</para>
        /// </summary>
        /// <param name="disposing">true to release the managed resources as well.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose; the finally ensures the
            // base still tidies up if that release throws.
            if (disposing)
            {
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    // Always let the base class do its part of the tidy up as well
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base runs, since other managed objects may
                // already have been collected.
                base.Dispose(false);
            }
            return;
        }
        #endregion Implementation
    }
}
