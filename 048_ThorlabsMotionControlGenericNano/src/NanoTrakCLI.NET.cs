/*
 * Handles NanoTrak status and callbacks on the managed side. NanoTrakStatus holds a status word
 * plus a reading, a circle position, a diameter and a validity flag, and decodes the word bit by
 * bit into flags and an operating mode. NanoTrakStatusEventArgs carries one such status to event
 * handlers. The two relay classes each keep a managed callback together with a GCHandle and
 * release both together on explicit disposal. SetTrackingModeFunction exposes the tracking mode as
 * an enum-valued function parameter, limited to the modes the status decoder can report.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region ManagedErrorUpdateRelay

    /// <summary>
    ///
    /// <para>ManagedErrorUpdateRelay</para>
    ///
    /// <para>Converts Native Error Update Callback calls into managed Error Update Callback calls</para>
    ///
    /// </summary>
    public class ManagedErrorUpdateRelay
       : IDisposable
    {
        #region Delegate declarations 
      
        /// <summary>
        /// The native signature receives a pointer to an error record; the managed one receives the
        /// message as a string.
        /// </summary>
        public unsafe delegate void CallbackDelegateNative(void* param, int p1, std.NativeErrorInfo* msg);

        public unsafe delegate void CallbackDelegateManaged(void* param, int p1, string msg);
        #endregion

        #region Construct/Destroy

        public ManagedErrorUpdateRelay()
        {

        }
        #endregion

        #region Methods

        private void Clean()
        {
            ReleaseCallback();
        }

        /// <summary>
        /// _Callback is cleared before Free, so a second call skips Free; GCHandle.Free on a handle
        /// that is not allocated throws InvalidOperationException. The handle is freed only while
        /// _Callback is non-null, so any code that sets _Callback must allocate _GCH at the same
        /// time.
        /// </summary>
        private void ReleaseCallback()
        {
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        /// <summary>
        /// Only the explicit path releases the callback; the finalizer path leaves the handle
        /// untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseCallback();
            }
        }
        #endregion
        #region Data members

        System.Runtime.InteropServices.GCHandle _GCH;

        CallbackDelegateManaged _Callback;
        #endregion
        #region Generated:

        /// <summary>
        /// Calling this more than once does no harm, because ReleaseCallback guards on _Callback.
        /// </summary>
        public void Dispose()
        {
                        Dispose(true);
                        GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region NanoTrakStatus

    /// <summary>
    ///
    /// <para>NanoTrakStatus</para>
    ///
    /// <para>Status information for a NanoTrak Position Update</para>
    ///
    /// </summary>
    public partial class NanoTrakStatus
    {
        #region Inner Classes/Structs/Enums

        /// <summary>
        ///
        /// <para>OperatingModes</para>
        ///
        /// <para>Tracking modes</para>
        ///
        /// </summary>
        [Flags]
        public enum OperatingModes
        {

            /// <summary>
            ///
            /// <para>Undefined</para>
            ///
            /// </summary>
            [StringValue("Undefined")]
            Undefined = 0,

            /// <summary>
            ///
            /// <para>Piezo</para>
            ///
            /// </summary>
            [StringValue("Piezo")]
            Piezo = 1,

            /// <summary>
            ///
            /// <para>Latch</para>
            ///
            /// </summary>
            [StringValue("Latch")]
            Latch = 2,

            /// <summary>
            ///
            /// <para>Tracking</para>
            ///
            /// </summary>
            [StringValue("Tracking")]
            Tracking = 3,

            /// <summary>
            ///
            /// <para>HorizontalTracking</para>
            ///
            /// </summary>
            [StringValue("Horizontal tracking")]
            HorizontalTracking = 4,

            /// <summary>
            ///
            /// <para>VerticalTracking</para>
            ///
            /// </summary>
            [StringValue("Vertical tracking")]
            VerticalTracking = 5,
            /// <summary>
            /// The OperatingMode getter never produces CircleMove, Undefined or Piezo. It only
            /// returns Latch, Tracking, HorizontalTracking or VerticalTracking.
            /// </summary>
            [StringValue("Circle move")]
            CircleMove = 6,

        }


        /// <summary>
        ///
        /// <para>SignalState</para>
        ///
        /// <para>States relating to the quality of the signal being input to the TIA.</para>
        ///
        /// </summary>
        [Flags]
        public enum SignalState
        {
            /// <summary>
            ///
            /// <para>SS_BAD_SIGNAL</para>
            ///
            /// <para>The TIA input is bad (undetected.)</para>
            ///
            /// </summary>
            [StringValue("Bad signal")]
            BadSignal = 0x00000000 /*SS_BAD_SIGNAL*/,

            /// <summary>
            ///
            /// <para>SS_GOOD_SIGNAL</para>
            ///
            /// <para>The TIA input is good</para>
            ///
            /// </summary>
            [StringValue("Good signal")]
            GoodSignal = 0x00000001 /*SS_GOOD_SIGNAL*/,
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Copies all five fields from the given status. Passing null throws NullReferenceException
        /// at the first field access.
        /// </summary>
        public NanoTrakStatus(NanoTrakStatus status)
        {
            _status = status._status;
            _reading = status._reading;
            _circlePosition = status._circlePosition;
            _circleDiameter = status._circleDiameter;
            _valid = status._valid;
        }

        /// <summary>
        /// A zero status word makes every flag property false and makes OperatingMode report Latch;
        /// Valid also starts false.
        /// </summary>
        public NanoTrakStatus()
        {
            _status = 0;
            _reading = new TIAReading();
            _circlePosition = new HVPosition();
            _circleDiameter = 0;
            _valid = false;
        }
        #endregion
        #region Operators

        /// <summary>
        ///
        /// <para>operator ==</para>
        ///
        /// <para>Equality comparison</para>
        ///
        /// </summary>
        public bool op_Equality(NanoTrakStatus status)
        {
            // Deep comparison
            return (status != null && status._status == _status && status._reading.op_Equality(ref _reading) && status._circlePosition.op_Equality(ref _circlePosition));
        }

        /// <summary>
        ///
        /// <para>operator !=</para>
        ///
        /// <para>Not Equality comparison</para>
        ///
        /// </summary>
        public bool op_Inequality(NanoTrakStatus status)
        {
            // Deep comparison
            return !(status != null && status._status == _status && !status._reading.op_Inequality(ref _reading) && !status._circlePosition.op_Inequality(ref _circlePosition));
        }
        #endregion

        #region Properties

        public HVPosition CirclePosition
        {
            get { return _circlePosition; }
        }

        public TIAReading Reading
        {
            get { return _reading; }
        }

        public uint Status
        {
            get { return _status; }
        }

        public double CircleDiameter
        {
            get { return _circleDiameter; }
        }

        /// <summary>
        /// The order of the tests decides the result. A clear bit 0 wins over everything and gives
        /// Latch. Otherwise a set bit 2 gives HorizontalTracking before bit 3 is looked at. After
        /// that, a clear bit 3 gives Tracking and a set bit 3 gives VerticalTracking. Examples: 0x0
        /// gives Latch, 0x1 gives Tracking, 0x5 gives HorizontalTracking, 0x9 gives
        /// VerticalTracking, and 0xD also gives HorizontalTracking.
        /// </summary>
        public OperatingModes OperatingMode
        {
            get
            {
                uint s = _status;
                if ((s & 0x00000001u) == 0)
                    return OperatingModes.Latch;
                if ((s & 0x00000004u) != 0)
                    return OperatingModes.HorizontalTracking;
                else if ((s & 0x00000008u) == 0)
                    return OperatingModes.Tracking;
                else
                    return OperatingModes.VerticalTracking;
            }
        }

        public bool Valid
        {
            get { return _valid; }
        }

        /// <summary>
        /// Tests bit 0, the same bit OperatingMode tests first, so Tracking is false exactly when
        /// OperatingMode returns Latch.
        /// </summary>
        public bool Tracking
        {
            get { return ((_status & 0x00000001u) != 0); }
        }

        public bool TrackingWithSignal
        {
            get { return ((_status & 0x00000002u) != 0); }
        }

        /// <summary>
        /// Bits 2 and 3 are the bits OperatingMode uses to choose horizontal or vertical tracking.
        /// </summary>
        public bool TrackingAOnly
        {
            get { return ((_status & 0x00000004u) != 0); }
        }

        public bool TrackingBOnly
        {
            get { return ((_status & 0x00000008u) != 0); }
        }

        public bool AutoRanging
        {
            get { return ((_status & 0x00000010u) != 0); }
        }

        public bool UnderReading
        {
            get { return ((_status & 0x00000020u) != 0); }
        }

        public bool OverReading
        {
            get { return ((_status & 0x00000040u) != 0); }
        }

        /// <summary>
        /// The channel flags sit in bits 16 to 21. For example, 0x00050001 has bits 0, 16 and 18
        /// set, so Tracking, ChannelAConnected and ChannelAEnabled are true and every other flag is
        /// false.
        /// </summary>
        public bool ChannelAConnected
        {
            get { return ((_status & 0x00010000u) != 0); }
        }

        public bool ChannelBConnected
        {
            get { return ((_status & 0x00020000u) != 0); }
        }

        public bool ChannelAEnabled
        {
            get { return ((_status & 0x00040000u) != 0); }
        }

        public bool ChannelBEnabled
        {
            get { return ((_status & 0x00080000u) != 0); }
        }

        public bool ChannelAClosedLoop
        {
            get { return ((_status & 0x00100000u) != 0); }
        }

        public bool ChannelBClosedLoop
        {
            get { return ((_status & 0x00200000u) != 0); }
        }


        #endregion

        #region Fields

        /// <summary>
        /// Raw status word. Every flag property and OperatingMode decode it again on each read;
        /// nothing is cached.
        /// </summary>
        uint            _status;
        HVPosition      _circlePosition;
        TIAReading      _reading;
        double          _circleDiameter;
        /// <summary>
        /// In this code it is set only by the copy constructor; the default constructor sets it
        /// false.
        /// </summary>
        bool            _valid;

        #endregion
    }
    #endregion
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region ManagedNanoTrakStatusUpdateRelay

    /// <summary>
    ///
    /// <para>ManagedNanoTrakStatusUpdateRelay</para>
    ///
    /// <para>Converts Native Status Update Callback calls into managed Status Update Callback calls</para>
    ///
    /// </summary>
    public class ManagedNanoTrakStatusUpdateRelay
       : IDisposable
    {
        #region Delegate declarations 
      
        public unsafe delegate void CallbackDelegateNative(void* param, std.NativeStatusData* status);

        /// <summary>
        /// The managed callback receives a NanoTrakStatus object in place of the native status
        /// pointer.
        /// </summary>
        public unsafe delegate void CallbackDelegateManaged(void* param, GenericNanoTrakCLI.NanoTrakStatus status);
        #endregion

        #region Construct/Destroy

        public ManagedNanoTrakStatusUpdateRelay()
        {

        }
        #endregion

        #region Methods

        private void Clean()
        {
            ReleaseCallback();
        }

        /// <summary>
        /// Uses the same guard as the error relay: _Callback is nulled before Free, so repeated
        /// calls never free the handle twice.
        /// </summary>
        private void ReleaseCallback()
        {
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseCallback();
            }
        }
        #endregion
        #region Data members

        System.Runtime.InteropServices.GCHandle _GCH;

        CallbackDelegateManaged _Callback;
        #endregion
        #region Generated:

        /// <summary>
        /// Explicit disposal releases the callback and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
                        Dispose(true);
                        GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region NanoTrakStatusEventArgs

    /// <summary>
    ///
    /// <para>NanoTrakStatusEventArgs</para>
    ///
    /// <para>Contains the NanoTrak status in a CLI friendly format.</para>
    ///
    /// </summary>
    public class NanoTrakStatusEventArgs
       : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Stores the reference as given; null is accepted and Status then returns null.
        /// </summary>
        public NanoTrakStatusEventArgs(NanoTrakStatus status)
        {
            _status = status;
        }
        #endregion

        #region Properties

        public NanoTrakStatus Status
        {
            get { return _status; }
        }
        #endregion

        #region Fields

        NanoTrakStatus _status;

        #endregion
    }
    #endregion
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region SetTrackingModeFunction

    /// <summary>
    ///
    /// <para>SetTrackingModeFunction</para>
    ///
    /// <para>A function to change the tracking mode of the NanoTrak controller.</para>
    ///
    /// </summary>
    public class SetTrackingModeFunction
       : DeviceManagerCLI.FunctionActors.FunctionParameterEnumDefinition<ISetTrackingModeFunction, NanoTrakStatus.OperatingModes>
    {
        #region Constructors

        public SetTrackingModeFunction(System.String shortName, System.String longName)
              : base(shortName, longName)

        {
            // Offers only the four modes the OperatingMode getter can decode. The display texts
            // differ in capitalisation from the enum's StringValue captions.
            Values.Add(NanoTrakStatus.OperatingModes.Tracking, "Tracking");
            Values.Add(NanoTrakStatus.OperatingModes.HorizontalTracking, "Horizontal Tracking");
            Values.Add(NanoTrakStatus.OperatingModes.VerticalTracking, "Vertical Tracking");
            Values.Add(NanoTrakStatus.OperatingModes.Latch, "Latch");
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads and writes go straight through to the parameter's Mode, with no check that the
        /// value is one of the entries in Values.
        /// </summary>
        public override NanoTrakStatus.OperatingModes GetValue(ISetTrackingModeFunction functionParameter)
        {
            return functionParameter.Mode;
        }

        public override void SetValue(ISetTrackingModeFunction functionParameter, NanoTrakStatus.OperatingModes value)
        {
            functionParameter.Mode = value;
        }
        #endregion
    }
    #endregion
}
