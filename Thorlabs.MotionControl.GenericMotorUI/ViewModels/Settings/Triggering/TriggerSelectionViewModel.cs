/*
 * Names the trigger inputs, output sources and port trigger modes used by motor settings, and
 * provides a section that picks one port and one trigger type for a device. The section takes the
 * allowed trigger types as plain integers together with the available ports. It starts with the
 * first of each selected and is valid only once loaded with at least one port.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models.Port;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings.Triggering
{
    /// <summary>
    /// Trigger inputs of a benchtop brushless controller.
    /// </summary>
    public enum TriggerTypes
    {
        /// <summary>
        /// As in each enum here, members take values from 0 in declaration order, so inserting or
        /// reordering members changes their numbers.
        /// </summary>
        EXTIN,
        IN1,
        IN2,
        IN3,
        GPI
    }

    /// <summary>
    /// What drives a benchtop brushless controller's trigger outputs.
    /// </summary>
    public enum TriggerSourceTypes
    {
        UserDigitalOutput1,
        UserDigitalOutput2,
        InMotion,
        MotorConnDetected,
        UserAnalogue,
        PositionReached,
        UpdateWithoutResponse,
        UpdateWithResponse,
        PositionTriggerOut
    }

    /// <summary>
    /// Trigger modes of a rack motor's trigger port.
    /// </summary>
    public static class DeviceTriggerPort
    {
        /// <summary>
        /// This nested TriggerTypes is separate from the top-level TriggerTypes enum and from the
        /// section's TriggerTypes property.
        /// </summary>
        public enum TriggerTypes
        {
            TriggerTypeOff,
            TriggerTypeSoftwareSingleShot,
            TriggerTypeSoftwareMultiShot,
            TriggerTypeExternalSingleShot,
            TriggerTypeExternalMultiShot
        }

        public enum OutputTriggerTypes
        {
            OutputTriggerTypeDisabled,
            OutputTriggerTypeStart,
            OutputTriggerTypeInMotion,
            OutputTriggerTypeInPosition,
            OutputTriggerTypeKST101OutsidePositionWindow,
            OutputTriggerTypeForwardLimit,
            OutputTriggerTypeBackwardLimit,
            OutputTriggerTypeStop,
            OutputTriggerTypeRunEnd
        }
    }

    /// <summary>
    /// Chooses, for one of the device's ports, the trigger type it works with.
    /// </summary>
    public class TriggerSelectionViewModel : SettingsBaseViewModel<IDeviceSettingsBase>
    {
        private PortInformation _selectedPort;
        private int _selectedTriggerType;

        public TriggerSelectionViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int[] triggerTypes, IList<PortInformation> ports, bool isInput, bool isOutput = false, int column = 1)
            : base(owner, column, false)
        {
            TriggerTypes = triggerTypes;
            Ports = ports;
            IsInput = isInput;
            // A port counts as an output whenever it isn't an input. With isInput false it is an
            // output; with isInput and isOutput both true it is both.
            IsOutput = isOutput || !isInput;
            // A null ports list leaves no port chosen, and an empty triggerTypes array selects 0.
            // The fields are set directly, so the starting choice doesn't mark the dialog
            // modified.
            _selectedPort = ports?.FirstOrDefault();
            _selectedTriggerType = triggerTypes.FirstOrDefault();
        }

        public int[] TriggerTypes { get; }
        public IList<PortInformation> Ports { get; }
        public bool IsInput { get; }
        public bool IsOutput { get; }

        public PortInformation SelectedPort
        {
            get { return _selectedPort; }
            set { _selectedPort = value; RaisePropertyChanged(() => SelectedPort); MarkAsModified(); }
        }

        public int SelectedTriggerType
        {
            get { return _selectedTriggerType; }
            set { _selectedTriggerType = value; RaisePropertyChanged(() => SelectedTriggerType); MarkAsModified(); }
        }

        public override void GetSettings(IDeviceSettingsBase deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            base.GetSettings(deviceSettings, settingsLoadType);
            // Validity depends on the ports alone and is checked after the base load; null or
            // empty ports leave the section invalid.
            IsValid = Ports != null && Ports.Count > 0;
        }

        public override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
        }
    }
}
