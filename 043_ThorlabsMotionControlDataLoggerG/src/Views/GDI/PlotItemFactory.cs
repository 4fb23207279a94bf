/*
 * Picks the GDI renderer whose type matches the concrete view model type. It checks data, line and
 * shape view models in that order and returns null for any other type.
 */
namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public static class PlotItemFactory
    {
        public static IRenderable CreatePlotItemDefinition(IGraphSurface graphSurface, ViewModels.XYGraphItemViewModel viewModel)
        {
            if (viewModel is ViewModels.XYBaseDataViewModel)
            {
                return new DataCollectionPlot(graphSurface, viewModel as ViewModels.XYBaseDataViewModel);
            }
            if (viewModel is ViewModels.XYGraphLinesViewModel)
            {
                return new LineCollectionPlot(graphSurface, viewModel as ViewModels.XYGraphLinesViewModel);
            }

            if ( viewModel is ViewModels.XYGraphShapeViewModel )
            {
                return new ShapeCollectionPlot(graphSurface, viewModel as ViewModels.XYGraphShapeViewModel);
            }

            // Callers must handle null for view model types that have no renderer here.
            return null;
        }
    }
}
