/*
 * Generates the gridlines of either the major or the minor grid, chosen per instance, over the
 * stored X and Y ranges, on linear or log-decade spacing. Each Update method stores the new end
 * plus any given start or interval, then calls BuildGrid. BuildGrid clears Lines under its lock,
 * computes positions for each axis, adds a vertical segment spanning YStart..YEnd for each x
 * position and a horizontal segment spanning XStart..XEnd for each y position, and raises
 * RebuildData. Only a major grid hands back its positions, with x in V1 and y in V2. A minor grid
 * returns empty lists.
 */
using System.Collections.Generic;
using System.Linq;

using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class XYGraphGridViewModel : XYGraphLinesViewModel
    {
        #region Fields

        /// <summary>
        /// Offsets within one decade, added to each integer decade. Take(1) uses only the leading
        /// 0, so major log lines fall on whole numbers, while Take(9) adds all nine positions for
        /// the minor grid.
        /// </summary>
        private static readonly double[] _minorLines = new double[]{0, 0.301, 0.477, 0.602, 0.7, 0.778, 0.845, 0.903, 0.954};

        #endregion

        #region Constructor
        /// <summary>
        /// Whether the grid is major or minor, and which axes use log spacing, are fixed here and
        /// cannot change later.
        /// </summary>
        public XYGraphGridViewModel(string name, bool major, bool xLog = false, bool yLog = false)
            : base(name, false)
        {
            Major = major;

            XLog = xLog;
            YLog = yLog;
        }
        #endregion
        
        #region Public Properties

        public bool Major { get; private set; }
        
        // x Properties
        public double XStart { get; private set; }
        
        public double XEnd { get; private set; }

        // y Propertties
        public double YStart { get; private set; }

        public double YEnd { get; private set; }

        //x Interval Multiple - ie how many major grid lines, or where in relation to major grid lines (if any) find minor grid lines, not actual interval spacing
        public double XInterval { get; private set; }

        public double YInterval { get; private set; }

        //Follow log 10 rule
        public bool XLog { get; private set; }
        
        public bool YLog { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds both axes even though only x changed, and returns just the x positions. The
        /// list is empty for a minor grid.
        /// </summary>
        public List<double> UpdateX(double xEnd, double? xInterval = null, double? xStart = null)
        {
            XEnd = xEnd;
            
            if (xStart != null)
            {
                XStart = xStart.Value;
            }
            
            if (xInterval != null)
            {
                XInterval = xInterval.Value;   
            }
            return BuildGrid().V1;
        }

        /// <summary>
        /// Rebuilds both axes and returns just the y positions. The list is empty for a minor grid.
        /// </summary>
        public List<double> UpdateY(double yEnd, double? yInterval = null, double? yStart = null)
        {
            YEnd = yEnd;

            if (yStart != null)
            {
                YStart = yStart.Value;
            }

            if (yInterval != null)
            {
                YInterval = yInterval.Value;
            }

            return BuildGrid().V2;
        }

        public Pair<List<double>, List<double>> UpdateXY(double xEnd, double yEnd, double? xInterval = null, double? yInterval = null, double? xStart = null, double? yStart = null)
        {
            XEnd = xEnd;
            YEnd = yEnd;

            if (yStart != null)
            {
                YStart = yStart.Value;
            }

            if (yInterval != null)
            {
                YInterval = yInterval.Value;
            }

            if (xStart != null)
            {
                XStart = xStart.Value;
            }

            if (xInterval != null)
            {
                XInterval = xInterval.Value;
            }

            return BuildGrid();
        }
        #endregion
        
        #region Private Methods
        //creates a list of doubles withing the range of the start and end that decrement by the interval ie {1, 3, 5, ... } with interval == 2
        private static void BuildIntervals(double start, double end, double interval, List<double> steps)
        {
            if (interval > 0)
            {
                double step = 0;
                while (step < start)
                {
                    step += interval;
                }

                while (step <= end)
                {
                    steps.Add(step);
                    step += interval;
                }

                step = -interval;
                while (step > end)
                {
                    step -= interval;
                }

                while (step >= start)
                {
                    steps.Add(step);
                    step -= interval;
                }
            }
        }

        /// <summary>
        /// Walks integer decades upward from 0, starting at the first one not below start, and then
        /// downward from -1. Each decade adds its first minorLines offsets. Upward decades filter
        /// by end and downward decades filter by start. For example, start -1, end 1 and minorLines
        /// 1 give 0, 1, -1.
        /// </summary>
        private static void BuildLogIntervals(double start, double end, int minorLines, List<double> steps)
        {
            double count = 0;
            while (count < start)
            {
                count++;
            }

            while (count <= end)
            {
                //add the minor intervals to the count
                steps.AddRange(_minorLines.Take(minorLines).Select(item => item + count).Where(item => item <= end));
                count++;
            }

            count = -1;
            while (count > end)
            {
                count--;
            }

            while (count >= start)
            {
                //add the minor intervals to the count
                steps.AddRange(_minorLines.Take(minorLines).Select(item => item + count).Where(item => item >= start));
                count--;
            }
        }

        /// <summary>
        /// Fills the caller's list so BuildGrid can return the positions, then adds one vertical
        /// line per x position.
        /// </summary>
        private void BuildXAxisMajor(List<double> axisDefinitions, bool log)
        {
            //use either a logarithmic or a linear grid
            if (log)
            {
                BuildLogIntervals(XStart, XEnd, 1, axisDefinitions);
            }
            else
            {
                BuildIntervals(XStart, XEnd, XInterval, axisDefinitions);
            }

            foreach (var item in axisDefinitions)
            {
                Lines.Add(new LineDefinition(item, YStart, item, YEnd));
            }
        }

        /// <summary>
        /// Uses a local list, so the positions are drawn but never returned. The linear case uses
        /// the same XInterval that a major grid would.
        /// </summary>
        private void BuildXAxisMinor(bool log)
        {
            List<double> steps = new List<double>();

            //use either a logarithmic or a linear grid
            if(log)
            {
                BuildLogIntervals(XStart, XEnd, 9, steps);
            }
            else
            {
                BuildIntervals(XStart, XEnd, XInterval, steps);
            }

            foreach (var item in steps)
            {
                Lines.Add(new LineDefinition(item, YStart, item, YEnd));
            }
        }

        /// <summary>
        /// Fills the caller's list with y positions and adds one horizontal line per y position
        /// across the x range.
        /// </summary>
        private void BuildYAxisMajor(List<double> axisDefinitions, bool log)
        {
            if (log)
            {
                BuildLogIntervals(YStart, YEnd, 1, axisDefinitions);
            }
            else
            {
                BuildIntervals(YStart, YEnd, YInterval, axisDefinitions);
            }

            foreach (var item in axisDefinitions)
            {
                Lines.Add(new LineDefinition(XStart, item, XEnd, item));
            }
        }

        /// <summary>
        /// Works like BuildXAxisMinor, but for horizontal lines, using YInterval or all nine log
        /// offsets.
        /// </summary>
        private void BuildYAxisMinor(bool log)
        {
            List<double> steps = new List<double>();

            if (log)
            {
                BuildLogIntervals(YStart, YEnd, 9, steps);
            }
            else
            {
                BuildIntervals(YStart, YEnd, YInterval, steps);
            }

            foreach (var item in steps)
            {
                Lines.Add(new LineDefinition(XStart, item, XEnd, item));
            }
        }

        /// <summary>
        /// Uses the Lines list as the lock, matching CloneData in the base class, so readers never
        /// see a half-built grid. The event is raised only after the lock is released.
        /// </summary>
        private Pair<List<double>, List<double>> BuildGrid()
        {
            var axisDefinitions = new Pair<List<double>, List<double>> { V1 = new List<double>(), V2 = new List<double>() };
            
            lock (Lines)
            {
                Lines.Clear();
                if (Major)
                {
                    BuildXAxisMajor(axisDefinitions.V1, XLog);
                    BuildYAxisMajor(axisDefinitions.V2, YLog);
                }
                else
                {
                    BuildXAxisMinor(XLog);
                    BuildYAxisMinor(YLog);
                }
            }

            RaiseUpdate(new GraphItemEventArgs(GraphItemEventArgs.GraphItemUpdates.RebuildData, false));

            return axisDefinitions;
        }
        #endregion
    }
}
