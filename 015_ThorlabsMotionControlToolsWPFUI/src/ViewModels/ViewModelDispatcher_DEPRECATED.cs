/*
 * Wraps the WPF Dispatcher of the thread that constructs it and runs actions on that thread. Each
 * method first checks whether the caller is already on that thread and, if so, runs the action
 * inline. Otherwise it marshals the action at DataBind priority: synchronously for Execute and
 * queued for the BeginInvoke variants. BeginInvokeOnce also keeps a locked list of IDs so that
 * only one queued action per ID is pending at a time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Threading;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    [Obsolete("Please try not to use this outside the Kinesis application. Instead, use a WPF dispatcher instance i.e., Dispatcher.CurrentDispatcher", error: false)]
    public class ViewModelDispatcher_DEPRECATED
    {
        public Dispatcher Dispatcher { get ; }
        public ViewModelDispatcher_DEPRECATED()
        {
            // Captures the dispatcher of the creating thread, so the instance must be created on
            // the UI thread it is meant to target.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Execute(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.DataBind, action);
            }
        }

        public void BeginInvoke(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, action);
            }
        }

        public void BeginInvoke(Action action, Action callback)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
                // The callback runs after the action on the same thread, either inline or inside
                // the one queued delegate.
                callback();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                {
                    action();
                    callback();
                }));
            }
        }

        private readonly List<string> _activeList = new List<string>();
        /// <summary>
        /// Returns false when an action with the same ID is already queued. For example, two calls
        /// with id "refresh" from a worker thread before the first runs queue one action, and the
        /// second call returns false. On the dispatcher thread the action runs at once and returns
        /// true without touching the list.
        /// </summary>
        public bool BeginInvokeOnce(string id, Action action, Action callback)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
                callback?.Invoke();
                return true;
            }
            lock (_activeList)
            {
                if (_activeList.Contains(id)) return false;
                _activeList.Add(id);
            }
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    // The callback runs and the ID is released even if the action throws, so a
                    // failing action does not block later calls with that ID.
                    callback?.Invoke();
                    lock (_activeList)
                    {
                        if (_activeList.Contains(id))
                            _activeList.Remove(id);
                    }
                }
            }));
            return true;
        }
    }
}
