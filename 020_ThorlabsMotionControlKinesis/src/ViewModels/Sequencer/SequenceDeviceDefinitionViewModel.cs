/*
 * Pairs a sequence's stored DeviceDefinition with a DeviceReferenceViewModel for the device and,
 * when settings exist for the definition's actuator name, with an actuator view model. One
 * constructor starts from a saved definition; the other builds a new definition from a device
 * reference. Both compute StageMatched once, so it reflects the state at construction only. The
 * device's actuator image is looked up on first use and cached, while the definition's image is
 * read straight from the definition each time.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceDeviceDefinitionViewModel : ObservableObject
    {
        private BitmapImage _deviceActuatorImage;

        /// <summary>
        /// Used by derived view models that already hold a definition. When the actuator name
        /// resolves to known settings, the device's ExtendedDescription is overwritten with that
        /// name before StageMatched is computed. StageMatched is then true through the Actuator
        /// comparison: with Actuator "X" known, the description becomes "X" and "X" == "X".
        /// </summary>
        protected SequenceDeviceDefinitionViewModel(DeviceDefinition definition)
        {
            Definition = definition;
            Device = DeviceReferenceViewModel.GetDeviceReferenceViewModel(definition.DeviceReference, false);
            Actuator = null;
            if (!string.IsNullOrEmpty(definition.Actuator))
            {
                if (DeviceSettingsManager.Instance.SettingsDetails(definition.Actuator) != null)
                {
                    Device.ExtendedDescription = definition.Actuator;
                    Actuator = new DeviceSettingsActuatorViewModel(DeviceSettingsManager.Instance.SettingsDetails(definition.Actuator));
                }
            }
            // True when the definition uses no actuators, or when either actuator name equals the
            // device description. Example: UsesActuators true, Actuator "A", ExtendedActuator "B",
            // description "B" gives true. A description of "C" gives false.
            StageMatched = !Definition.UsesActuators || (Definition.Actuator == Device.ExtendedDescription || Definition.ExtendedActuator == Device.ExtendedDescription);
        }

        /// <summary>
        /// Copies alias, device, display name and extended description from the reference into a
        /// new definition. Unlike the protected constructor, this one never rewrites
        /// Device.ExtendedDescription.
        /// </summary>
        public SequenceDeviceDefinitionViewModel(DeviceReferenceViewModel deviceReference)
        {
            Definition = new DeviceDefinition(deviceReference.AliasName, deviceReference.Device, deviceReference.DisplayName, deviceReference.ExtendedDescription);
            Device = deviceReference;
            Actuator = null;
            if (!string.IsNullOrEmpty(Definition.Actuator))
            {
                if (DeviceSettingsManager.Instance.SettingsDetails(Definition.Actuator) != null)
                {
                    Actuator = new DeviceSettingsActuatorViewModel(DeviceSettingsManager.Instance.SettingsDetails(Definition.Actuator));
                }
            }
            StageMatched = !Definition.UsesActuators || (Definition.Actuator == Device.ExtendedDescription || Definition.ExtendedActuator == Device.ExtendedDescription);
        }

        public DeviceReferenceViewModel Device { get; }
        public DeviceSettingsActuatorViewModel Actuator { get; }
        public DeviceDefinition Definition { get; }
        public bool StageMatched { get; }

        public BitmapImage DeviceActuatorImage
        {
            get
            {
                // Cached after the first non-null lookup, so later changes to
                // Device.ExtendedDescription do not change the image. A null result from the store
                // is looked up again on the next read.
                if (_deviceActuatorImage == null)
                {
                    var partNumber = DeviceSettingsManager.Instance.GetPartNumberForStage(Device.ExtendedDescription);
                    _deviceActuatorImage = ActuatorImageStore.GetActuatorImage(partNumber);
                }
                return _deviceActuatorImage;
            }
        }

        public BitmapImage DefinitionActuatorImage
        {
            get { return Definition.Image; }
        }

    }
}
