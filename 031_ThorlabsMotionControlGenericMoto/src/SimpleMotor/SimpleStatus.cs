using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor
{
    /// <summary>
    /// Contains the useful status bits.
    /// </summary>
    public partial class SimpleStatus : StatusBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleStatus"/> class.
        /// </summary>
        public SimpleStatus() { }
    }

    /// <summary>
    /// <para>GenericMotorCLI is the basis for all CLI motor controllers.</para>
    /// <para>The methods and properties apply to all motors and encompasses current 
    /// methodology for simple motors.</para>
    /// <para>
    /// A simple motor is one that requires no encoder when operating in simple stepper mode.
    ///  This is typical of the TDC001 and the first implementations of the K-Cube and T-Cube motor controllers.
    /// </para>
    /// </summary>  
    /// <example> This sample shows the settings xml you would normally see for the
    /// stepper motor modules.
    /// <code>
    /// -- These would normally be in the xml settings. --
    /// 
    ///Min velocity 
    /// minVelocity = 0.01 mm/s
    ///
    /// max velocity
    /// maxVelocity = 2.44 mm/s
    /// 
    /// max acceleration
    /// acc =  1.46 mm/s^2
    ///                   </code>
    /// </example>
    abstract public class GenericSimpleMotorCLI : GenericMotorCLI
    {
        /// <summary>
        /// <para>
        /// Represents the native objects behavior. Provides a safe handle to the Native object.
        /// The handle must be reference counted to indicate its current usage. The handle inherits from the 
        /// SafeHandleZeroOrMinusOneIsInvalid. The class then adds a single constructor that accepts a pointer to 
        /// the file or memory created by Win32, ending the constructor with a call to SetHandle to set the handle 
        /// field in the SafeHandle parent class.
        /// </para>
        /// <para>
        /// This class is stored as a field to the managed class it is serving. Because it is created from 
        /// within the Native class we do not need a finalizer.
        /// </para>
        /// </summary>
        private class NativeStateMachinePtr : NativeClassPtr
        {
            /// <summary>
            /// The pointer comes from native code; handle validity is checked through IsValid in
            /// VerifyStateMachine.
            /// </summary>
            public unsafe NativeStateMachinePtr(void* ptr) : base(ptr) { }
        }

        /// <summary>
        /// The unmanaged state machine reflecting the state of the device that this motor refers to.
        /// </summary>
        private NativeStateMachinePtr _pStateMachine;

        /// <summary>
        /// Managed object associated with callbacks.
        /// </summary>
        private ManagedStateUpdateRelay _managedStateUpdateRelay;

        private ManagedMotorPositionLimitEventRelay _managedMotorPositionLimitEventRelay;

        private ManagedMessageProcessedRelay _managedMessageProcessedRelay;

        private ManagedErrorUpdateRelay _managedErrorUpdateRelay;

        private ManagedStatusUpdateRelay _managedStatusEventRelay;

        /// <summary>
        /// Local variable for storing the current position at the start of a sequence.
        /// </summary>
        private int _preSequencePosition;

        /// <summary>
        /// Stops native state updates before releasing the state machine, so no callback arrives
        /// through a freed handle. The relays are released only after that.
        /// </summary>
        unsafe private void Dispose()
        {
            if (_pStateMachine != null)
            {
                // Unsubscribe from updates.
                ComOnly.MOTUnsubscribeFromStateUpdates(_pStateMachine);
                _pStateMachine?.Dispose();
            }

            _managedStateUpdateRelay?.Dispose();

            _managedMotorPositionLimitEventRelay?.Dispose();

            _managedMessageProcessedRelay?.Dispose();

            _managedErrorUpdateRelay?.Dispose();

            _managedStatusEventRelay?.Dispose();
        }
        /// <summary>
        /// Verifies the state machine.
        /// </summary>
        /// <param name="functionDepth">The function depth.</param>
        /// <exception cref="DeviceNotReadyException"></exception>
        protected void VerifyStateMachine(int functionDepth)
        {
            // Checks the core state machine first, at one more frame of depth so its error still
            // names the original caller.
            VerifyCoreStateMachine(functionDepth + 1);

            if (_pStateMachine == null || !_pStateMachine.IsValid())
            {
                // The function depth picks which stack frame's method name goes in the exception.
                StackFrame codeInformaiton = new StackFrame(functionDepth, true);

                throw new DeviceNotReadyException("Invalid MotorConfiguration", codeInformaiton.GetMethod().Name);
            }
        }
        /// <summary>
        /// Determines whether pre-sequence position can be restored.
        /// </summary>
        /// <returns>
        /// The pre-sequence position can be restored.
        /// </returns>
        public override PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            // Restoring by move is allowed, but the default returned below is None, so a restore
            // happens only when it is asked for.
            return PostSequenceRestoreTypes.Move;
        }

        /// <summary>
        /// Gets the type of the action to be used as the 
        /// default operation when restore post-sequence
        /// position is requested.
        /// </summary>
        /// <returns>PostSequenceRestoreTypes.None</returns>
        public override PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.None;
        }

        /// <summary>
        /// Used to communicate messages back to c#
        /// </summary>
        /// <param name="data">May contain the appropriate type of data</param>
        unsafe private void StateUpdateFnCallback(void* owner, int data, DeviceException error)
        {
            // The error is logged, recorded and raised, and the state change is still broadcast
            // afterwards.
            if (error != null)
            {
                error.LogException();

                RecordError(error);

                raise_DeviceErrorUpdate(this, new ExceptionUpdateEventArgs(this.DeviceID, error));
            }

            // Blindly send all messages to the client to have them react using the type and id.
            BroadcastStateChange();
        }

        /// <summary>
        /// Called when a motor error is passed from the motor, for example HW1LimitFlag is detected. This is not thrown as an error because motors can
        /// hit a limit switch under normal operation and therefore this is thought of as a notification instead.
        /// </summary>
        unsafe private void MotorErrorUpdateFnCallback(void* owner, int errorCode, string message)
        {
            // Limit and motor errors are raised as notifications and not thrown, because hitting a
            // limit can be part of normal use.
            raise_DeviceErrorUpdate(this, new ErrorUpdateEventArgs(this.DeviceID, errorCode, message));
        }

        /// <summary>
        /// Called when status updates are received from the DC position module
        /// </summary>
        /// <param name="status">Status structure with all the bits.</param>
        unsafe private void StatusUpdateFnCallback(void* owner, StatusBase status)
        {
            // A null status is dropped silently.
            if (status != null)
            {
                raise_StatusChanged(this, new StatusEventArgs(status));
            }
        }

        /// <summary>
        /// Handles the disconnect
        /// </summary>
        /// <param name="disposing"><c>true</c> when called from user code, <c>false</c> when called from the finalizer.</param>
        /// <remarks>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the 
        /// runtime from inside the finalizer and you should not reference 
        /// other objects. Only unmanaged resources can be disposed.
        /// </remarks>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The base class is disposed even when native cleanup throws.
                try
                {
                    Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // From the finalizer only the base class is disposed; the managed relays and the
                // handle object are not touched.
                base.Dispose(false);
            }
        }

    }
}
