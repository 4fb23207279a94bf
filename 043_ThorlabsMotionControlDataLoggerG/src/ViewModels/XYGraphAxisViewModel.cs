/*
 * Draws the graph's zero axes as at most two segments: a horizontal one at y=0 from XStart to XEnd
 * and a vertical one at x=0 from YStart to YEnd. Each Update method always sets the end, sets
 * start and visibility only when given, and then rebuilds the segments. Omitted arguments keep
 * their previous values, which start at 0 and false, so nothing is drawn until a show flag is
 * passed as true.
 */
using Thorlabs.MotionControl.DataLogger.Graphing.Model;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class XYGraphAxisViewModel : XYGraphLinesViewModel
    {   
        #region Constructor
        public XYGraphAxisViewModel(string name) : base(name, false)
        {
            
        }

        #endregion 
        
        #region Public Properties

        public double XStart { get; private set; }
        
        public double XEnd { get; private set;}

        public double YStart { get; private set;}

        public double YEnd { get; private set;}

        public bool XShow { get; private set; }

        public bool YShow { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// For example, UpdateX(3, true, -2) followed by UpdateX(5) draws the x axis from -2 to 5.
        /// </summary>
        public void UpdateX(double xEnd, bool? xShow = null, double? xStart = null)
        {
            XEnd = xEnd;
            
            if (xStart != null)
            {
                XStart = xStart.Value;
            }
            
            if (xShow != null)
            {
                XShow = xShow.Value;   
            }
            BuildAxis();
        }

        public void UpdateY(double yEnd, bool? yShow = null, double? yStart = null)
        {
            YEnd = yEnd;

            if (yStart != null)
            {
                YStart = yStart.Value;
            }

            if (yShow != null)
            {
                YShow = yShow.Value;
            }

            BuildAxis();
        }

        public void UpdateXY(double xEnd, double yEnd, bool? xShow = null, bool? yShow = null, double? xStart = null, double? yStart = null)
        {
            XEnd = xEnd;
            YEnd = yEnd;

            if (yStart != null)
            {
                YStart = yStart.Value;
            }

            if (yShow != null)
            {
                YShow = yShow.Value;
            }


            if (xStart != null)
            {
                XStart = xStart.Value;
            }

            if (xShow != null)
            {
                XShow = xShow.Value;
            }

            BuildAxis();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clears and re-adds the segments under the list lock, so repeated calls never pile up
        /// lines. It then raises RebuildData with no payload, and listeners fetch the new segments
        /// through CloneData.
        /// </summary>
        private void BuildAxis()
        {   
            lock (Lines)
            {
                Lines.Clear();
                
                if (XShow)
                {
                    Lines.Add(new LineDefinition(XStart, 0, XEnd, 0));
                }
                if (YShow)
                {
                    Lines.Add(new LineDefinition(0, YStart, 0, YEnd));
                }
            }
            RaiseUpdate(new LineCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.RebuildData));
        }
        #endregion
    }
}
