using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Model
{
    /// <summary>
    /// Class defining a basic sliding average filter
    /// </summary>
    public class RollingAverage
    {
        /// <summary>
        /// Fixed-size window average. Intended size is positive. With size 0, the average is
        /// computed over the values without dropping any.
        /// </summary>
        private double _average;
        private int _size;
        private List<double> _data = new List<double>();

        public RollingAverage(int size)
        {
            _size = size;
        }

        /// <summary>
        /// Update the size of the averaging filter
        /// If the new size is less than the original size of new values are added then
        /// the filter is initially updated
        /// </summary>
        /// <param name="size"></param>
        public void SetBufferSize(int size)
        {
            _size = size;
            // Shrinking drops the oldest values and recomputes. Growing keeps the data, and the
            // average adapts as values arrive.
            if (_size < _data.Count)
            {
                _data.RemoveRange(0, _data.Count - _size);
                UpdateAverage();
            }
        }

        /// <summary>
        /// Add a value to the averaging filter and update the sliding average
        /// If the filter is full the oldest filtered value is discarded and the
        /// new sliding average is calculated
        /// </summary>
        /// <param name="d">New value to add to the averaging filter</param>
        public void AddValue(double d)
        {
            int count = _data.Count;
            _data.Add(d);

            // The first value becomes the average directly.
            if (count == 0)
                _average = d;
            else if (count < _size)    // Use data until filled
                _average = (_average * count + d)/(count+1); // new avg = ((old_avg * count_orig) + data_new) / (count so far)
            else            // Filled buffer, so use moving average filter
            {
                double first = _data.First();   // Grab first element
                // Swaps the oldest value for the new one. Example: window [1,2,3] with average 2,
                // adding 6, gives (6 - 1 + 6) / 3 ≈ 3.67. Rounding drift builds up over long runs.
                _average = (_average*count - first + d)/(count);// new avg = (old_avg * count_orig - first_orig + last_new) / (count=orig)
                _data.RemoveAt(0);  // Remove first element
            }
        }

        /// <summary>
        /// Sliding average (rolling average) of the buffered data
        /// </summary>
        public double Average
        {
            get { return _average; }
        }


        /// <summary>
        /// Recalculate the average value of the currently buffered data
        /// </summary>
        private void UpdateAverage()
        {
            // Full recomputation used after the window shrinks. With no data this divides 0 by 0,
            // giving NaN.
            _average = _data.AsEnumerable().Aggregate(0.0, (i, a) => a + i) / (double)_data.Count;
        }
    }
}
