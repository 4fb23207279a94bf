/*
 * Common base for graph items. It holds a name, a unit-scaling flag, and drawing style, which
 * defaults to black brushes, zero stroke thickness, a solid {1,0} dash array, and no fill or
 * closing. Subclasses report data changes to the view through GraphItemEvent by calling
 * RaiseUpdate.
 */
using System.Windows.Media;

using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public abstract class XYGraphItemViewModel : ObservableObject
    {
        public event System.EventHandler<Model.GraphItemEventArgs> GraphItemEvent;

        protected XYGraphItemViewModel(string name, bool usesUnitScaling)
        {
            Name            = name;
            UsesUnitScaling = usesUnitScaling;

            IsFilled        = false;
            IsClosed        = false;

            PlotColor       = new SolidColorBrush(Colors.Black);
            FillColor       = new SolidColorBrush(Colors.Black);

            StrokeThickness  = 0;
            StrokeDashArray = new DoubleCollection(new[] { 1.0, 0.0 });
        }

        public string Name { get; private set; }

        public Brush PlotColor { get; set; }

        public Brush FillColor { get; set; }

        public bool IsFilled { get; set; }

        public bool IsClosed { get; set; }

        public double StrokeThickness { get; set; }

        public DoubleCollection StrokeDashArray { get; set; }

        public bool UsesUnitScaling { get; set; }

        /// <summary>
        /// Invokes every handler synchronously on the calling thread and does nothing when there
        /// are no subscribers. Subclasses call it after releasing their data locks.
        /// </summary>
        public void RaiseUpdate(Model.GraphItemEventArgs graphItemEventArgs)
        {
            if (GraphItemEvent != null)
            {
                GraphItemEvent.Invoke(this, graphItemEventArgs);
            }
        }
    }
}
