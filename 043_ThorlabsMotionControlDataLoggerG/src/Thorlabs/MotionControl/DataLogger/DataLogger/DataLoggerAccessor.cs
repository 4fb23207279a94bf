/*
 * Holds an ordered list of titled columns, each a function that reads one value from an item. It
 * joins those values with Separator into a row or a title line, and checks a loaded title line
 * against the columns. The order of AddActor calls sets the column order, and Separator defaults
 * to a tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Thorlabs.MotionControl.DataLogger.DataLogger
{
    public class DataLoggerAccessor<T> where T : class, IIndexedItem
    {
        /// <summary>
        /// Titles must be unique; a duplicate returns false and leaves the list unchanged.
        /// </summary>
        public bool AddActor(string title, Func<T, Object> actor)
        {
            if (_dataAccessors.Any(item => item.Title == title))
                return false;
           _dataAccessors.Add(new DataAccessor(title,actor));
            return true;
        }

        public bool RemoveActor(string title)
        {
            var item = _dataAccessors.FirstOrDefault(accessor => accessor.Title == title);
            if (item != null)
            {
                _dataAccessors.Remove(item);
                return true;
            }
            return false;
        }

        public int IndexOf(string title)
        {
            return _dataAccessors.FindIndex(item => item.Title == title);
        }

        public string Title(int n)
        {
            // Indexes the list directly, so an out-of-range n throws, whereas Value(obj, index)
            // returns null instead.
            return _dataAccessors[n].Title;
        }

        public Object Value(T obj, string title)
        {
            var item = _dataAccessors.FirstOrDefault(accessor => accessor.Title == title);
            if (item == null)
                return null;
            return item.Actor(obj);
        }

        public Object Value(T obj, int index)
        {
            if (index < 0 || index >= _dataAccessors.Count)
                return null;
            
            return _dataAccessors[index].Actor(obj);
        }

        public int ElementCount {get { return _dataAccessors.Count; }}

        public string Separator { get; set; }

        private class DataAccessor
        {
            public DataAccessor(string title, Func<T, Object> actor)
            {
                Title = title;
                Actor = actor;
            }

            public string Title { get; private set; }

            public Func<T, Object> Actor { get; private set; }
        }

        private readonly List<DataAccessor> _dataAccessors = new List<DataAccessor>();
        /// <summary>
        /// Protected, so a subclass must create the accessor and register its columns.
        /// </summary>
        protected DataLoggerAccessor()
        {
            Separator = "\t";
        }
        /// <summary>
        /// Columns "Time" and "Pos" with a tab separator give "Time\tPos". At least one column is
        /// needed, because removing the trailing separator from an empty builder throws.
        /// </summary>
        public string BuildTitles()
        {
            var sb = new StringBuilder();
            
            foreach (var item in _dataAccessors)
            {
                sb.Append(item.Title);
                sb.Append(Separator);
            }

            var sepcount = Separator.Length;

            sb.Remove(sb.Length - sepcount, sepcount);

            return sb.ToString();
        }

        /// <summary>
        /// Each title in the line must match the registered column at the same position. Extra
        /// titles fail, but a line with fewer titles passes, and empty entries are dropped before
        /// comparing.
        /// </summary>
        public bool ConfirmTitles(string source)
        {
            var segment = source.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < segment.Length; i++)
            {
                if (i >= _dataAccessors.Count || segment[i] != _dataAccessors[i].Title)
                    return false;
            }
            return true;
        }

        public string BuildValues(T item)
        {
            var sb = new StringBuilder();
            foreach (var c_item in _dataAccessors)
            {
                // Each value goes in through its ToString, and a null value leaves an empty field
                // between separators.
                sb.Append(c_item.Actor(item));
                sb.Append(Separator);
            }
            var sepcount = Separator.Length;

            sb.Remove(sb.Length - sepcount, sepcount);
            return sb.ToString();
        }
    }
}
