/*
 * Wraps native log records for managed callers. LogItem holds wrappers for a native item and its
 * output options, and its category properties read the first 64-bit word of the item and pass it
 * to Module1 functions before casting to an enum. LogCollector offers static calls that pass
 * logging masks to Module1 and a ProcessLogItems hook for derived collectors. LogEventRelay keeps
 * a callback delegate with a GCHandle and frees the handle when disposed. std.NativeBuffer is a
 * 24-byte sequential struct with static copy and release helpers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.DeviceManagerCLI {
    #region LogItem

    public partial class LogItem : IDisposable
    {
        // Internal types
        protected class LogItemPtr : NativeStructWrapper
        {
            /// <summary>
            /// Adds only a constructor that hands the raw pointer to NativeStructWrapper.
            /// </summary>
            public unsafe LogItemPtr(std.NativeStructData* ptr) : base(ptr) { }
        }

        #region Private members

        /// <summary>
        /// Wraps the native log item; every category property dereferences it.
        /// </summary>
        private LogItem.LogItemPtr			_nativePtr;
        /// <summary>
        /// Wraps the native output options; it is released together with the item wrapper.
        /// </summary>
        private LoggingOutputOptionsPtr		_nativePtr2;

        #endregion Private members

        #region Construction

        /// <summary>
        /// Both pointers are stored as given, with no checks made here.
        /// </summary>
        public unsafe LogItem(std.NativeStructData* pItem, std.NativeOptionsData* pOptions)
        {
            _nativePtr = new LogItemPtr(pItem);
            _nativePtr2 = new LoggingOutputOptionsPtr(pOptions);
        }

        #endregion Construction

        #region Destruction
        void privateDispose() {
            // The ?. calls skip a wrapper that is null.
            _nativePtr?.Dispose();
            _nativePtr2?.Dispose();
        }

        #endregion Destruction

        #region Public properties

        public unsafe EventCatagory Catagory
        {
            // Reads the first 64-bit word of the native item, passes it to Module1.dny, and casts
            // the result to EventCatagory.
            get { return (EventCatagory)Module1.dny(*(long*)_nativePtr.Ptr()); }
        }

        public unsafe string CatagoryString
        {
            get
            {
                EventCatagory originalCatagory = (EventCatagory)Module1.dny(*(long*)_nativePtr.Ptr());
                // Computes the same category as Catagory and passes it to
                // EnumAttribute.GetStringValue.
                return EnumAttribute.GetStringValue(originalCatagory);
            }
        }

        public unsafe EventCatagory LogType
        {
            get
            {
                ExtendedLoggingCatagory extCatagory = (ExtendedLoggingCatagory)Module1.doa(*(long*)_nativePtr.Ptr());
                // The number returned by Module1.doa is reused as an EventCatagory; for example, a
                // value that exists only in ExtendedLoggingCatagory fails the check below and is
                // reported as Abort.
                EventCatagory logType = (EventCatagory)extCatagory;
                if (!Enum.IsDefined(logType.GetType(), logType)) // Hack to cast EventCatagory Abort to ExtendedLoggingCatagory Abort
                {
                    logType = EventCatagory.Abort;
                }
                return logType;
            }
        }

        public unsafe ExtendedLoggingCatagory? ExtendedLogType
        {
            get
            {
                ExtendedLoggingCatagory extCatagory = (ExtendedLoggingCatagory)Module1.doa(*(long*)_nativePtr.Ptr());
                // Unlike LogType, an undefined value yields null here rather than a fallback.
                if (Enum.IsDefined(extCatagory.GetType(), extCatagory))
                {
                    return extCatagory;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion Public properties

        // Destructors
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing is released.
            if (disposing)
            {
                privateDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize tells the runtime not to run a finalizer after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }

    #endregion LogItem

    #region LogCollector

    public abstract partial class LogCollector : IDisposable
    {
        private LoggingOutputOptionsPtr _pOptions;
        private LogEventRelay _managedLogEventRelay;

        public static void SetMasks(uint loggingMask, uint outputDebugStringMask)
        {
            // Static: both masks go straight to Module1.dob without needing a collector instance.
            Module1.dob(loggingMask, outputDebugStringMask);
        }

        public static void StartLogging(uint loggingMask, uint outputDebugStringMask)
        {
            // Static: both masks go straight to Module1.dod.
            Module1.dod(loggingMask, outputDebugStringMask);
        }

        /// <summary>
        /// The base version ignores the list and returns false; derived collectors override it.
        /// </summary>
        protected virtual bool ProcessLogItems(List<LogItem> logItems)
        {
            return false;
        }

        // Destructors
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                privateDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion LogCollector

    #region LogEventRelay

    public class LogEventRelay : IDisposable
    {
        /// <summary>
        /// The managed and native callback types have the same signature: an owner pointer and a
        /// native buffer.
        /// </summary>
        public unsafe delegate void CallbackDelegateManaged(void* owner, std.NativeBuffer* logOP);

        public unsafe delegate void CallbackDelegateNative(void* owner, std.NativeBuffer* logOP);

        private CallbackDelegateManaged _Callback;
        private GCHandle _GCH;

        private void ReleaseCallback()
        {
            // _Callback is cleared before Free, so a second call skips Free, which would throw on
            // a handle that was already freed.
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        // Destructors
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion LogEventRelay
}

#region std

namespace std
{
    // Types

    [NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct NativeBuffer
    {
        // Fields
        private long state;

        /// <summary>
        /// Declares one long field, but StructLayout pads the struct to 24 bytes.
        /// </summary>
        [SpecialName]
        public static unsafe void CopyFrom(NativeBuffer* destination, NativeBuffer* source)
        {
            // Passes the destination first and the source second to Module1.cky.
            Module1.cky(destination, source);
        }

        [SpecialName]
        public static unsafe void Release(NativeBuffer* buffer)
        {
            // Passes the buffer pointer to Module1.ckb.
            Module1.ckb(buffer);
        }
    }
}

#endregion std
