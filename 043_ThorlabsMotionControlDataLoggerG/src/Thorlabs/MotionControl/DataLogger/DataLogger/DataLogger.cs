/*
 * A non-generic base that gives the loggers property-change notification and defines the mode that
 * decides what happens once MaxReadings is reached.
 */
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DataLogger.DataLogger
{
    public class DataLogger:ObservableObject
    {
        public DataLogger()
        {

        }

        #region Enums
        
        public enum MaxReadingModes
        {
            // ReSharper disable once InconsistentNaming
            [StringValueAttribute("Stop logging")]
            Stop,
            [StringValueAttribute("Keep latest")]
            RemoveFirst
        }
        #endregion
    }
}
