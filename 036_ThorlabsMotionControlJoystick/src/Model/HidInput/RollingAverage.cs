/*
 * Keeps the last N decimal values and a running sum, so the average costs one division instead of
 * a pass over the buffer. Once the buffer is full, each new value replaces the oldest one, and
 * shrinking the size trims the oldest values and recomputes the sum.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RollingAverage
    {
        private decimal _sum;
        private int _size;
        private int _currentSize;
        /// <summary>
        /// Only stored here and set back to 0 by Reset; nothing in this class reads it.
        /// </summary>
        public int Sign { get; set; }
        private readonly List<decimal> _data = new List<decimal>();

        public RollingAverage(int size)
        {
            Sign = 0;
            _size = size;
            _currentSize = 0;
        }

        public void SetBufferSize(int size)
        {
            _size = size;
            if (_size < _data.Count)
            {
                // Drops the oldest values. For example, with five held and a new size of 3, the
                // first two are removed and the sum is rebuilt from the last three. A larger size
                // trims nothing and lets the window grow as values arrive.
                _data.RemoveRange(0, _data.Count - _size);
                _currentSize = _data.Count;
                UpdateSum();
            }
        }

        /// <summary>
        /// Size 3, adding 1, 2, 3 gives sum 6 and average 2; adding 4 then gives 6 + 4 - 1 = 9 and
        /// average 3. A size of zero or less still keeps one value.
        /// </summary>
        public void AddValue(decimal value)
        {
            _data.Add(value);
            if (0 == _currentSize)
            {
                _sum = value;
                _currentSize = 1;
            }
            else if (_currentSize < _size)
            {
                _sum += value;
                _currentSize += 1;
            }
            else
            {
                var oldValue = _data.First();
                _sum = _sum + value - oldValue;
                _data.RemoveAt(0);
            }
        }

        public void Reset()
        {
            Sign = 0;
            if (_currentSize > 0)
            {
                _data.Clear();
                _currentSize = 0;
                _sum = 0;
            }
        }

        public decimal Average
        {
            get
            {
                // An empty buffer averages to 0 rather than dividing by zero.
                return (_currentSize > 0) ? (_sum / _currentSize) : 0;
            }
        }

        private void UpdateSum()
        {
            // A full recount, used only after trimming, where the running sum no longer matches
            // the data.
            _sum = _data.AsEnumerable().Aggregate(0.0M, (a, i) => a + i);
        }
    }
}
