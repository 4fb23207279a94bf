/*
 * Wraps a sequencer device definition for the sequence manager, passing property reads and writes
 * straight through to the held DeviceDefinition and raising change notifications so bound views
 * refresh. The definition is either supplied ready-made or built from a generic device, in which
 * case the actuator is looked up from that device's stored configuration. Selection changes are
 * reported to the owner through a parameterless callback.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerDeviceViewModel : ObservableObject
    {
        private readonly DeviceDefinition _deviceDefinition;
        private bool _isSelected;
        private readonly SelectionChangedDelegate _selectionChanged;

        public SequenceManagerDeviceViewModel(DeviceDefinition deviceDefinition, SelectionChangedDelegate selectionChanged)
        {
            _selectionChanged = selectionChanged;
            _deviceDefinition = deviceDefinition;
        }

        public SequenceManagerDeviceViewModel(GenericDeviceHolder.GenericDevice device, SelectionChangedDelegate selectionChanged)
        {
            _selectionChanged = selectionChanged;
            // The definition starts with an empty name, and the actuator is filled in below.
            _deviceDefinition = new DeviceDefinition("", device);
            try
            {
                // Configuration is keyed by the reference's full name; a DeviceSettingsException
                // from this lookup leaves the actuator empty instead of failing construction.
                DeviceConfiguration config = new DeviceConfiguration(_deviceDefinition.DeviceReference.Fullname);
                // Devices that do not use actuators get an empty actuator even when a
                // configuration exists.
                _deviceDefinition.Actuator = device.UsesActuators ? config.DeviceSettingsBasedOnName : "";
            }
            catch (DeviceSettingsException)
            {
                _deviceDefinition.Actuator = "";
            }
        }

        public DeviceDefinition DeviceDefinition
        {
            get { return _deviceDefinition; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;

                // The notification is raised before the callback, and both run on every assignment
                // even when the value is unchanged.
                RaisePropertyChanged(() => IsSelected);
                // The callback is optional, and a null delegate just skips telling the owner.
                if (_selectionChanged != null) _selectionChanged();
            }
        }

        public DeviceReference DeviceReference
        {
            get { return _deviceDefinition.DeviceReference; }
        }

        public DeviceReferenceViewModel DeviceReferenceVM
        {
            // The view model is requested from the factory on each read rather than stored here.
            get { return DeviceReferenceViewModel.GetDeviceReferenceViewModel(_deviceDefinition.DeviceReference, true); }
        }

        public string DeviceRefStr
        {
            get { return _deviceDefinition.DeviceReference.ToString(); }
        }

        public string DeviceName
        {
            get { return _deviceDefinition.DeviceName; }
            set
            {
                _deviceDefinition.DeviceName = value;
                RaisePropertyChanged(() => DeviceName);                
            }
        }

        public string Actuator
        {
            get { return _deviceDefinition.Actuator; }
            set
            {
                _deviceDefinition.Actuator = value;
                RaisePropertyChanged(() => Actuator);
            }
        }

        public bool Valid
        {
            get { return _deviceDefinition.IsValid == DeviceDefinition.DeviceValidTypes.Valid; }
            set
            {
                _deviceDefinition.IsValid = DeviceDefinition.DeviceValidTypes.Valid;
                RaisePropertyChanged(() => Valid);
            }
        }

        public int ID
        {
            get { return _deviceDefinition.DevicePrefix; }
            set
            {
                _deviceDefinition.DevicePrefix = value;
                RaisePropertyChanged(() => ID);
            }
        }

        public override string ToString()
        {
            return _deviceDefinition.DeviceReference.ToString();
        }

        /// <summary>
        /// It carries no arguments, so the callee learns which devices are selected only by reading
        /// their IsSelected values.
        /// </summary>
        public delegate void SelectionChangedDelegate();
    }
}
