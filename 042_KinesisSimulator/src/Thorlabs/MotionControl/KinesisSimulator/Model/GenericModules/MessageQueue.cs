/*
 * A thread-safe FIFO of strings with a wait handle, so a consumer can block until an item arrives.
 * AddItem enqueues and signals. WaitForNextItem returns an item at once if one is queued and
 * otherwise waits up to the timeout. CancelPending releases a waiter early.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class MessageQueue : IDisposable
    {
        private readonly Queue<string> _queue;
        /// <summary>
        /// Starts signalled, so the first wait returns at once even on an empty queue. Auto-reset
        /// means each Set releases one waiting thread.
        /// </summary>
        private readonly EventWaitHandle _waitHandle = new EventWaitHandle(true, EventResetMode.AutoReset);
        private readonly object _lockObject = new object();
        private bool disposed;

        #region Constructors
        public MessageQueue()
        {
            _queue = new Queue<string>();
        }
        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                _waitHandle.Dispose();
                disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }
        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }
        ~MessageQueue()
        {
            Dispose(false);
        }

        #endregion

        public void Clear()
        {
            lock (_lockObject)
            {
                _queue.Clear();
                // Reset together with the clear, so a signal left by earlier items does not wake a
                // waiter only to find nothing.
                _waitHandle.Reset();
            }
        }
        public int Count
        {
            get
            {
                lock (_lockObject)
                {
                    return _queue.Count;
                }
            }
        }

        public void CancelPending()
        {
            _waitHandle.Set();
        }

        /// <summary>
        /// Returns null when the queue is still empty after the wait, whether the wait timed out or
        /// was cut short by CancelPending. With pop false the item is only peeked and stays queued.
        /// </summary>
        public string WaitForNextItem(int timeout, bool pop)
        {
            if (Count > 0)
            {
                return GetNextItem(pop);
            }
            _waitHandle.WaitOne(timeout, false);
            if (Count > 0)
            {
                return GetNextItem(pop);
            }
            return null;
        }

        public string PopNextItem()
        {
            lock (_lockObject)
            {
                if (_queue.Count > 0)
                {
                    _waitHandle.Reset();
                    return _queue.Dequeue();
                }

                return null;
            }
        }

        public string GetNextItem(bool pop)
        {
            lock (_lockObject)
            {
                if (_queue.Count > 0)
                {
                    // Any read clears the signal, so a later wait blocks until AddItem runs again
                    // even if items remain; the Count check before waiting covers that case.
                    _waitHandle.Reset();
                    return pop ? _queue.Dequeue() : _queue.Peek();
                }

                return null;
            }
        }

        public void AddItem(string item)
        {
            lock (_lockObject)
            {
                _queue.Enqueue(item);
                _waitHandle.Set();
            }
        }
    }
}
