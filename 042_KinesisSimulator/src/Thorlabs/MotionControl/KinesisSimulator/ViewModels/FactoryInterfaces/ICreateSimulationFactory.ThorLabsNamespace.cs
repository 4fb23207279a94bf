/*
 * Declares a factory that builds a device view model either from a list of device IDs or from a
 * stored XmlSimulation description.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces
{
    public interface ICreateSimulationFactory
    {
        GenericDeviceViewModel CreateSimulation(List<long> devices);
        GenericDeviceViewModel CreateSimulation(XmlSimulation xmlSimulation);
    }
}
