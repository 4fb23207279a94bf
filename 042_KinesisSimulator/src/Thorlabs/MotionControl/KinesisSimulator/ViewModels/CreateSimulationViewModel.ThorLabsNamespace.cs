/*
 * Backs a dialog for creating a simulated device: the user filters device types by category and
 * group, picks a type and a simulation number, and gets a device view model built from that type's
 * construction definition. Choosing a type rebuilds the per-channel stage choices and hardware
 * versions, suggests the next free simulation number and recomputes Error and CanCreateSimulation.
 * Static fields carry the last category, group and type and the highest number used per type
 * across dialog instances. A static overload rebuilds a device view model from a saved
 * XmlSimulation without any dialog state.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.ConstructionDefinition;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using LookupID=Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.LookupID;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    public class CreateSimulationViewModel : BaseViewModel
    {
        /// <summary>
        /// Used to keep track of device id's that have been created
        /// </summary>
        private static Dictionary<LookupID, int> _createdDevices = new Dictionary<LookupID, int>();
        /// <summary>
        /// Last device type used, static so a later dialog preselects it when it appears in the
        /// filtered list.
        /// </summary>
        private static LookupID? _cachedId;
        private LookupID _newTypeID;
        private int _newSimulationID;
        /// <summary>
        /// Full existing simulation ids, checked against NewSimulationID to flag a duplicate.
        /// </summary>
        private readonly List<Int64> _existingSimulations;
        private string _statusString;
        private bool _canCreateSimulation;
        private bool _error;
        public IDialogCloseFactory DialogCloseFactory { get; set; }
        /// <summary>
        /// Static so that reopening the dialog restores the last chosen category and group filter.
        /// </summary>
        private static DeviceCatagories _defaultDeviceCatagory = DeviceCatagories.All;
        private static DeviceGroups _defaultDeviceGroup = DeviceGroups.All;

        private ICommand _getOKRelayCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand ClickOKCommand => _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK));

        private ICommand _getCancelRelayCommand;
        public ICommand ClickCancelCommand => _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel));


        private static readonly Dictionary<LookupID, ConstructionDefinition> _constructionDefinitions = DeviceLookup.Instance().ConstructionDefinitionLookup;
        private Dictionary<DeviceCatagories, string> _catagories;
        private Dictionary<DeviceGroups, string> _groups;
        private DeviceCatagories _catagory;
        private DeviceGroups _group;
        private Dictionary<LookupID, string> _deviceTypes;
        /// <summary>
        /// Unfiltered list of all device names, while DeviceTypes follows the current category and
        /// group.
        /// </summary>
        private Dictionary<LookupID, string> _deviceTypes2;
        private ObservableCollection<ConstructionDefinitionItemViewModel> _constructionDefinitionItems;
        private int _hardwareVersion;
        private Dictionary<int, string> _hardwareVersions;


        public CreateSimulationViewModel(List<long> existingSimulations)
        {
            _existingSimulations = existingSimulations;
            // Must run before BuildConstructionList so _cachedId can steer the initial type
            // choice.
            BuildCache(_existingSimulations);

            SimulationID = 1;
            Catagories = EnumAttribute.EnumDescriptions<DeviceCatagories>();
            Groups = EnumAttribute.EnumDescriptions<DeviceGroups>();
            DeviceTypes2 = DeviceLookup.Instance().DeviceNameLookup(DeviceCatagories.All, DeviceGroups.All);

            // Assigned to the fields rather than through the setters so the device list is built
            // once, below, not once per filter.
            _catagory = _defaultDeviceCatagory;
            _group = _defaultDeviceGroup;

            BuildConstructionList();
            UpdateDeviceOptions(NewTypeID);
        }

        private void BuildCache(List<Int64> existingSimulations)
        {
            // Seeds only when the shared cache is still empty, so later dialogs keep the numbers
            // recorded by CreateSimulation.
            if (_createdDevices.Count==0 && existingSimulations.Count>0)      // present user with a list of all the stages they previously used as a starting point
            {
                // Ids are encoded as prefix * 1000000 + number; 83000012 decodes to type 83,
                // number 12. Grouping by type keeps the largest number, so 83000012 and 83000005
                // give {83: 12}.
                _createdDevices = existingSimulations.Select(item => new Pair<LookupID, int>((LookupID)((item / 1000000) % 100), (int)(item % 1000000))).GroupBy(item => item.V1)
                    .ToDictionary(item => item.Key, item => item.Max(item1 => item1.V2));

                if (!_cachedId.HasValue && _createdDevices.Count > 0)
                {
                    // Falls back to whichever entry the dictionary yields first when no type was
                    // used yet.
                    _cachedId = _createdDevices.First().Key;
                }
            }
        }

        private void BuildConstructionList()
        {
            DeviceTypes = DeviceLookup.Instance().DeviceNameLookup(_catagory,_group);
            // Keeps the cached type when the new filter still contains it, otherwise takes the
            // first listed type, or the default LookupID when the list is empty; the setter then
            // refreshes everything that depends on the type.
            NewTypeID = _cachedId.HasValue && DeviceTypes.Keys.Contains(_cachedId.Value) ? _cachedId.Value : DeviceTypes.Keys.FirstOrDefault();
        }

        private void OK()
        {
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }

        /// <summary>
        /// With prefix 83 and number 12 this gives 83000012, the same layout BuildCache decodes.
        /// </summary>
        public int NewSimulationID => NewDevicePrefix * 1000000 + _newSimulationID;
        public string NewSimulationIDTxt => $"({NewDevicePrefix * 1000000 + _newSimulationID})";

        public int NewDeviceID => _newTypeID.DeviceID;
        /// <summary>
        /// Device ids of 100 or more collapse to 99 so the prefix stays two digits; device 120 with
        /// number 1 gives 99000001, which BuildCache reads back as type 99.
        /// </summary>
        public int NewDevicePrefix => _newTypeID.DeviceID >= 100 ? 99 : _newTypeID.DeviceID;

        public LookupID NewTypeID
        {
            get { return _newTypeID;}
            set
            {
                // Order matters: UpdateDeviceOptions resets StatusString before
                // UpdateNewSimulationID computes CanCreateSimulation from it.
                _newTypeID = value;
                RaisePropertyChanged(() => NewTypeID);
                UpdateDeviceOptions(NewTypeID);
                UpdateNewSimulationID();

                // suggest a simulation id
                if (_createdDevices.ContainsKey(_newTypeID))
                {
                    // Suggests one past the highest number known for this type.
                    SimulationID = _createdDevices[_newTypeID] + 1;
                }
                else
                {
                    SimulationID = 1;
                }
                // keep trying to find a valid id to suggest
                for (int i = 999; Error && i > 0; i--)
                {
                    SimulationID += 1;
                }
            }
        }

        public int SimulationID
        {
            get { return _newSimulationID; }
            set
            {
                // Every change of the number revalidates the combined id.
                _newSimulationID = value;
                RaisePropertyChanged(() => SimulationID);
                UpdateNewSimulationID();
            }
        }

        /// <summary>
        /// True when the selected type offers at least one hardware version.
        /// </summary>
        public bool ShowHardwareVersions => HardwareVersions.Any();
        public Dictionary<int, string> HardwareVersions
        {
            get { return _hardwareVersions; }
            set
            {
                _hardwareVersions = value;
                RaisePropertyChanged(() => HardwareVersions);
                RaisePropertyChanged(() => ShowHardwareVersions);
            }
        }

        public int HardwareVersion
        {
            get { return _hardwareVersion; }
            set
            {
                _hardwareVersion = value;
                RaisePropertyChanged(() => HardwareVersion);
            }
        }

        public Dictionary<DeviceCatagories, string> Catagories
        {
            get { return _catagories; }
            set
            {
                _catagories = value;
                RaisePropertyChanged(() => Catagories);
            }
        }

        public DeviceCatagories Catagory
        {
            get { return _catagory; }
            set
            {
                _catagory = value;
                // Also saved as the static default so the next dialog opens with this category.
                _defaultDeviceCatagory = value;
                RaisePropertyChanged(() => Catagory);
                // Rebuilding the list reselects the device type, which in turn refreshes options
                // and the suggested number.
                BuildConstructionList();
            }
        }

        public Dictionary<DeviceGroups, string> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        public DeviceGroups Group
        {
            get { return _group; }
            set
            {
                _group = value;
                // Saved as the static default for later dialogs, like Catagory.
                _defaultDeviceGroup = value;
                RaisePropertyChanged(() => Group);
                BuildConstructionList();
            }
        }

        public Dictionary<LookupID, string> DeviceTypes
        {
            get { return _deviceTypes; }
            set
            {
                _deviceTypes = value;
                RaisePropertyChanged(() => DeviceTypes);
            }
        }

        public Dictionary<LookupID, string> DeviceTypes2
        {
            get { return _deviceTypes2; }
            set
            {
                _deviceTypes2 = value;
                RaisePropertyChanged(() => DeviceTypes2);
            }
        }


        public ObservableCollection<ConstructionDefinitionItemViewModel> ConstructionDefinitionItems
        {
            get { return _constructionDefinitionItems; }
            set
            {
                _constructionDefinitionItems = value;
                RaisePropertyChanged(() => ConstructionDefinitionItems);
            }
        }

        private void UpdateNewSimulationID()
        {
            RaisePropertyChanged(() => NewDeviceID);
            RaisePropertyChanged(() => NewSimulationID);
            RaisePropertyChanged(() => NewSimulationIDTxt);
            RaisePropertyChanged(() => NewDevicePrefix);

            // Error means the combined id already exists or the selected type is unknown to
            // DeviceLookup.
            Error = _existingSimulations.Contains(NewSimulationID) || !DeviceLookup.Instance().DeviceExists(NewTypeID);
            // Creation additionally needs an empty StatusString, which UpdateDeviceOptions sets
            // when stage definitions are missing.
            CanCreateSimulation = !Error && string.IsNullOrEmpty(StatusString);
        }

        public bool Error
        {
            get { return _error; }
            set
            {
                _error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        public string StatusString
        {
            get { return _statusString; }
            set
            {
                _statusString = value;
                RaisePropertyChanged(() => StatusString);
            }
        }

        public bool CanCreateSimulation
        {
            get { return _canCreateSimulation; }
            set
            {
                _canCreateSimulation = value;
                RaisePropertyChanged(() => CanCreateSimulation);
            }
        }

        /// <summary>
        /// Returns null when CanCreateSimulation is false; otherwise records the choice for future
        /// suggestions before building the view model.
        /// </summary>
        public GenericDeviceViewModel CreateSimulation()
        {
            if (CanCreateSimulation)
            {
                // Overwrites the recorded number with the one just used, so the next suggestion
                // for this type starts after it.
                _createdDevices[NewTypeID] = SimulationID;
                _cachedId = NewTypeID;

                var definition = new ConstructionDefinition(_constructionDefinitions[NewTypeID]);
                if (definition == null)
                {
                    return null;
                }

                // Relies on ConstructionDefinitionItems holding one entry per configurable
                // channel, as UpdateDeviceOptions builds it; when no actuators exist that list is
                // empty, but StatusString is then set and CanCreateSimulation stays false.
                for (int i = 0; i < definition.ConfigurableChannels; i++)
                {
                    ConstructionDefinitionItem item = new ConstructionDefinitionItem();
                    if (item == null)
                    {
                        return null;
                    }

                    item.ActuatorName = ConstructionDefinitionItems[i].Actuator;
                    item.ActuatorList = ConstructionDefinitionItems[i].Actuators.ToList();
                    definition.Channels[i] = item;
                }

                // The combined simulation id is passed both as the numeric id and, as text, as the
                // serial number.
                return DeviceLookup.Instance().GetViewModel(definition, NewTypeID, NewSimulationID, NewSimulationID.ToString(), HardwareVersion);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a device from a saved simulation; returns null for a null input or when fewer
        /// actuators were saved than the definition has configurable channels.
        /// </summary>
        public static GenericDeviceViewModel CreateSimulation(XmlSimulation simulation)
        {
            if (simulation == null)
            {
                return null;
            }

            var definition = new ConstructionDefinition(_constructionDefinitions[(LookupID)simulation.DeviceType]);
            if (definition == null)
            {
                return null;
            }

            for (int i = 0; i < definition.ConfigurableChannels; i++)
            {
                ConstructionDefinitionItem item = new ConstructionDefinitionItem();
                if (item == null || i >= simulation.Actuators.Count)
                {
                    return null;
                }

                item.ActuatorName = simulation.Actuators[i].ActuatorName;
                // The saved record supplies only the selected actuator per channel; the full list
                // of choices is fetched again for the definition's type.
                item.ActuatorList = Thorlabs.MotionControl.KinesisSimulator.Model.Devices.DeviceActuators.Instance().GetActuatorNames((LookupID)definition.DeviceType);
                definition.Channels[i] = item;
            }

            // Unlike the dialog path, the stored id, serial number and hardware version are used
            // as saved.
            return DeviceLookup.Instance().GetViewModel(definition, (LookupID)simulation.DeviceType, simulation.ID, simulation.SerialNo, simulation.HardwareVersion);
        }

        private void UpdateDeviceOptions(LookupID deviceType)
        {
            // Cleared first so that only a problem found for the current type blocks creation.
            StatusString = "";
            if (_constructionDefinitions.ContainsKey(deviceType))
            {
                var definition = _constructionDefinitions[deviceType];
                var devices = new List<ConstructionDefinitionItemViewModel>();
                var actuators = Thorlabs.MotionControl.KinesisSimulator.Model.Devices.DeviceActuators.Instance().GetActuatorNames(deviceType);
                if (definition.ConfigurableChannels > 0)
                {
                    if (actuators == null || actuators.Count == 0)
                    {
                        // Set only when the type needs stages but none are defined, which keeps
                        // CanCreateSimulation false.
                        StatusString = $"No stage definitions available{Environment.NewLine}Please run Kinesis to build device definitions";
                    }
                }

                if (actuators != null && actuators.Count > 0)
                {
                    // A single channel gets the plain name "Stage"; several channels get numbered
                    // names such as "Channel 2 Stage". Every row starts on the first actuator.
                    if (definition.ConfigurableChannels == 1)
                    {
                        devices.Add(new ConstructionDefinitionItemViewModel
                        {
                            Name = "Stage",
                            Actuator = actuators.First(),
                            Actuators = new ObservableCollection<string>(actuators)
                        });
                    }
                    else if (definition.ConfigurableChannels > 1)
                    {
                        for (int i = 0; i < definition.ConfigurableChannels; i++)
                        {
                            devices.Add(new ConstructionDefinitionItemViewModel
                            {
                                Name = $"Channel {i + 1} Stage",
                                Actuator = actuators.First(),
                                Actuators = new ObservableCollection<string>(actuators)
                            });
                        }
                    }
                }
                ConstructionDefinitionItems = new ObservableCollection<ConstructionDefinitionItemViewModel>(devices);

                // Versions are listed highest first; a definition without versions yields an empty
                // list.
                HardwareVersions = definition.HardwareVersions?.OrderByDescending(item => item).ToDictionary(item => item, item => item.ToString()) ?? new Dictionary<int, string>();
                // Selects the highest version, or 1 when none exist; versions 1, 3 and 2 give a
                // list 3, 2, 1 with 3 selected.
                HardwareVersion = HardwareVersions.Select(item => item.Key).DefaultIfEmpty(1).Max(item => item);
            }
            else
            {
                // An unknown type leaves no channel rows, no versions and hardware version 1.
                ConstructionDefinitionItems = new ObservableCollection<ConstructionDefinitionItemViewModel>();
                HardwareVersions = new Dictionary<int, string>();
                HardwareVersion = 1;
            }
        }

        /// <summary>
        /// One row of the channel grid: Name labels the channel, Actuators holds the choices and
        /// Actuator the selected stage, which CreateSimulation copies into the definition.
        /// </summary>
        public class ConstructionDefinitionItemViewModel : ObservableObject
        {
            private string _name;
            private string _actuator;
            private ObservableCollection<string> _actuators;

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }

            public string Actuator
            {
                get { return _actuator; }
                set
                {
                    _actuator = value;
                    RaisePropertyChanged(() => Actuator);
                }
            }

            public ObservableCollection<string> Actuators
            {
                get { return _actuators; }
                set
                {
                    _actuators = value;
                    RaisePropertyChanged(() => Actuators);
                }
            }
        }
    }
}
