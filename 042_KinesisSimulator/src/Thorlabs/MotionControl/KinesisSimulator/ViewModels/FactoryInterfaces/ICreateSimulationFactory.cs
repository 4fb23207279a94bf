/*
 * Declares building a device view model from either a list of long values or a loaded
 * XmlSimulation.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces
{
    public interface ICreateSimulationFactory
    {
        GenericDeviceViewModel CreateSimulation(List<long> devices);
        GenericDeviceViewModel CreateSimulation(XmlSimulation xmlSimulation);
    }
}
