namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    using System.Windows;

    using Thorlabs.MotionControl.DataLogger.Graphing.Model;
    using Thorlabs.MotionControl.Tools.WPF;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface for the ViewModel components that make up the data being maintained and plotted on the graphing window, 
    /// The core data is held as a list of points, and this is up to implementing classes to populate. It is recommended that 
    /// the data maintans consistency between the internal structure and the GraphDataPointsList, but not sure how to enforce that.
    /// Use the Raise* commands to ensure updates to the graph.
    /// </summary>
    public abstract class XYGraphSourceViewModel : ObservableObject
    {
        /// <summary>
        /// Lightweight event that is fired when specific updates to the data have been performed.
        /// This allows a more streamlined graph update rather than relying on a full data 
        /// rebuild each time the data is changed.
        /// </summary>
        public event EventHandler<DataSourceEventArgs> SourceUpdateEvents;

        /// <summary>
        /// Arguments for the data source event handler.
        /// Gives information about what has changed in the source data so 
        /// that updates to the graph can be performed efficiently.
        /// </summary>
        public class DataSourceEventArgs : EventArgs
        {
            /// <summary>
            /// Each value tells a listener how much of the graph to redo, from a restyle only
            /// (CosmeticChange) up to a full rebuild from source (RebuildData).
            /// </summary>
            public enum EventType
            {
                CosmeticChange,
                RebuildData,
                AddData,
                RemoveData,
                ClearData
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DataSourceEventArgs"/> class.
            /// </summary>
            /// <param name="updateEventType">Event type update.</param>
            /// <param name="data">Data item that the action concerns.</param>
            /// <param name="index">Position in the list for adding/removing items.</param>
            public DataSourceEventArgs(EventType updateEventType, XYGraphItemViewModel data = null, int index = -1)
            {
                UpdateEventType = updateEventType;
                Data = data;
                Index = index;
            }

            /// <summary>
            /// Gets the index.
            /// </summary>
            public int Index { get; private set; }

            /// <summary>
            /// Gets the data to be added / removed as part of the eveng.
            /// </summary>
            public XYGraphItemViewModel Data { get; private set; }

            /// <summary>
            /// Gets the update event type.
            /// </summary>
            public EventType UpdateEventType { get; private set; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XYGraphSourceViewModel"/> class.
        /// </summary>
        protected XYGraphSourceViewModel()
        {
            // Unit scale factor and zero intercept are the neutral defaults, so plotting with
            // nothing set leaves the data unchanged.
            DataSource = new List<XYGraphItemViewModel>();
            XYScaleFactor = new Point(1, 1);
            XYScale = new Point(1, 1);
            XYIntercept = new Point(0, 0);
        }

        /// <summary>
        /// Gets the data that makes up the graph.
        /// </summary>
        public List<XYGraphItemViewModel> DataSource { get; private set; }

        /// <summary>
        /// Gets a point corresponding to the offset required when calculating position based on the data.
        /// </summary>
        public Point XYIntercept { get; private set; }

        /// <summary>
        /// Gets a point corresponding to the X and Y scaling to apply after all other calculations have been made.
        /// This can be used to convert units during post-processing in a high efficiency manner.
        /// </summary>
        public Point XYScale { get; private set; }

        /// <summary>
        /// Gets a point representing a temporary offset to the chart, for cosmetic interpretation of the results only and 
        /// is not associated directly to the data held in the source. This can be used for paining and other operations.
        /// </summary>
        public Point XYInterceptOffset { get; private set; }

        /// <summary>
        /// Gets a point corresponding to the X and Y scaling to apply when painting the graph.
        /// This is not associated directly to the data held in the source, but to allow for 
        /// cosmetic change in the way the graph is plotted (i.e. stretching out the data).
        /// </summary>
        public Point XYScaleFactor { get; private set; }

        /// <summary>
        /// Gets the physical units for presentation to errors on the X axis.
        /// </summary>
        public string XAxisUnits { get; private set; }

        /// <summary>
        /// Gets the physical units for presentation to errors on the Y axis.
        /// </summary>
        public string YAxisUnits { get; private set; }

        /// <summary>
        /// Gets the text formatter for the X axis of the graph.
        /// </summary>
        public ITextItemFormatter XTextItemFormatter { get; private set; }

        /// <summary>
        /// Gets the text formatter for the Y axis of the graph.
        /// </summary>
        public ITextItemFormatter YTextItemFormatter { get; private set; }

        /// <summary>
        /// Set the characteristics of the scaling when dealing with data, so intercept and 
        /// scale values need to be updated and then used to transfor the data point coordinates.
        /// Raises an update event for rebuild of data if something has changed.
        /// </summary>
        /// <param name="intercept">(optional) Value to apply to X and Y data.</param>
        /// <param name="scale">(optional) Scaling factors for X and Y data from data to chart.</param>
        /// <param name="interceptOffset">(optional) Value to apply to X and Y data.</param>
        /// <param name="scaleFactor">(optional) Scaling factors for X and Y data from data to chart.</param>
        public void SetScaleAndIntercept(Point? intercept = null, Point? scale = null, Point? interceptOffset = null, Point? scaleFactor = null)
        {
            // Null means nothing was passed in, and no event is raised in that case.
            DataSourceEventArgs.EventType? updateMode = null;
            if (interceptOffset != null)
            {
                XYInterceptOffset = interceptOffset.Value;
                updateMode = DataSourceEventArgs.EventType.CosmeticChange;
            }

            if (scaleFactor != null)
            {
                XYScaleFactor = scaleFactor.Value;
                updateMode = DataSourceEventArgs.EventType.CosmeticChange;
            }

            // Intercept and scale are checked after the cosmetic values so that RebuildData
            // overrides CosmeticChange when both kinds are passed, since a rebuild also covers the
            // cosmetic change.
            if (intercept != null)
            {
                XYIntercept = intercept.Value;
                updateMode = DataSourceEventArgs.EventType.RebuildData;
            }

            if (scale != null)
            {
                XYScale = scale.Value;
                updateMode = DataSourceEventArgs.EventType.RebuildData;
            }

            if (updateMode != null)
            {
                // Only one event is raised per call, whatever the number of values changed.
                RaiseGraphEvent(new DataSourceEventArgs(updateMode.Value));
            }
        }

        /// <summary>
        /// Set the units for use in auto-labelling of the axes. If there has been a change, then update the graph.
        /// </summary>
        /// <param name="xUnits">X units.</param>
        /// <param name="yUnits">Y units.</param>
        public bool SetUnits(string xUnits, string yUnits)
        {
            // The comparison is made before assigning so that the result reports a real change. No
            // event is raised here, so the caller must act on a true result.
            var retVal = XAxisUnits != xUnits || YAxisUnits != yUnits;

            XAxisUnits = xUnits;
            YAxisUnits = yUnits;

            return retVal;
        }

        /// <summary>
        /// Sets the text formatters for the graph - i.e. which values used when doing string formatting / conversions.
        /// </summary>
        /// <param name="xFormatter">The horizontal axis formatter.</param>
        /// <param name="yFormatter">The vertical axis formatter.</param>
        public void SetTextFormatters(ITextItemFormatter xFormatter = null, ITextItemFormatter yFormatter = null)
        {
            bool isChanged = false;

            // A null argument leaves that formatter as it is, so this method cannot reset a
            // formatter to null.
            if (xFormatter != null)
            {
                XTextItemFormatter = xFormatter;
                isChanged = true;
            }

            if (yFormatter != null)
            {
                YTextItemFormatter = yFormatter;
                isChanged = true;
            }

            // Fire the update event if any formatter was changed
            if (isChanged)
            {
                RaiseGraphEvent(new DataSourceEventArgs(DataSourceEventArgs.EventType.CosmeticChange));
            }
        }

        /// <summary>
        /// Add another data source to the graph viewer. Update the list of viewable items.
        /// </summary>
        /// <param name="dataSource">Data Source to add.</param>
        public void AddDataSource(XYGraphItemViewModel dataSource, int index = -1)
        {
            // The item is always appended to the end of the list. The index is only passed on in
            // the event arguments.
            DataSource.Add(dataSource);
            RaiseGraphEvent(new DataSourceEventArgs(DataSourceEventArgs.EventType.AddData, dataSource, index));
        }

        /// <summary>
        /// Remove data source from the graphing functionality.
        /// </summary>
        /// <param name="dataSource">Data source to remove.</param>
        public void RemoveDataSource(XYGraphItemViewModel dataSource)
        {
            // The event is raised even when the item was not in the list and nothing was removed.
            DataSource.Remove(dataSource);
            RaiseGraphEvent(new DataSourceEventArgs(DataSourceEventArgs.EventType.RemoveData, dataSource));
        }

        /// <summary>
        /// Raises a <see cref="DataSourceEventArgs" /> graph event with the given arguments.
        /// </summary>
        /// <param name="eventArgs">The <see cref="DataSourceEventArgs" />.</param>
        public void RaiseGraphEvent(DataSourceEventArgs eventArgs)
        {
            // With no subscribers the event is simply dropped.
            if (SourceUpdateEvents != null)
            {
                SourceUpdateEvents(this, eventArgs);
            }
        }
    }
}
