/*
 * Creates device simulations in one of two ways: by asking the user through a modal dialog tied to
 * the stored window, or directly from a saved XML description.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Views.Factories
{
    using System.Collections.Generic;
    using System.Windows;

    using Model.GenericModules;

    using ViewModels;
    using ViewModels.FactoryInterfaces;

    public class CreateSimulationFactory : ICreateSimulationFactory
    {
        private readonly Window _window;

        public CreateSimulationFactory(Window window)
        {
            this._window = window;
        }

        public GenericDeviceViewModel CreateSimulation(List<long> existingSimulations)
        {
            CreateSimulationViewModel vm = new CreateSimulationViewModel(existingSimulations);
            CreateSimulationView view = new CreateSimulationView(this._window, vm);

            bool? result = view.ShowDialog();

            // GetValueOrDefault(true) treats a null dialog result as confirmation, so only an
            // explicit false returns null without creating a simulation.
            if (result.GetValueOrDefault(true))
            {
                return vm.CreateSimulation();
            }

            return null;
        }

        /// <summary>
        /// No dialog is shown here; the static view model method builds the simulation from the XML
        /// data alone.
        /// </summary>
        public GenericDeviceViewModel CreateSimulation(XmlSimulation xmlSimulation)
        {
            return CreateSimulationViewModel.CreateSimulation(xmlSimulation);
        }
    }
}
