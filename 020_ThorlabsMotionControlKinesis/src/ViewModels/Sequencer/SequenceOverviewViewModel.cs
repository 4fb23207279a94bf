/*
 * Builds a display summary of a sequence, with one device view model per device definition and the
 * number of device events. The constructor fills a dictionary keyed by device reference, then
 * derives DeviceList from its values, so lookup and list share the same instances. Both public
 * properties raise change notifications when set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceOverviewViewModel : ObservableObject
    {
        private readonly Dictionary<DeviceReference, SequenceDeviceViewModel> _deviceCollection;
        private List<SequenceDeviceViewModel> _deviceList = new List<SequenceDeviceViewModel>();

        private int _stepCount;

        public SequenceOverviewViewModel(Sequence sequence)
        {
            // ToDictionary throws if two definitions share a device reference; each view model is
            // built with no owner and no selection callback.
            _deviceCollection = sequence.Devices.Definitions.ToDictionary(item => item.DeviceReference,
                item => new SequenceDeviceViewModel((ISequenceDeviceOwner)null, item, (SequenceDeviceViewModel.SelectionChangedDelegate)null));
            // Sorted ascending by each view model's Device.Device value.
            DeviceList = _deviceCollection.Values.OrderBy(item => item.Device.Device).ToList();
            StepCount = sequence.SequenceDeviceEvents.Count;
        }

        public List<SequenceDeviceViewModel> DeviceList
        {
            get { return _deviceList; }
            set
            {
                _deviceList = value;
                RaisePropertyChanged(() => DeviceList);
            }
        }

        public SequenceDeviceDefinitionViewModel GetDeviceDefinition(DeviceReference deviceReference)
        {
            // An unknown reference yields null instead of throwing.
            if (_deviceCollection.ContainsKey(deviceReference))
                return _deviceCollection[deviceReference];
            return null;
        }

        public int StepCount
        {
            get { return _stepCount; }
            set
            {
                _stepCount = value;
                RaisePropertyChanged(() => StepCount);
            }
        }
    }
}
