/*
 * Keeps a single stack of cleanup handlers that run when the application domain unloads or the
 * process exits. The static constructor creates the lock and then the one instance. The instance
 * constructor subscribes SingletonDomainUnload to both shutdown events. AddHandler pushes handlers
 * and SingletonDomainUnload invokes them, and both hold the same lock, so pushing and invoking
 * never overlap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CrtImplementationDetails
{   
    internal class ModuleUninitializer : System.Collections.Stack
    {        
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so no handler can be pushed while the
        /// stack is being walked.
        /// </summary>
        private static object @lock;
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// Add handlers used for cleaning up native resources during process 
        /// shutdown.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // lockTaken becomes true only once the monitor is acquired, so the finally block
                // exits only a lock that was actually taken.
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the delegate ahead of time so it can be invoked at shutdown without
                // further preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            // Set before the instance is built, so @lock exists before any caller can reach
            // AddHandler through _ModuleUninitializer.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate serves both DomainUnload and ProcessExit.
            System.EventHandler handler = new System.EventHandler(SingletonDomainUnload);
            System.AppDomain.CurrentDomain.DomainUnload += handler;
            System.AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        [System.Security.SecurityCritical]
        private void SingletonDomainUnload(object source, System.EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // A Stack enumerates from its top, so handlers run in reverse order of
                // registration: the last one added runs first.
                foreach (System.EventHandler eventHandler in this)
                {
                    eventHandler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }
    }
}
