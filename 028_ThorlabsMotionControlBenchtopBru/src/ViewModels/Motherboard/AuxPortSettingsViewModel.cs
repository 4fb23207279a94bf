namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
    using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port;
    using Thorlabs.MotionControl.GenericMotorCLI;
    using Tools.Common;
    using Tools.Logging;

    /// <summary>
    /// View model for Aux Port Settings.
    /// </summary>
    public class AuxPortSettingsViewModel : GeneralizedSettingsBaseViewModel<IAuxIOPortConfigurationSettingsArray>, IAuxPortBNCFunctions
    {
        /// <summary>
        /// Port modes.
        /// </summary>
        private Dictionary<AuxPortModeTypes, string> _portModes;

        /// <summary>
        /// The user selected mode.
        /// </summary>
        private AuxPortModeTypes _selectedPortMode;

        /// <summary>
        /// Device information string for flexible outputs.
        /// </summary>
        private string _information;

        /// <summary>
        /// The standard digital outputs.
        /// </summary>
        private DigitalOutputListViewModel _standardDigitalOutputs;

        /// <summary>
        /// The flexible digital outputs.
        /// </summary>
        private DigitalOutputListViewModel _flexibleDigitalOutputs;

        /// <summary>
        /// In the absence of an appropriate identifier this index will be used.
        /// </summary>
        private int _displayPortIndex = 1; // hard-wired to fetch sw states from 1st Aux I/O port

        /// <summary>
        /// The digital outputs.
        /// </summary>
        private IList<DigitalOutputViewModel> _digitalOutputs = new List<DigitalOutputViewModel>();

        /// <summary>
        /// The bnc ports.
        /// </summary>
        private List<BNCPort> _bncPorts = new List<BNCPort>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AuxPortSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        /// <param name="standarDigitalOutputIndices">
        /// The standar digital indices.
        /// </param>
        /// <param name="flexibleOutputMotorChannelText">
        /// The flexible output motor channel text.
        /// </param>
        /// <param name="flexibleDigitalOutputIndices">
        /// The flexible digital indices.
        /// </param>
        public AuxPortSettingsViewModel(IEditableSource owner, uint[] standarDigitalOutputIndices, string flexibleOutputMotorChannelText, uint[] flexibleDigitalOutputIndices)
            : base(owner, false)
        {
            // Standard outputs take bits 0 to 3 and flexible outputs bits 4 to 12 with the indices
            // passed from the page builder, leaving 13 to 15 for the BNC lines.
            _standardDigitalOutputs = new DigitalOutputListViewModel(owner, standarDigitalOutputIndices);
            _flexibleDigitalOutputs = new DigitalOutputListViewModel(owner, flexibleDigitalOutputIndices);
            
            // BNC lines are numbered 1 to 3 to match the switch in GetAuxIOIndexForBNC; any other
            // number maps to -1.
            const int BncPortCount = 3;
            for (int i = 1; i <= BncPortCount; i++)
            {
                _bncPorts.Add(new BNCPort { Number = i, IsHigh = false });
            }

            // "Not Set" is added first so it becomes the default mode below; the enum descriptions
            // must not also contain AuxIONotSet, or Add throws on the duplicate key.
            _portModes = new Dictionary<AuxPortModeTypes, string>();
            _portModes.Add(AuxPortModeTypes.AuxIONotSet, "Not Set");
            foreach (var item in EnumAttribute.EnumDescriptions<AuxPortModeTypes>())
            {
                _portModes.Add(item.Key, item.Value);
            }

            // Set first port as default
            foreach (var item in _portModes)
            {
                // Only the first dictionary entry is taken; the setter also marks the owner as
                // modified during construction.
                SelectedPortMode = item.Key;
                break;
            }

            _information = flexibleOutputMotorChannelText;

            // The fields were assigned directly, bypassing the setters, so bindings are notified
            // here.
            RaisePropertyChanged(() => StandardDigitalOutputs);
            RaisePropertyChanged(() => FlexibleDigitalOutputs);
        }

        /// <summary>
        /// Gets or sets the selected port mode.
        /// </summary>
        public AuxPortModeTypes SelectedPortMode
        {
            get
            {
                return _selectedPortMode;
            }

            // Every assignment marks the owner modified, including the one made while loading
            // settings in GetSettings.
            set
            {
                _selectedPortMode = value;
                _owner.MarkAsModified();
                RaisePropertyChanged(() => SelectedPortMode);
                // The two mode flags depend on the selected mode, so they are re-raised whenever
                // it changes.
                RaisePropertyChanged(() => IsSoftwareSelected);
                RaisePropertyChanged(() => IsEncoderSelected);
            }
        }

        /// <summary>
        /// Gets the port modes.
        /// </summary>
        public Dictionary<AuxPortModeTypes, string> PortModes
        {
            get
            {
                return _portModes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is software selected.
        /// </summary>
        public bool IsSoftwareSelected
        {
            get
            {
                return SelectedPortMode == AuxPortModeTypes.AuxIOSystemState;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is encoder selected.
        /// </summary>
        public bool IsEncoderSelected
        {
            get
            {
                return SelectedPortMode == AuxPortModeTypes.AuxIOAbsoluteEncoderMode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether information to show in output options datagrid.
        /// </summary>
        public string Information
        {
            get
            {
                return _information;
            }
        }

        /// <summary>
        /// Puts the specifed settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        public override void PutSettings(IAuxIOPortConfigurationSettingsArray deviceSettings)
        {
            // The three groups occupy separate bit ranges, so OR-ing them into one ushort loses
            // nothing; for example standard bit 0, flexible bit 4 and BNC 1 high give 0x2011.
            int standardDigitalOutBits = 0;
            int flexibleDigitalOutputBits = 0;
            int bncOutputBits = 0;

            // Get current SW state from standard digital outputs.
            standardDigitalOutBits = StandardDigitalOutputs.GetSWState();

            // Get current SW state from flexible digital outputs.
            flexibleDigitalOutputBits = FlexibleDigitalOutputs.GetSWState();

            bncOutputBits = GetBNCSWState();

            // Apply SW state to all ports.
            int portCountMinusOne = deviceSettings.AuxPortConfigArray.GetData().Count - 1;
            // Ports start at 1 and run to Count - 1, so every port gets the same mode and state;
            // an empty array makes the loop do nothing.
            for (int portIndex = 1; portIndex <= portCountMinusOne; portIndex++)
            {
                AuxIOPortConfigurationSet auxPortConfigSet = new AuxIOPortConfigurationSet(portIndex, SelectedPortMode, (ushort)(standardDigitalOutBits | flexibleDigitalOutputBits | bncOutputBits));
                deviceSettings.AuxPortConfigArray.SetData(auxPortConfigSet, portIndex);
            }
        }

        /// <summary>
        /// The get bnc sw state.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        private int GetBNCSWState()
        {
            int result = 0;
            foreach (BNCPort bncPort in _bncPorts)
            {
                // BNC 1 to 3 map to bits 13 to 15; for example BNC 2 high sets 1 << 14, which is
                // 0x4000.
                int auxIOIndex = GetAuxIOIndexForBNC((uint)bncPort.Number);
                int isHigh = bncPort.IsHigh ? 1 : 0;
                result |= (isHigh << auxIOIndex);
            }

            return result;
        }

        /// <summary>
        /// Gets the specifed settings. 
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        /// <param name="settingsLoadType">
        /// The settings load type.
        /// </param>
        public override void GetSettings(IAuxIOPortConfigurationSettingsArray deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            IsValid = false;

            foreach (var auxPortConfigSet in deviceSettings.AuxPortConfigArray.GetData())
            {
                // The mode and state shown come from one port only; other ports are only checked
                // against it below.
                if (auxPortConfigSet.PortNumber == _displayPortIndex)      // hard-wired to fetch parameters from 1st Aux I/O port
                {
                    SelectedPortMode = auxPortConfigSet.PortMode;

                    ushort swState = auxPortConfigSet.SWState;
                    // Both lists read the same word; each picks out only its own bit indices.
                    StandardDigitalOutputs.PopulateSWState(swState);
                    FlexibleDigitalOutputs.PopulateSWState(swState);
                }

                // Port 1 is the reference, so only higher port numbers are compared; if port 1
                // comes later in the data, the comparison uses the previous mode.
                if (auxPortConfigSet.PortNumber > 1)   // compare other ports against the 1st Aux I/O port
                {
                    if (auxPortConfigSet.PortMode != SelectedPortMode)
                    {
                        EventLogManager.DefaultLogger.RecordWarning(
                            53771,
                            "AuxPortSettingsViewModel",
                            " Not all Aux IO ports are currently set to same mode.",
                            null);
                    }
                }
            }

            // Flags are set only after all ports are read, so a failure part way leaves IsValid
            // false.
            _updateOwner = true;
            IsValid = true;

            ActiveSettings = deviceSettings.AuxPortConfigArray.IsActiveSettings(settingsLoadType);
        }

        /// <summary>
        /// Gets or sets the standard digital outputs.
        /// </summary>
        public DigitalOutputListViewModel StandardDigitalOutputs
        {
            get
            {
                return _standardDigitalOutputs;
            }

            set
            {
                _standardDigitalOutputs = value;
                RaisePropertyChanged(() => StandardDigitalOutputs);
            }
        }

        /// <summary>
        /// Gets or sets the flexible digital outputs.
        /// </summary>
        public DigitalOutputListViewModel FlexibleDigitalOutputs
        {
            get
            {
                return _flexibleDigitalOutputs;
            }

            set
            {
                _flexibleDigitalOutputs = value;
                RaisePropertyChanged(() => FlexibleDigitalOutputs);
            }
        }

        /// <summary>
        /// The on port changed function called from the port view model.
        /// </summary>
        /// <param name="portNo">
        /// The port no.
        /// </param>
        /// <param name="portMode">
        /// The port Mode.
        /// </param>
        /// <param name="isSetHigh">
        /// The is set high.
        /// </param>
        public void OnPortChanged(uint portNo, PortModeTypes portMode, bool isSetHigh)
        {
            if (portMode == PortModeTypes.BNCDigitalOutput)
            {
                // The result is not used; the match below is by BNC number, not by bit index.
                GetAuxIOIndexForBNC(portNo);

                foreach (var bnc_port in _bncPorts)
                {
                    if (bnc_port.Number == portNo)
                    {
                        bnc_port.IsHigh = isSetHigh;
                        // The loop stops at the first match; a port number outside 1 to 3 leaves
                        // every line unchanged.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the BNC index conversion.
        /// </summary>
        /// <param name="portNumber">
        /// The port number.
        /// </param>
        /// <returns>
        /// The BNC indexes. Return negative for not valid.
        /// </returns>
        private int GetAuxIOIndexForBNC(uint portNumber)
        {
            // These bit positions must stay clear of the digital output indices set up in
            // ConfigSettingsViewModel.
            switch (portNumber)
            {
                case 1:
                    return 13;
                case 2:
                    return 14;
                case 3:
                    return 15;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Gets if line is high.
        /// </summary>
        /// <param name="portNumber">
        /// The port number.
        /// </param>
        /// <param name="auxIOBits">
        /// The aux IO bits.
        /// </param>
        /// <returns>
        /// If line is high for portNumber. 
        /// </returns>
        public bool GetIsHigh(uint portNumber, ushort auxIOBits)
        {
            int auxIO = GetAuxIOIndexForBNC(portNumber);
            // A negative index is rejected before shifting, so unknown port numbers read as low.
            return auxIO >= 0 && (auxIOBits & (1 << auxIO)) > 0;
        }

        /// <summary>
        /// Class for Port mode and High, Low modes for BNC.
        /// </summary>
        private class BNCPort
        {
            /// <summary>
            /// Gets or sets the port number.
            /// </summary>
            public int Number { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether is high.
            /// </summary>
            public bool IsHigh { get; set; }
        }
    }
}
