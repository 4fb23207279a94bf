namespace Thorlabs.MotionControl.GenericNanoTrakUI.Model
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a <see cref="RollingAverage"/> of a series of double values.
    /// </summary>
    public class RollingAverage
    {
        /// <summary>
        /// Oldest values sit at the front, and the window holds at most _size values after each
        /// AddValue.
        /// </summary>
        readonly List<double> _data = new List<double>();
        private double _average;
        private int _size;

        /// <summary>
        /// Initializes a new instance of the <see cref="RollingAverage"/> class.
        /// </summary>
        /// <param name="size">The rolling average size.</param>
        public RollingAverage(int size)
        {
            _size = size;
        }

        /// <summary>
        /// Resets the buffer by clearing out all values.
        /// </summary>
        public void Reset()
        {
            _data.Clear();
        }

        /// <summary>
        /// Sets the size of the buffer.
        /// </summary>
        /// <param name="size">The size.</param>
        public void SetBufferSize(int size)
        {
            _size = size;
            // When the window shrinks, the oldest values are dropped and the average is fully
            // recomputed. Growing the window keeps the current average.
            if (_size < _data.Count) // remove overflow data
            {
                _data.RemoveRange(0, _data.Count - _size);
                UpdateAverage();
            }
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="d">The d.</param>
        public void AddValue(double d)
        {
            int count = _data.Count;
            _data.Add(d);
            if (count == 0) // no data yet
            {
                _average = d;
                return;
            }

            // While the window is still filling, the mean is updated incrementally, e.g. mean 4
            // over 2 values plus 7 gives (8+7)/3 = 5.
            if (count < _size)
            {
                _average = (_average * count + d) / (count + 1);
                return;
            }

            // The list can hold more than _size values after the window was shrunk through the
            // field alone, so the extras at the front are trimmed first.
            if (count > _size) // remove overflow data
            {
                _data.RemoveRange(0, count - _size);
            }

            var first = _data.First();
            // Once full, the oldest value is swapped out for the new one, e.g. size 3, mean 5,
            // oldest 3, new 9 gives (15-3+9)/3 = 7.
            _average = (_average * count - first + d) / count;

            _data.RemoveAt(0);
        }

        /// <summary>
        /// Gets the average.
        /// </summary>
        /// <value>
        /// The <see cref="double"/> containing the stored average value.
        /// </value>
        public double Average => _average;

        /// <summary>
        /// Updates the stored average.
        /// </summary>
        /// <remarks>
        /// This method is expensive and should be called only when required. 
        /// It performs a full summation and division.
        /// </remarks>
        private void UpdateAverage()
        {
            // A Reset is not followed by this recompute, so Average keeps the last value until a
            // new one is added.
            _average = _data.AsEnumerable().Aggregate(0.0, (i, a) => { return a + i; }) / _data.Count;
        }
    }
}
