/*
 * Takes the missing device definitions and the available ones, and returns a RepairResults value
 * with two out parameters: a mapping between device definitions and a save flag.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

    public interface IRepairSequenceFactory
    {
        RepairSequenceViewModel.RepairResults RepairSequence(List<DeviceDefinition> missingDevices,
            List<DeviceDefinition> availableDevices,
            out Dictionary<DeviceDefinition, DeviceDefinition> result,
            out bool save);
    }
}
