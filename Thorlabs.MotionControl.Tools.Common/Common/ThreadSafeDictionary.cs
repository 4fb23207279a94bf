using System.Collections.Generic;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// A dictionary whose every access holds its lock.
    /// </summary>
    public class ThreadSafeDictionary<TKey, TValue>
    {
        private readonly object _lockObject = new object();
        private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            lock (_lockObject)
            {
                _dictionary[key] = value;
            }
        }

        public void Clear()
        {
            lock (_lockObject)
            {
                _dictionary.Clear();
            }
        }

        /// <summary>
        /// The entries, as a copy when copy is set; clear empties the dictionary afterwards.
        /// </summary>
        public Dictionary<TKey, TValue> GetCollection(bool copy, bool clear)
        {
            lock (_lockObject)
            {
                Dictionary<TKey, TValue> result = copy ? new Dictionary<TKey, TValue>(_dictionary) : _dictionary;
                if (clear)
                {
                    _dictionary = new Dictionary<TKey, TValue>();
                }
                return result;
            }
        }
    }
}
