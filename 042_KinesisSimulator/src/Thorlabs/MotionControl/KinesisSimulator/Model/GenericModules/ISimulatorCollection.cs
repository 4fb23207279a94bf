using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Interface defining the base requirements of a device collection to be shown in the UI
    /// </summary>
    public partial interface ISimulatorCollection
    {
        /// <summary>
        /// Raised when the number/type/status, of the objects changes. e.g. on software connec/disconnect
        /// </summary>
        event EventHandler<DeviceManager.DeviceCollectionChangedArgs> DeviceCollectionChanged;
        /// <summary>
        /// Returns a list of all the possible objects that can be simulated.
        /// To get the list of possible objects this should access low level code
        /// </summary>
        /// <returns></returns>
        List<long> GetSimulationIDCollection();
        /// <summary>
        /// Starts a specific simulation (identified by a unique id)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool StartSimulation(long id);
        /// <summary>
        /// Stops a specific simulation (identified by a unique id)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool StopSimulation(long id);
        /// <summary>
        /// Gets the object definition i.e. the name and other abstract information about the object.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        string GetDefinition(long id);
        /// <summary>
        /// True if a simulation is currently running
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool SimulationRunning(long id);       
    }
}
