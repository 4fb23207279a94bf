using System.Collections.Generic;

namespace Thorlabs.MotionControl.Tools.Common
{
    public static class CollectionExtensions
    {
        public static void AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Copies the other entries into the dictionary, replacing those with the same key, and
        /// returns it.
        /// </summary>
        public static T MergeLeft<T, TKey, TValue>(this T dictionary, IDictionary<TKey, TValue> other) where T : IDictionary<TKey, TValue>
        {
            if (other != null)
            {
                foreach (KeyValuePair<TKey, TValue> pair in other)
                {
                    dictionary[pair.Key] = pair.Value;
                }
            }
            return dictionary;
        }

        public static bool IsLast<T>(this IList<T> list, T item)
        {
            return list.Count > 0 && EqualityComparer<T>.Default.Equals(list[list.Count - 1], item);
        }

        /// <summary>
        /// The text stored under key converted to T (invariant culture), or defaultValue when the key
        /// is absent.
        /// </summary>
        public static T GetValue<T>(this IDictionary<string, string> dictionary, string key, T defaultValue)
        {
            string text;
            if (dictionary == null || !dictionary.TryGetValue(key, out text))
            {
                return defaultValue;
            }
            return (T)System.Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
